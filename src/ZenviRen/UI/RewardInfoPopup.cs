/*
 * Shows a popup describing one reward near a given screen position. Initialize fills the icon,
 * name and description from the reward name, places the popup inside the canvas and makes a
 * background hit close it. Show then plays the entry animation. Hide plays the exit tween and,
 * once it finishes, dispatches a message asking the modal module to destroy this object.
 */
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using Melvezo;
using DG.Tweening;
using UnityEngine;

namespace ZenviRen.UI
{
    public class RewardInfoPopup : BasePopup
    {
        [SerializeField] private GameObject popup;
        [SceneObject("./")]
        private PopupUIAnimation popupUIAnimation;

        [SceneObject("./BackgroundHitBox")]
        private BackgroundTrigger bg;

        [SceneObject("./InfoGroup/RewardIcon")]
        private RewardIcon rewardIcon;

        [SceneObject("./InfoGroup/RewardName")]
        private StateSelector_V3 nameStateSelector;

        [SceneObject("./InfoGroup/RewardDiscription")]
        private StateSelector_V3 descStateSelector;

        [SerializeField]
        private int margin;

        [SerializeField]
        private int offsetY;

        public void Initialize(string rewardName, Vector3 position)
		{
			rewardIcon.SetData(rewardName);
			nameStateSelector.Set(rewardName);
			descStateSelector.Set(rewardName);
			popup.GetComponent<RectTransform>().localPosition = GetAdjustedScreenPosition(position);
			bg.AddListener(Hide);
		}

        public void Show()
        {
            popupUIAnimation.Show();
        }

        public void Hide()
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(popupUIAnimation.Hide());
            // Destruction waits for the hide animation to complete, so the popup is not removed
            // mid-tween.
            sequence.OnComplete(delegate
            {
                ModalModule.DestroyModalInstanceMessage destroyModalInstanceMessage = new ModalModule.DestroyModalInstanceMessage();
                destroyModalInstanceMessage.Target = base.gameObject;
                destroyModalInstanceMessage.Dispatch(null);
            });
            sequence.Play();
        }

        /// <summary>
        /// Converts a screen position to canvas units by the canvas-to-screen width ratio. It
        /// clamps the result so the popup's pivot extent plus margin stays inside the canvas, then
        /// shifts it to a centre origin. Example: canvas width 1080, screen width 2160, x 2000,
        /// margin 20, popup 300 wide with pivot 0.5: x becomes 1000, clamps to 910 and returns 370.
        /// The same width ratio is also used for y.
        /// </summary>
        private Vector3 GetAdjustedScreenPosition(Vector3 position)
        {
			RectTransform popupRect = popup.GetComponent<RectTransform>();
			Vector3 pivotExtent = Vector3.Scale(popupRect.rect.size, popupRect.pivot);
			Rect rect = base.transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>().rect;
			float canvasScale = rect.width / (float)Screen.width;
			Vector3 canvasPosition = position * canvasScale;
			float x = Mathf.Clamp(canvasPosition.x, (float)margin + pivotExtent.x, rect.width - (float)margin - pivotExtent.x) - rect.width * 0.5f;
			float y = Mathf.Clamp(canvasPosition.y + (float)offsetY, (float)margin + pivotExtent.y, rect.height - (float)margin - pivotExtent.y) - rect.height * 0.5f;
			return new Vector3(x, y);
		}
	}
}
