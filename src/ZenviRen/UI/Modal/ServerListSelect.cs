/*
 * A popup that lists servers and confirms one choice. Awake hides it until Init shows it. Init
 * builds row data from the server entries, marks the entry whose name equals selectedServerName
 * and stores that entry as the current choice. Row clicks come back through OnClickItem, which
 * selects the matching visible row and deselects the rest. The select button sends a resume
 * message with the chosen id, then a message to destroy the popup.
 */
using System.Collections.Generic;
using ZenviRen.Sound;
using Melvezo;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
    public class ServerListSelectPopupMessage
    {
        public class SetServerList : MessageBase
        {
            public List<ServerListScrollItemData> ServerList;
        }
    }

    public class ServerListData : MessageBase
    {
        public string SelectedServerName;
        public List<ServerListScrollItemData> ServerList;
    }
    
    public class ResumeStartSceneLoadingAfterSelectServer : MessageBase
    {
        public int Id;
    }

    public class ServerListSelectPopup : MVUIPartBehaviour
    {
        [SceneObject("./")] StatusSelector statusSelector;
        [SceneObject("./ScrollRect")] MVScrollRect scrollRect;
        [SceneObject("./SelectButton")] Button selectButton;

        private ServerListScrollItemData currentServerData;

        /// <summary>
        /// This delegate is static, created once and shared by every popup instance, so each one
        /// adds the same delegate to its button.
        /// </summary>
        private static UnityAction callConfirmSound;
        
        protected override void Awake()
        {
            base.Awake();
            
            statusSelector = GetComponent<StatusSelector>();
            selectButton.onClick.AddListener(OnSelect);
            // The popup stays hidden from Awake until Init activates it.
            gameObject.SetActive(false);

            if (callConfirmSound == null)
            {
                callConfirmSound = () =>
                {
                    SoundModule.PlayUISound(UISound.Confirm);
                };
            }
            
            selectButton.onClick.AddListener(callConfirmSound);
        }

        public void Init(List<ModalModule.OpenServerListPopupMessage.ServerData> serverList, string selectedServerName)
        {
            gameObject.SetActive(true);
            statusSelector.Set("Open");
            
            var list = new List<ServerListScrollItemData>();
            foreach (var item in serverList)
            {
                var listItemData = new ServerListScrollItemData()
                {
                    Name = item.ServerName,
                    Address = item.GameServer,
                    Selected = item.ServerName == selectedServerName,
                    Id = item.Id,
                    OnClick = OnClickItem
                };
                
                list.Add(listItemData);

                // If several entries share the selected name, the last one in the list becomes the
                // current choice.
                if (selectedServerName == listItemData.Name)
                {
                    currentServerData = listItemData;
                }
            }

            scrollRect.Init();
            scrollRect.SetData(list);
        }

        private void OnClickItem(string serverName)
        {
            // Rows are matched by name. If two rows share a name, both end up selected, and the
            // one visited last becomes current.
            foreach (ServerListScrollItem item in scrollRect.GetItemList())
            {
                var data = item.GetItemData();
                if (data == null)
                {
                    continue;
                }
                
                if (serverName == data.Name)
                {
                    item.SetSelect(true);
                    this.currentServerData = data;
                }
                else
                {
                    item.SetSelect(false);
                }
            }
        }

        private void OnSelect()
        {
            // With no choice made, pressing the button leaves the popup open and sends nothing.
            if (currentServerData == null)
            {
                return;
            }
            
            // The resume message with the chosen id is sent first, and the destroy message for
            // this popup follows it.
            new ResumeStartSceneLoadingAfterSelectServer { Id = this.currentServerData.Id }.Dispatch();
            
            new ModalModule.DestroyModalInstanceMessage { Target = gameObject }.Dispatch();
        }
    }
}
