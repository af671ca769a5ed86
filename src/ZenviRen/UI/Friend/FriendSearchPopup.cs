/*
 * A popup that searches users by name. When the input field finishes editing with non-empty text,
 * it sends a RequestSearchFriend, shows the query in a label and clears the field. A
 * FindedFriendList reply replaces the scroll list with one Recommend-tab row per returned user and
 * shows the empty-result object when the list is empty. Callers open the popup through Initialize.
 */
using System.Collections.Generic;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using static ZenviRen.UI.Friend.FriendUIModule;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Friend
{
    #pragma warning disable 649
    
    public partial class FriendSearchPopup : BasePopup
    {
        [SerializeField] private GameObject emtpySearch;
        [SceneObject("./Button_Back")]
        private Button backButton;
        [SceneObject("./FriendsSearchInputField")]
        private InputField inputField;
        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;
        [SceneObject("./SearchedNameText")]
        private Text searcedNameText;
        
        protected override void Awake()
        {
            base.Awake();

            backButton.onClick.AddListener(() => {
                                               Close();
                                               SoundModule.PlayUISound(UISound.Cancel, backButton.gameObject);
                                           });
            // An empty submission returns before dispatching, so the label and field keep their
            // current text.
            inputField.onEndEdit.AddListener(text => {
                                                 if(text == string.Empty)
                                                 {
                                                     return;
                                                 }

                                                 var protocol = new RequestSearchFriend();
                                                 protocol.FriendName = text;
                                                 protocol.Dispatch();
                                                 FontManager.CheckDefaultFont(searcedNameText).text = text;
                                                 // The field is cleared after dispatch, while the
                                                 // label goes on showing the query that was sent.
                                                 inputField.text = string.Empty;
                                             });
            scrollRect.Init();
        }

        public void Initialize()
        {
            Open();
        }

        [Handler]
        private void Handler(FindedFriendList msg)
        {
            // Each result becomes a row on the Recommend tab, so FriendScrollItem shows it as
            // "Online" without a presence check.
            var scrollData = new List<FriendScrollData>();
            foreach(var userCacheItem in msg.UserCacheList)
            {
                scrollData.Add(new FriendScrollData()
                               {
                                   FriendTab = FriendListType.Recommend,
                                   UserCache = userCacheItem
                               });
            }
            scrollRect.SetData(scrollData);
            // Zero results still pass an empty list to SetData and then show the empty-search
            // object. Any results hide it.
            emtpySearch.SetActive(scrollData.Count == 0);
        }
    }
}
