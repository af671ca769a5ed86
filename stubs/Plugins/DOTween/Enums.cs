// Stands in for DOTween (DG.Tweening): its enums, delegates and option structs.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);

    /// <summary>
    /// This stub's Ease has no INTERNAL_Zero or INTERNAL_Custom members, unlike DOTween's, which
    /// ends with those two after the Flash eases.
    /// </summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash,
    }

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum PathType { Linear, CatmullRom, CubicBezier }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8, W = 16 }
    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public enum AutoPlay { None, AutoPlaySequences, AutoPlayTweeners, All }
    public enum TweenType { Tweener, Sequence, Callback }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
    public struct FloatOptions { public bool snapping; }
    public struct VectorOptions { public DG.Tweening.AxisConstraint axisConstraint; public bool snapping; }
    public struct ColorOptions { public bool alphaOnly; }
    public struct QuaternionOptions { public DG.Tweening.RotateMode rotateMode; public DG.Tweening.AxisConstraint axisConstraint; }
    public struct StringOptions { public bool richTextEnabled; public DG.Tweening.ScrambleMode scrambleMode; public char[] scrambledChars; }
    public struct RectOptions { public bool snapping; }
    public struct Vector3ArrayOptions { public DG.Tweening.AxisConstraint axisConstraint; public bool snapping; public float[] durations; }
    public struct PathOptions { public DG.Tweening.PathMode mode; public bool isClosedPath; public DG.Tweening.AxisConstraint lockPositionAxis; }
}
