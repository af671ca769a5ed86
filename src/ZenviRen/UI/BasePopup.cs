/*
 * Base for popups that join a modal stack and animate in and out. Open activates the object,
 * dispatches PushPopup and plays the open tween. Close plays the close tween and then, when it
 * ends, answers any pending ClosePopupRequest, deactivates the object and dispatches
 * DestroyModalInstanceMessage. QuickClose does the same steps at once. The isClosed flag, reset by
 * Open, lets each opening be closed only once, and every path shares one ActiveTweenPool entry
 * keyed by the hash code.
 */
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using ZenviRen.UI.Modal;
using ZenviRen;

namespace ZenviRen.UI
{
    public class ClosePopupRequest : RequestBase
    {
        public IPopup Popup;
        public bool ByBackButton;
    }

    public abstract class BasePopup : MVUIPartBehaviour, IPopup
    {
        public Action OnOpen = null;
        public Action OnClose = null;
        public Action OnBackButton = null;

        public GameObject GameObject => gameObject;

        private bool useBackButton = true;
        public bool UseBackButton { get => useBackButton; protected set => useBackButton = value; }
        private bool isClosed = false;

        private ClosePopupRequest closePopupRequest;

        public bool IsSytemPopup { get; set; }
      
        [RequestHandler]
        void IPopup.OnHandler(ClosePopupRequest msg)
        {
            // Requests naming another popup are ignored, so a request closes only its own target.
            if (msg.Popup != this)
                return;
            
            // Kept so the request is answered only after closing finishes, in the close tween's
            // completion or in QuickClose.
            closePopupRequest = msg;

            if (msg.ByBackButton)
            {
                OnBackButton?.Invoke();
            }
            Close();
        }

        [HorizontalGroup("테스트")]
        [Button(ButtonSizes.Large)]
        [DisableInEditorMode]
        public void Open()
        {           
            // Reset so the next Close or QuickClose is not skipped by its already-closed guard.
            isClosed = false;
            
            gameObject.SetActive(true);
            OnOpen?.Invoke();

            var info = new ModalModule.PushPopup();
            info.Popup = this;
            info?.Dispatch(null);
           
            // Tweens are tracked under this popup's hash code, so any open or close tween still
            // running is stopped before the new one takes the same key.
            ActiveTweenPool.Instance.Kill(GetHashCode(), false);
            var sq = DOTween.Sequence();
            sq.Append(GetOpenSequence());
            sq.Play();
            ActiveTweenPool.Instance.Add(GetHashCode(), sq);
        }

        /// <summary>
        /// Close Popup
        /// </summary>
        [HorizontalGroup("테스트")]
        [Button(ButtonSizes.Large)]
        [DisableInEditorMode]
        public void Close()
        {
            // Repeated close calls, from code or a ClosePopupRequest, run the close steps only
            // once per opening.
            if (isClosed)
                return;

            isClosed = true;

            OnClose?.Invoke();
            var info = new ModalModule.PopPopup();
            info.Popup = this;
            info?.Dispatch(null);
            ActiveTweenPool.Instance.Kill(GetHashCode(), false);
            Sequence sq = DOTween.Sequence();
            sq.Append(GetCloseSequence());

            sq.OnComplete(() =>
                {
                    if (closePopupRequest != null)
                    {
                        closePopupRequest.Reply();
                        closePopupRequest = null;
                    }

                    // Unity's null check is true once the object is destroyed, which can happen
                    // while the close tween is still playing.
                    if (gameObject != null)
                        gameObject.SetActive(false);

                    var result = new ModalModule.DestroyModalInstanceMessage();
                    result.Target = gameObject;
                    result?.Dispatch(null);
                });
          
            sq.Play();
            ActiveTweenPool.Instance.Add(GetHashCode(), sq);
        }

        public void QuickClose()
        {
            if (isClosed)
            {
                return;
            }

            isClosed = true;

            OnClose?.Invoke();
            var info = new ModalModule.PopPopup();
            info.Popup = this;
            info?.Dispatch(null);

            ActiveTweenPool.Instance.Kill(GetHashCode(), false);

            if (closePopupRequest != null)
            {
                closePopupRequest.Reply();
                closePopupRequest = null;
            }
           
            gameObject.SetActive(false);

            var result = new ModalModule.DestroyModalInstanceMessage();
            result.Target = gameObject;
            result?.Dispatch(null);
        }

        public virtual Tween GetOpenSequence()
        {
            var anim = gameObject.GetComponent<PopupUIAnimation>();
            if (anim != null)
                return anim.Show();

            var group = gameObject.GetOrAddComponent<CanvasGroup>();
            group.alpha = 0f;

            // Without a PopupUIAnimation the popup fades in over 0.01 seconds. It looks instant
            // but still gives the sequence a tween to play.
            return group.DOFade(1f, 0.01f);
        }

        public virtual Tween GetCloseSequence()
        {
            if(gameObject == null)
            {
                return null;
            }
            var anim = gameObject.GetComponent<PopupUIAnimation>();
            if (anim != null)
                return anim.Hide();

            var group = gameObject.GetOrAddComponent<CanvasGroup>();
            group.alpha = 1f;

            return group.DOFade(0f, 0.01f);
        }
    }
}
