using DG.Tweening;

namespace IxmeZa
{
    public static class TweenEx
    {
        /// <summary>
        /// Defers callback to the next tween update through a near-zero tween, so work started
        /// from inside another tween's callback runs after that callback has returned.
        /// </summary>
        public static Sequence AwaitCallback(TweenCallback callback)
        {
            return DOTween.Sequence().AppendCallbackFix(callback);
        }
    }
}
