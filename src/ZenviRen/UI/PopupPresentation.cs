/*
 * Fades a popup in and out by tweening the alpha of the CanvasGroup on the same object. Each tween
 * is registered in ActiveTweenPool under the transform's hash code. Starting a fade first kills
 * the earlier tween under that key, so an open fade and a close fade on the same popup do not run
 * together.
 */
using ZenviRen;
using DG.Tweening;
using UnityEngine;
using Melvezo;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class PopupPresentation : MVUIPartBehaviour
    {
        #region scene object

        [SceneObject("./")]
        CanvasGroup canvasGroup;

        #endregion

        #region property

        [SerializeField]
        float duration = 0.01f;

        #endregion

        #region public

        public void PlayOpenPresentation(TweenCallback onComplete = null)
        {
            ActiveTweenPool.Instance.Kill(transform.GetHashCode(), false);
            Tweener tweener = DOTween.To(() => this.canvasGroup.alpha, a => this.canvasGroup.alpha = a, 1, .2f)
                .OnStart(() => this.canvasGroup.alpha = 0).OnComplete(onComplete);
            ActiveTweenPool.Instance.Add(transform.GetHashCode(), tweener);
        }

        public void PlayClosePresentation(TweenCallback onComplete)
        {
            ActiveTweenPool.Instance.Kill(transform.GetHashCode(), false);
            Tweener tweener = DOTween.To(() => this.canvasGroup.alpha, a => this.canvasGroup.alpha = a, 0, duration)
                .OnComplete(onComplete);
            ActiveTweenPool.Instance.Add(transform.GetHashCode(), tweener);
        }
        #endregion
    }
}
