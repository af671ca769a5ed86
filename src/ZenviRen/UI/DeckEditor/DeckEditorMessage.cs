/*
 * Declares the payload types that the deck editor's parts exchange. Classes derived from
 * MessageBase carry commands or updates. Classes derived from QueryBase pair request fields, such
 * as a card or leader name, with fields tagged QueryReply. The outer class only groups these
 * nested types and holds no state or logic.
 */
#region

using System.Collections.Generic;
using ZenviRen.DeckEditor;
using Melvezo;

#endregion

namespace ZenviRen.UI.DeckEditor
{
    public class DeckEditorMessage
    {
        public class GoToBinderItem : MessageBase
        {
            public string FindCardName;
        }

        /// <summary>
        /// CardName is the only untagged field. BinderCardSlot and FullPath are both tagged
        /// QueryReply, so this query has two reply values.
        /// </summary>
        public class GetBinderCardSlot : QueryBase
        {
            [QueryReply] public BinderCardSlot BinderCardSlot;

            public string CardName;

            [QueryReply] public string FullPath;
        }

        public class GetDeckListCardSlot : QueryBase
        {
            public string CardName;

            [QueryReply] public DeckCardSlot DeckCardSlot;
        }

        public class GetFilterData : QueryBase
        {
            [QueryReply] public FilterData FilterData;
        }

        /// <summary>
        /// NewDeck, DeleteDeck, AutoCompleteDeck and SaveDeck have no fields, so the type alone
        /// identifies the request.
        /// </summary>
        public class NewDeck : MessageBase
        {
        }

        public class DeleteDeck : MessageBase
        {
        }

        public class AutoCompleteDeck : MessageBase
        {
        }

        public class SaveDeck : MessageBase
        {
        }

        /// <summary>
        /// Compared with InitializeDeckEditor, this also has an Index but carries a voice flag
        /// instead of sort and filter settings.
        /// </summary>
        public class InitializeDeck : MessageBase
        {
            public int Index;
            public bool PlayLeaderVoice;
        }

        public class AddToDeck : MessageBase
        {
            public int CardIndex;
            public int SlotIndex;
        }

        public class RemoveFromDeck : MessageBase
        {
            public int CardIndex;
        }

        public class SelectLeader : MessageBase
        {
            public string LeaderName;
            public bool PlayVoice;
        }

        /// <summary>
        /// Unlike the other deck messages, this one gives the deck as a list of int card ids, not
        /// as names or CardElement objects.
        /// </summary>
        public class AddDeckByDeckCode : MessageBase
        {
            public List<int> CardIds;
        }

        public class ShowSelectLeaderPopup : MessageBase
        {
        }

        public class ShowCardAddToDeckPopup : MessageBase
        {
            public CardElement CardElement;
        }

        public class DragBinderCard : MessageBase
        {
            public bool IsDrag;
        }

        public class InitializeDeckEditor : MessageBase
        {
            public int Index;
            public SortType SortType;
            public FilterData FilterData;
        }

        public class SetBinderCardList : MessageBase
        {
            public List<CardElement> CardElementList;
            public int TotalCardCount;
        }

        public class UpdateCardAndOpenDetailPopup : MessageBase
        {
            public string CardName;
        }

        /// <summary>
        /// Along with the card list, this carries the deck-level fields IsNewDeck and Index.
        /// </summary>
        public class SetDeckCardList : MessageBase
        {
            public List<CardElement> CardElemList;

            public bool IsNewDeck;
            public int Index;
        }

        public class UpdateDeckCard : MessageBase
        {
            public int SlotIndex;
            public CardElement CardElement;
        }

        public class UpdateCard : MessageBase
        {
            public string CardName;
        }

        public class UpdateBinderCard : MessageBase
        {
            public CardElement CardElement;
        }

        public class DeleteBinderNew : MessageBase
        {
            public CardElement CardElement;
        }

        /// <summary>
        /// Here both Index and LeaderItem are tagged QueryReply, and LeaderName is the only
        /// untagged field.
        /// </summary>
        public class GetLeaderListLeaderSlot : QueryBase
        {
            [QueryReply] public int Index;

            [QueryReply] public LeaderScrollItem LeaderItem;

            public string LeaderName;
        }
    }
}
