/*
 * Gives a card view press feedback and a click action. Pointer down and pointer up scale every
 * transform in tweenTargets to downScale or upScale together. A click either invokes OnClick or
 * opens the card detail popup. The interactable flag, set by OnEnable and OnDisable, gates all
 * three handlers, and pointer down and click also ignore a card showing its back.
 */
using System;
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Modal.ModalModule;
using EvtaRel.Data;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(CardView))]
    public class ShowDetailCardPointerHandler : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// When this is set, a click calls it instead of opening the detail popup.
        /// </summary>
        public Action<CardView> OnClick { get; set; }

        [SerializeField]
        private bool interactable;

        [BoxGroup("down")]
        [SerializeField]
        private float downDuration;
        [BoxGroup("down")]
        [SerializeField]
        private float downScale;
        [BoxGroup("down")]
        [SerializeField]
        private Ease downEase;

        [BoxGroup("up")]
        [SerializeField]
        private float upDuration;
        [BoxGroup("up")]
        [SerializeField]
        private float upScale;
        [BoxGroup("up")]
        [SerializeField]
        private Ease upEase;

        [BoxGroup("tween target")]
        [SerializeField]
        private List<Transform> tweenTargets;

        private CardView cardView;
        protected override void Awake()
        {
            base.Awake();
            cardView = GetComponent<CardView>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // This overrides whatever value was serialized, so enabling the component makes it
            // respond again.
            interactable = true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            interactable = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (false == interactable)
                return;

            if (cardView.IsBackSide)
                return;

            var seq = DOTween.Sequence();

            foreach (var tweenTarget in tweenTargets)
            {
                // Join runs all target tweens in parallel, and z stays at 1 so only width and
                // height change.
                seq.Join(tweenTarget.DOScale(new Vector3(downScale, downScale, 1f), downDuration).SetEase(downEase));
            }

            seq.Play();

            // The sequence is registered in ActiveTweenPool under this component's hash code, the
            // same key that pointer up uses.
            ActiveTweenPool.Instance.Add(GetHashCode(), seq);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (false == interactable)
                return;

            // Unlike pointer down, this handler runs without the IsBackSide check.
            var seq = DOTween.Sequence();

            foreach (var tweenTarget in tweenTargets)
            {
                seq.Join(tweenTarget.DOScale(new Vector3(upScale, upScale, 1f), upDuration).SetEase(upEase));
            }

            seq.Play();

            ActiveTweenPool.Instance.Add(GetHashCode(), seq);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if(false == interactable)
                return;

            if (cardView.IsBackSide)
                return;

            if (OnClick != null)
            {
                OnClick(cardView);
                SoundModule.PlayUISound(UISound.Click, gameObject);
                return;
            }

            OpenPopup();
        }



        [Button(ButtonSizes.Large)]
        private void OpenPopup()
        {
            // The card's name is looked up in CardDataRepository to get the full CardData, while
            // the level comes straight from the view's info.
            var cardInfo = cardView.GetCardInfo();

            var openPopup = new OpenDetailCardPopup();
            openPopup.CardData = CardDataRepository.GetCardData(cardInfo.CardName);
            openPopup.Level = cardInfo.Level;
            openPopup.Dispatch(null);

            SoundModule.PlayUISound(UISound.Click, gameObject);
        }
    }
}
