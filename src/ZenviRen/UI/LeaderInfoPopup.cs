/*
 * Popup that shows a leader's card, translated name and description near a screen position.
 * Initialize must run first. It fills the texts and card view from the repositories, positions the
 * popup inside the canvas, and makes the background hit box call Hide. Show plays the appear
 * animation. Hide plays the hide animation, then dispatches a message asking the modal module to
 * destroy this GameObject.
 */
using ZenviRen.Data;
using ZenviRen.UI.Modal;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public class LeaderInfoPopup : BasePopup
    {
        [SerializeField] private GameObject popup;
        [SceneObject("./")]
        private Modal.PopupUIAnimation popupUIAnimation;

        [SceneObject("./BackgroundHitBox")]
        private BackgroundTrigger bg;

        [SceneObject("./InfoGroup/LeaderName")]
        private Text leaderNameText;

        [SceneObject("./InfoGroup/LeaderDiscription")]
        private Text leaderDescriptionText;

        [SceneObject("./Mask/CARD_Leader")]
        private CardViewLayout cardView;

        [SerializeField]
        private int margin;
        
        [SerializeField]
        private int offsetY;

        public void Initialize(LeaderData leaderData, Vector3 position)
        {
            CardData card = CardDataRepository.GetCardData(leaderData.Name);
            string cardName = card.currentAliasKey;
            string descKey = leaderData.DescKey;
            var triggerString = LeaderDataRepository.GetLeaderTriggerValue(leaderData.Name);
            // The leader's trigger values are passed as arguments together with the description
            // key.
            string[] triggerValue = triggerString.ToArray();

            TextTranslatorEx.SetTextTranslator(leaderNameText, cardName);
            TextTranslatorEx.SetTextTranslator(leaderDescriptionText, descKey, triggerValue);

            cardView.Set(card, 1, 0);

            // The incoming position is treated as screen pixels and converted to a canvas-local
            // position.
            popup.GetComponent<RectTransform>().localPosition = GetAdjustedScreenPosition(position);

            bg.AddListener(Hide);
        }

        public void Show()
        {
            popupUIAnimation.Show();
        }

        public void Hide()
        {
            DG.Tweening.Sequence sequence = DOTween.Sequence();

            sequence
                .Append(popupUIAnimation.Hide())
                .OnComplete(() =>
                {
                    var message = new ModalModule.DestroyModalInstanceMessage();

                    message.Target = gameObject;

                    // This runs only after the hide tween completes, so the object is not
                    // destroyed mid-animation.
                    message.Dispatch(null);
                });
            
            sequence.Play();
        }

        /// <summary>
        /// Keeps the popup inside the canvas, at least margin units from each edge, allowing for
        /// the part of the rect that lies on each side of the pivot.
        /// </summary>
        private Vector3 GetAdjustedScreenPosition(Vector3 position)
        {
            var rectTransform = popup.GetComponent<RectTransform>();

            var rect = rectTransform.rect;

            Vector3 popupPositionMargin = Vector3.Scale(rect.size, rectTransform.pivot);

            var canvasRect = transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>().rect;

            // The scale comes from width alone. For example, a canvas 1920 wide on a 960-pixel
            // screen gives 2, so a click at x=100 becomes 200.
            var scale = canvasRect.width/Screen.width;

            Vector3 clickPosition = position * scale;

            // The clamp works in 0..width space, then half the width is subtracted to get a
            // position relative to the centre. For example, width 1920, margin 20 and a 400-wide
            // rect with pivot 0.5 clamp x to 220..1700, which gives -740..740.
            var localX = Mathf.Clamp(clickPosition.x, margin + popupPositionMargin.x, canvasRect.width  - margin - popupPositionMargin.x) - canvasRect.width * 0.5f;

            // offsetY shifts the position before the same clamp, so it cannot push the popup past
            // the vertical margins.
            var localY = Mathf.Clamp(clickPosition.y + offsetY, margin + popupPositionMargin.y, canvasRect.height - margin - popupPositionMargin.y) - canvasRect.height * 0.5f;

            return new Vector3(localX, localY);
        }
    }
}
