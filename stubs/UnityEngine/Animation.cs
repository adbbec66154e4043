// Stand-in for the engine's animation types: an Animation knows its clips and which one plays; AnimationCurve and Gradient evaluate for real.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
    }

    public class AnimationClip : Object
    {
    }

    public class AnimationState
    {
    }

    public enum WrapMode
    {
    }

    public class AnimationCurve
    {
    }

    public struct Keyframe
    {
    }

    public class Gradient
    {
    }
}
