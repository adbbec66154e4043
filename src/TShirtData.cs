/*
 * Holds serializable print placement for a shirt, with one Layout each for the front and the back
 * giving rotation, UV offset and texture scale. By default the front is rotated 180 degrees and
 * the back -180, with zero offset and unit scale. The copy constructor builds new Layout objects,
 * so edits to a copy do not reach the source.
 */
using UnityEngine;

[System.Serializable]
public class TShirtData
{
    [System.Serializable]
    public class Layout
    {
        public float rotation;
        public Vector2 uvoffset = Vector2.zero;
        public Vector2 textureScale = Vector2.one;

        public Layout(float defaultRotation)
        {
            rotation = defaultRotation;
        }

        /// <summary>
        /// Vector2 is a struct, so these assignments copy the values.
        /// </summary>
        public Layout(Layout l)
        {
            this.uvoffset = l.uvoffset;
            this.textureScale = l.textureScale;
            this.rotation = l.rotation;
        }
    }

    public Layout front = new Layout(180.0f);
    public Layout back = new Layout(-180.0f);

    public TShirtData() { }

    public TShirtData(TShirtData shirtData)
    {
        front = new Layout(shirtData.front);
        back = new Layout(shirtData.back);
    }

    internal void DebugWatchFn()
    {
        if (SingletonMonoBehaviour<DebugWatch>.Instance == null)
        {
            return;
        }
    }
}
