/*
 * Shows a cut-in image that slides down from above the screen and later slides out below it.
 * Initialize must run first: it loads and sizes the sprite, hides the image if loading failed, and
 * parks the object above the centre. Both play methods raise the controller's playing-shot count
 * at start and lower it when their move tween completes, so the count stays balanced. If the image
 * was hidden, appearance does nothing and disappearance just destroys the object without touching
 * the count.
 */
using DG.Tweening;
using Melvezo;

using ZenviRen.AssetBundle;

using IxmeZa;

using UnityEngine;
using UnityEngine.UI;

using ZenviRen.Sound;

namespace ZenviRen.Cutscene
{
    public partial class CutIn : MonoBehaviour
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Initialize(string imagePath, float scale)
        {
            if (FeatureMatrix.Get("EnergyImageByAvatar") != FeatureOption.Enable)
            {
                AssetBundleManager.FindCosmicCubeEnergyImagePath(ref imagePath);
            }

            image.sprite = BundleResources.Load<Sprite>(imagePath);
            if (image.sprite == null)
            {
                Debug.LogWarningFormat("Can't read {0} image file.", imagePath);
                image.gameObject.SetActive(false);
            }

            // The scale goes on the transform, so rect.height below stays the unscaled native
            // height.
            image.SetNativeSize();
            image.transform.localScale = new Vector3(scale, scale, scale);

            // For example, a 1080-pixel screen and a 200-pixel image give y = 540 + 100 = 640.
            this.transform.localPosition = new Vector3(0f, (Screen.height / 2f) + image.rectTransform.rect.height / 2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PlayAppearance()
        {
            float duration = 0.5f;
            // This returns before the count is raised, so no decrement is left owed.
            if (!image.gameObject.activeSelf) { return; }

            CutsceneController.IncreasePlayingShotCount();

            var canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            // The fade finishes at 0.25 s, halfway through the 0.5 s move.
            canvasGroup.DOFade(1, duration / 2);

            var tweener = transform.DOLocalMoveY(0, duration);
            tweener.OnComplete(CutsceneController.DecreasePlayingShotCount);
            CutsceneController.EasyAddToTweenKeeper(tweener);

            SoundModule.PlaySoundGroup("UI_CutIn_popup");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PlayDisappearance()
        {
            if (!image.gameObject.activeSelf)
            {
                gameObject.DestroySelf();
                return;
            }

            float duration = 0.5f;
            CutsceneController.IncreasePlayingShotCount();
            Tweener tweener = transform.DOLocalMoveY(-(Screen.height / 2f + image.rectTransform.rect.height / 2), duration);
            tweener.OnComplete(delegate ()
            {
                CutsceneController.DecreasePlayingShotCount();
                Destroy(gameObject);
            });
            CutsceneController.EasyAddToTweenKeeper(tweener);
            CanvasGroup canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
            canvasGroup.alpha = 1;
            Tweener fadeTweener = canvasGroup.DOFade(0, duration / 2);
            // The fade-out starts at 0.25 s and ends together with the move.
            fadeTweener.SetDelay(duration / 2);
        }
    }
}
