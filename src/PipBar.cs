/*
 * Lights the first lNumber pips yellow and turns the rest off; zero or less lights none.
 */
using UnityEngine;

public class PipBar : MonoBehaviour
{
    [SerializeField]
    private UISprite[] pPips;

    public void SetPips(int lNumber)
    {
        for (int i = 0; i < pPips.Length; i++)
        {
            pPips[i].spriteName = (i < lNumber) ? "barsection_onYellow" : "barsection_off";
        }
    }
}
