/*
 * Shows a deck's leader: InitDeckLeader passes the card data to the LeaderCardSlot on this same
 * object and the leader name to the label's text translator.
 */
using EvtaRel.Data;
using static ZenviRen.Data.DB;
using ZenviRen.UI.DeckEditor;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class DeckLeader : MVUIPartBehaviour
    {
        public class InitDeckLeader : MessageBase
        {
            public string LeaderName;
            public CardData LeaderCardData;
        }

        [SceneObject("./")]
        LeaderCardSlot leaderCardSlot;

        [SceneObject("./Text_Leader")]
        Text leaderNameText;

        [Handler]
        void Handler(InitDeckLeader msg)
        {
            leaderCardSlot.SetLeader(msg.LeaderCardData);
            leaderNameText.SetTextTranslator(msg.LeaderName);
        }
    }
}
