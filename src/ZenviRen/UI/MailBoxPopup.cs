/*
 * Shows the mail box as a popup: a scroll list of mails, a mail count, an empty-state object, and
 * close and get-all buttons. Initialize syncs the mail module, opens the popup and pulls the
 * current list through a GetMailDataList query. Later refreshes arrive as UpdateMailDataList
 * messages that the controller dispatches. Each list is wrapped into scroll data, and that list
 * sets the empty-state object and whether the get-all button can be pressed. Opening and closing
 * each dispatch a placement event.
 */
using System;
using DG.Tweening;
using ZenviRen.Localization;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using static Melvezo.ToyModule;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;

namespace ZenviRen.UI
{
    public class MailBoxPopup : BasePopup
    {
        [SerializeField] private GameObject noMail;
        /****************************************************************
        * SceneObject
        ****************************************************************/


        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./ScrollRect")]
        MVScrollRect scrollRect;

        [SceneObject("./MailNumber")]
        Text countText;

        [SceneObject("./GetAllButton")]
        Button getAllButton;

        [SceneObject("./CloseButton")]
        Button closeButton;


        /****************************************************************
        * Field Class
        ****************************************************************/
        
        MailModule mailModule;

        /****************************************************************
        * Runtime Method
        ****************************************************************/
        protected override void Awake()
        {
            base.Awake();

            // Tapping the background closes the popup the same way the close button does, and both
            // also play the cancel sound.
            bgTrigger.AddListener(Close);
            bgTrigger.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });
            
            closeButton.onClick.AddListener(Close);
            closeButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Cancel, closeButton.gameObject);
            });
            
            // The get-all button is hidden, and with it out of the way the close button is moved
            // to local x 0.
            getAllButton.SetActive( false );
            RectTransform rectTransform = closeButton.gameObject.GetComponent<RectTransform>();
            rectTransform.SetLocalPositionX(0);

            // The scroll rect is initialised here, before any SetData call can reach it.
            scrollRect.Init();

            // gameObject 자체는 항상 붙이고있어, 활성화 상태를 컨트롤...
            gameObject.SetActive(false);
        }
        [Handler]
        void UpdateMailDataList(MailBoxUIMessage.UpdateMailDataList msg)
        {
            SetData( msg.MailDataList );
        }
        
        /// <summary>
        /// Looks up the mail module once and keeps it. The popup opens and fills only inside the
        /// Sync callback, so nothing shows until the sync reports back.
        /// </summary>
        public void Initialize()
        {
            if (mailModule == null)
            {
                mailModule = GameSystem.FindModule<MailModule>();
            }

            mailModule.Sync(() =>
            {
                Open();

                var query = new MailBoxUIMessage.GetMailDataList();
                // SetData runs only when the query reports it was handled; otherwise the popup
                // opens with whatever the scroll list already held.
                if (query.Query())
                {
                    SetData(query.MailDataList);
                }
                
                new CreateTapjoyPlacement()
                {
                    placementID = "EnterInventory"

                }.Dispatch();
            });
        }


        
        void SetData(List<MailUIData> mailDataList)
        {
            List<IScrollItemData> scrollItemDataList = new List<IScrollItemData>();
            foreach (var item in mailDataList) {
                scrollItemDataList.Add(new MailBoxScrollData() {MailUIData = item });
            }

            if (scrollItemDataList.Count > 0) {
                scrollRect.SetData(scrollItemDataList);
                noMail.SetActive(false);
                getAllButton.interactable = true;
            }
            else {
                // 항상 SetData를 불러 갱신 시켜준다.
                scrollRect.SetData(new List<IScrollItemData>());
                noMail.SetActive(true);
                getAllButton.interactable = false;
            }

            // Get-all only collects mails that are not random boxes, so it is disabled when every
            // mail is a random box. For example, two random-box mails leave it off even though the
            // list is not empty.
            if (mailDataList.Exists(x => !x.IsRandomBox) == false)
            {
                getAllButton.interactable = false;
            }
            
            // The count shown covers all mails, random boxes included.
            countText.SetTextTranslator( "Text/Count", mailDataList.Count );
        }


        /// <summary>
        /// When the object is already destroyed, Unity's overloaded null check is true and no close
        /// sequence is built. Otherwise the exit placement is dispatched only once the close tween
        /// completes.
        /// </summary>
        public override Tween GetCloseSequence()
        {
            if (this.gameObject == null)
            {
                return null;
            }

            var seq = base.GetCloseSequence();
            seq.OnComplete(() =>
            {
                var exitInventory = new CreateTapjoyPlacement() {placementID = "ExitInventory"};
                exitInventory.Dispatch();
            });

            return seq;
        }
    }
}
