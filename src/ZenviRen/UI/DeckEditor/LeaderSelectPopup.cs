/*
 * Runs the leader selection popup. Initialize stores the current leader, copies it to
 * LeaderScrollItem's static name, fills the list and opens it at the current leader. When a row
 * reports a choice, a different leader is re-sent as a DeckEditorMessage with voice playback. The
 * popup closes either way. The background and the cancel button close it with the cancel sound.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using ZenviRen.UI.StateSelector;
using Newtonsoft.Json;
using ZenviRen.UI;
using ZenviRen.Sound;
using Melvezo;
using ZenviRen.UI.DeckEditor;
using ZenviRen.Data;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeckEditor
{
    public class LeaderSelectPopup : BasePopup
    {
        
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;
        [SceneObject("./CancelButton")] 
        private Button cancelButton;

        private string currentLeaderName;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(OnClickBack);
            cancelButton.onClick.AddListener(OnClickBack);

            scrollRect.Init();
        }

        public void Initialize(string currentLeaderName, List<LeaderScrollItemData> leadrList)
        {
            this.currentLeaderName = currentLeaderName;
            // This must come before SetData so that each row marks the current leader as it is
            // filled.
            LeaderScrollItem.currentLeaderName = currentLeaderName;

            scrollRect.SetData(leadrList);

            Open();

            // FindIndex gives -1 when the current leader is not in the list, and that value goes
            // to MoveToItem as it is.
            var scrollIndex = leadrList.FindIndex(item => item.LeaderData.Name == this.currentLeaderName);
            scrollRect.MoveToItem(scrollIndex);
        }

        [Handler]
        private void Handler(LeaderScrollItem.SelectLeader msg)
        {
            // Choosing the leader that is already current only closes the popup and sends nothing.
            if (currentLeaderName != msg.LeaderName)
            {
                var message = new DeckEditorMessage.SelectLeader { LeaderName = msg.LeaderName };
                message.PlayVoice = true;
                message.Dispatch();
            }

            Close();
        }

        private void OnClickBack()
        {
            Close();

            SoundModule.PlayUISound(UISound.Cancel);
        }
    }
}
