/*
 * Runs the deck editor screen: it keeps the player's owned cards (the binder), a filtered and
 * sorted view of them, and the deck being edited, and answers UI messages by changing these lists
 * and dispatching update messages back to the views. InitializeBinder builds the binder first, and
 * InitializeDeck maps a saved deck's card names onto those binder elements, so the deck list holds
 * the same element objects as the binder. The deck is a fixed-length list of MaxCardCount slots
 * where null marks an empty slot. After most edits the deck is re-validated, and when the last
 * reported validity is Legend the deck is saved through DeckModule. Filter settings and sort order
 * persist in PlayerPrefs between sessions.
 */
using ZenviRen.Data;
using ZenviRen.ReddotIndicator;
using ZenviRen.UI;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.Modal;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using static ZenviRen.ReddotMessage;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenviRen.DeckEditor
{
    using static ZenviRen.Data.DB;
    public class DeckEditorModule : Module
    {
        [Injection]
        private MVTCG.Network.ServerDataModule serverData;
        [Injection]
        DeckModule deckModule;
        [Injection]
        CardModule cardModule;
        [Injection]
        ReddotIndicatorModule indicatorModule;
        [Injection]
        private LoginModule loginModule;

        /// <summary>
        /// Every owned card in the order returned by CardModule; InitializeBinder sets each
        /// element's Index to its position, and UpdateCard and the message handlers rely on
        /// binderCardList[i].Index == i to index by card.
        /// </summary>
        private List<CardElement> binderCardList;
        /// <summary>
        /// A copy of the binder narrowed by filterData and sorted by sortType; it is only a view,
        /// so sorting it leaves binder indexes unchanged.
        /// </summary>
        private List<CardElement> filteredCardList;
        /// <summary>
        /// Deck slots, MaxCardCount long for a new deck; null entries are empty slots, and non-null
        /// entries are the same objects held in binderCardList.
        /// </summary>
        private List<CardElement> deckCardList;
        private SortType sortType;

        private FilterData filterData;

        /// <summary>
        /// True while the edited deck exists only locally; saving then adds a new deck rather than
        /// overwriting the one at CurrentDeckIndex.
        /// </summary>
        private bool isNewDeck;
        private string leaderName;

        private DeckAutoCompleteHelper autoDeckHelper = new DeckAutoCompleteHelper();

        /// <summary>
        /// Holds the last type sent by a DeckModule.UpdateDeckValid message; code reads it right
        /// after CheckDeckValidity to decide whether to save.
        /// </summary>
        private DeckModule.DeckValidType deckValidType;

        /// <summary>
        /// Setup order matters: the filter and sort must be loaded before InitializeBinder, because
        /// it filters and sorts the new binder through FIlterBinder.
        /// </summary>
        public override void OnRegistered()
        {
            filterData = LoadFilterData();
            // Falls back to sorting by Atk when no sort type was ever saved.
            sortType = (SortType)PlayerPrefs.GetInt("BinderSortType", (int)SortType.Atk);

            InitializeBinder();

            var initializeMsg = new DeckEditorMessage.InitializeDeckEditor();
            initializeMsg.Index = deckModule.CurrentDeckIndex;
            initializeMsg.SortType = sortType;
            initializeMsg.FilterData = filterData;
            initializeMsg.Dispatch();

            // deckCardList is still null here unless a handler has already run InitializeDeck, in
            // which case SetBinder skips the auto-complete helper.
            SetBinder();

            // 카드 new 마크 표시 정보 갱신
            cardModule.RemoveNewCards.AddRange(binderCardList.Where(x => x.IsNewCard)
                .Select(x => x.CardData.name));

            // Card Indicator 정보 삭제
            new RemoveCardIndicatorMessage().Dispatch();

            new ToyModule.CreateTapjoyPlacement { placementID = "EnterMyCards" }.Dispatch();
        }

        /// <summary>
        /// On leaving the editor, the current deck's leader card becomes the profile image; with no
        /// current deck nothing is changed.
        /// </summary>
        public override void OnUnregistering()
        {
            base.OnUnregistering();
            if (deckModule.CurrentDeckInfo == null)
                return;

            loginModule.SetProfileImage(deckModule.CurrentDeckInfo.LeaderCard);
        }

        [Handler]
        void Handler(DeckEditorMessage.InitializeDeck msg)
        {
            InitializeDeck(msg.Index, msg.PlayLeaderVoice);
        }

        /// <summary>
        /// Builds one popup entry for each leader the user owns, pairing its data with offset data
        /// for the Res_Properly resolution, and passes the current leaderName so the popup can mark
        /// it.
        /// </summary>
        [Handler]
        void Handler(DeckEditorMessage.ShowSelectLeaderPopup msg)
        {
            List<LeaderScrollItemData> list = new List<LeaderScrollItemData>();
            foreach (var leader in serverData.User.Leader.ReadAll())
            {
                var leaderId = leader.leaderName.RawValue;
                var leaderData = LeaderDataRepository.Find(leaderId);
                list.Add(new LeaderScrollItemData
                {
                    LeaderData = leaderData,
                    OffsetData = LeaderDataRepository.GetOffsetData(leaderId, LeaderDataResolutions.ScreenResolution.Res_Properly),
                });
            }

            var msg2 = new ModalModule.OpenLeaderSelectPopup();

            msg2.CurrentLeaderName = leaderName;
            msg2.LeadrList = list;
            msg2.Dispatch();
        }

        /// <summary>
        /// Only a real change of leader does work; reselecting the same name does nothing, which is
        /// also the case when InitializeDeck dispatches SelectLeader after setting leaderName
        /// itself.
        /// </summary>
        [Handler]
        void Handler(DeckEditorMessage.SelectLeader msg)
        {
            if (leaderName != msg.LeaderName)
            {
                leaderName = msg.LeaderName;
                deckModule.UpdateLeaderHp(leaderName);
                deckModule.CheckDeckValidity(deckCardList);

                // A leader change on a valid Legend deck is saved at once.
                if (deckValidType == DeckModule.DeckValidType.Legend)
                    new DeckEditorMessage.SaveDeck().Dispatch();
            }
        }

        [Handler]
        void Handler(DeckEditorMessage.NewDeck msg)
        {
            if (isNewDeck == true)
                return;

            InitializeDeck(deckModule.GetDeckCount());
        }

        /// <summary>
        /// Collects the names of filled slots and submits only a complete deck: with one empty slot
        /// the list has MaxCardCount - 1 names and nothing is sent. A new deck is added and becomes
        /// the last index on success; an existing deck is overwritten in place.
        /// </summary>
        [Handler]
        void Handler(DeckEditorMessage.SaveDeck msg)
        {
            List<string> deckList = new List<string>();
            foreach (CardElement elem in deckCardList)
            {
                if (elem != null)
                    deckList.Add(elem.CardData.name);
            }

            if (deckList.Count == EvtaRel.Duel.Deck.MaxCardCount)
            {
                if (isNewDeck == true)
                {
                    deckModule.AddDeckList(deckList, leaderName, EvtaRel.EnumImpl<EvtaRel.LeaderName>.FromRawValue(leaderName), () =>
                    {
                        deckModule.CurrentDeckIndex = deckModule.GetDeckCount() - 1;
                        isNewDeck = false;
                    },
                    () => Debug.Log("Submit has been failed"));
                }
                else
                {
                    deckModule.SubmitDeckList(deckModule.CurrentDeckIndex, deckList, EvtaRel.EnumImpl<EvtaRel.LeaderName>.FromRawValue(leaderName), null,
                    () => Debug.Log("Submit has been failed"));
                }
            }
        }

        /// <summary>
        /// Message carrying a whole deck slot list to restore, used to put back an earlier deck
        /// state.
        /// </summary>
        public class RevertDeck : MessageBase
        {
            public List<CardElement> DeckCardList;
        }

        /// <summary>
        /// Clears the in-deck flag on every binder card and then sets it for each non-null restored
        /// element, so the flags match the restored list even when cards were moved out of the deck
        /// meanwhile.
        /// </summary>
        [Handler]
        void Handler(RevertDeck msg)
        {
            foreach (var elem in binderCardList)
            {
                elem.IsInDeck = false;
            }
            foreach (var elem in msg.DeckCardList)
            {
                if (elem != null)
                    elem.IsInDeck = true;
            }

            deckCardList = msg.DeckCardList;
            deckModule.CheckDeckValidity(deckCardList);
            deckModule.UpdateLeaderHp(leaderName);

            var setMessage = new DeckEditorMessage.SetDeckCardList();
            setMessage.CardElemList = deckCardList;
            setMessage.IsNewDeck = isNewDeck;
            setMessage.Index = deckModule.CurrentDeckIndex;
            setMessage.Dispatch();
        }

        /// <summary>
        /// A deck cannot be deleted when it is the only one or when it is the first deck; either
        /// case shows a dialogue instead.
        /// </summary>
        [Handler]
        void Handler(DeckEditorMessage.DeleteDeck msg)
        {
            if (deckModule.GetDeckCount() <= 1)
            {
                var message = new ModalModule.OpenDialogueMessage();
                message.Description = LocalizationDataRepository.TranslateText("Text/MyCards/ClearDeck/OnlyDeckFailed");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/MyCards/ClearDeck/Confirm");
                message.Dispatch();

                return;
            }

            if (deckModule.CurrentDeckIndex == 0)
            {
                var message = new ModalModule.OpenDialogueMessage();
                message.Description = LocalizationDataRepository.TranslateText("Text/MyCards/ClearDeck/FirstDeckFailed");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/MyCards/ClearDeck/Confirm");
                message.Dispatch();

                return;
            }
            else if (isNewDeck == false)
            {
                deckModule.DeleteDeckList(deckModule.CurrentDeckIndex,
                    ()
                    =>
                    {
                        var message2 = new DeckEditorMessage.InitializeDeck();
                        message2.Index = 0;
                        message2.Dispatch();
                    },
                    ()
                    => Debug.Log("delete has been failed"));
                return;
            }

            // An unsaved new deck has nothing to delete on the server, so it is simply replaced by
            // a fresh empty deck at the index one past the last saved deck.
            InitializeDeck(deckModule.GetDeckCount());

            return;
        }

        /// <summary>
        /// The helper is given the current binder and deck, then MakeDeck fills the deck; validity
        /// is rechecked and a Legend result is saved and reloaded through SaveAndUpdate.
        /// </summary>
        [Handler]
        void Handler(DeckEditorMessage.AutoCompleteDeck msg)
        {
            autoDeckHelper.ChoiceCardList(binderCardList, deckCardList);

            autoDeckHelper.MakeDeck();

            deckModule.CheckDeckValidity(deckCardList);

            if (deckValidType == DeckModule.DeckValidType.Legend)
            {
                deckModule.UpdateLeaderHp(leaderName);
                SaveAndUpdate();
            }
        }

        /// <summary>
        /// Refreshes the card after it changes (the logged text refers to an enhancement result)
        /// and opens the detail popup on the new element, which UpdateCard put into the binder.
        /// </summary>
        [Handler]
        void Handler(DeckEditorMessage.UpdateCardAndOpenDetailPopup msg)
        {
            UpdateCard(msg.CardName);
            CardElement updatedCardElement = binderCardList.Find(cardElement => cardElement.CardData.name == msg.CardName);
            if (updatedCardElement == null)
            {
                Debug.LogError("강화 후 결과로 받은 카드이름이 바인더에 존재하지않는 카드입니다.");
            }

            var message = new ModalModule.OpenDeckEditorDetailCardPopup();
            message.CardElement = updatedCardElement;
            message.Dispatch();
        }

        /// <summary>
        /// msg.CardIndex is a binder index; a negative value means no card and is ignored.
        /// </summary>
        [Handler]
        void Handler(DeckEditorMessage.RemoveFromDeck msg)
        {
            CardElement deckElem = null;
            if (msg.CardIndex < 0)
                return;

            deckElem = binderCardList[msg.CardIndex];

            deckElem.IsInDeck = false;

            // 바인더에도 알림.
            var updateMsg = new DeckEditorMessage.UpdateBinderCard();
            updateMsg.CardElement = deckElem;
            updateMsg.Dispatch();

            // The slot holding this same element is set to null rather than removed, so the deck
            // keeps its fixed slot count and the other cards keep their slot positions.
            int index = deckCardList.FindIndex(card => card == deckElem);
            deckCardList[index] = null;

            // 덱 검사. (에디터 하단 상태 표시 바 갱신)
            deckModule.CheckDeckValidity(deckCardList);

            deckModule.UpdateLeaderHp(leaderName);

            var updateDeck = new DeckEditorMessage.UpdateDeckCard();
            updateDeck.SlotIndex = index;
            updateDeck.CardElement = null;
            updateDeck.Dispatch();
        }

        /// <summary>
        /// When every slot is filled, the add goes to a popup showing the card; otherwise the card
        /// goes into the first empty slot, which the -1 slot index asks AddToDeck to find.
        /// </summary>
        [Handler]
        void Handler(DeckEditorDetailCardPopup.ClickedAddToDeck msg)
        {
            // 덱안의 카드 갯수 확인 (12 제한)
            if (deckCardList.FindAll(card => card != null).Count == EvtaRel.Duel.Deck.MaxCardCount)
            {
                var message = new DeckEditorMessage.ShowCardAddToDeckPopup();
                message.CardElement = msg.CardElement;
                message.Dispatch();
            }
            else
            {
                AddToDeck(-1, msg.CardElement.Index);
            }
        }

        /// <summary>
        /// A card not yet in the deck is placed into the given slot; a card already in the deck is
        /// moved there by swapping slots, so the same card never fills two slots.
        /// </summary>
        [Handler]
        void Handler(DeckEditorMessage.AddToDeck msg)
        {
            CardElement element = binderCardList[msg.CardIndex];

            if (!element.IsInDeck)
                AddToDeck(msg.SlotIndex, msg.CardIndex);
            else
                SwapSlotIndex(msg.SlotIndex, msg.CardIndex);
        }

        /// <summary>
        /// Same refresh as UpdateCardAndOpenDetailPopup, but it updates an already open detail
        /// popup instead of opening one.
        /// </summary>
        [Handler]
        void Handler(DeckEditorMessage.UpdateCard msg)
        {
            UpdateCard(msg.CardName);
            CardElement updatedCardElement = binderCardList.Find(_cardElement => _cardElement.CardData.name == msg.CardName);
            if (updatedCardElement == null)
            {
                Debug.LogError("강화 후 결과로 받은 카드이름이 바인더에 존재하지않는 카드입니다.");
            }

            var message = new DeckEditorDetailCardPopup.Update();
            message.CardElement = updatedCardElement;
            message.Dispatch();
        }

        /// <summary>
        /// The binder is rebuilt before the deck because InitializeDeck looks up the deck's card
        /// names in the new binder elements; SetBinder then sends the refreshed view.
        /// </summary>
        [Handler]
        void Handler(CardModule.UpdateCardList msg)
        {
            InitializeBinder();

            InitializeDeck(deckModule.CurrentDeckIndex);

            SetBinder();
        }

        /// <summary>
        /// The chosen sort type is saved to PlayerPrefs so the next OnRegistered restores it.
        /// </summary>
        [Handler]
        void Handler(BinderSortPopup.SortBinder msg)
        {
            PlayerPrefs.SetInt("BinderSortType", (int)msg.SortType);
            PlayerPrefs.Save();
            sortType = msg.SortType;

            SortBinder();
            SetBinder();
        }

        [Handler]
        void Handler(BinderContainer.Call_CardFilterPopup msg)
        {
            var message = new ModalModule.OpenCardFilterPopup();
            message.FilterData = filterData;
            message.Dispatch();
        }

        /// <summary>
        /// The filter is saved before the view is rebuilt, so a later session starts with the same
        /// filter.
        /// </summary>
        [Handler]
        void Handler(CardFilterPopup.ApplyFilter msg)
        {
            SaveFilterData(msg.FilterData);

            filterData = msg.FilterData;
            FIlterBinder();

            SetBinder();
        }

		/// <summary>
		/// Query handler: it fills the message with the current filter and returns true to report
		/// that it answered.
		/// </summary>
		[Handler]
		bool Handler(DeckEditorMessage.GetFilterData msg)
		{
			msg.FilterData = filterData;
			return true;
		}

        [Handler]
        void Handler(DeckModule.UpdateDeckValid msg)
        {
            deckValidType = msg.Type;
        }

        /// <summary>
        /// Dispatches one AddToDeck for each card id found in the binder by uniqueId, giving them
        /// slots 0, 1, 2 and so on. count only grows for found cards, so for ids [a, b, c] with b
        /// not owned, a goes to slot 0 and c to slot 1.
        /// </summary>
        [Handler]
        void Handler(DeckEditorMessage.AddDeckByDeckCode msg)
        {
            int count = 0;

            foreach (int cardId in msg.CardIds)
            {
                //바인더에있는 cardData의 uniqueId와 cardId가 같은걸 찾아서 덱에 추가해본다.
                var card = binderCardList.Find(x => x.CardData.uniqueId == cardId);
                if (card != null)
                {
                    var cardAddMsg = new DeckEditorMessage.AddToDeck();
                    cardAddMsg.CardIndex = card.Index;
                    cardAddMsg.SlotIndex = count++;
                    cardAddMsg.Dispatch();
                }
            }

            // A complete Legend deck is saved; anything else is passed to auto-complete to fill
            // the rest.
            deckModule.CheckDeckValidity(deckCardList);
            if (deckValidType == DeckModule.DeckValidType.Legend)
            {
                new DeckEditorMessage.SaveDeck().Dispatch();
            }
            else
            {
                new DeckEditorMessage.AutoCompleteDeck().Dispatch();
            }
        }

        #region Methods

        /// <summary>
        /// Builds one element per owned card with Index equal to its position. An element shows an
        /// indicator when it is new or when the enhance indicator is on for the gold needed to
        /// level it from its rarity and current level.
        /// </summary>
        void InitializeBinder()
        {
            binderCardList = new List<CardElement>();

            int count = 0;
            foreach (var r in cardModule.GetAllCards())
            {
                var card_name = r.cardName.RawValue;
                var isNewCard = indicatorModule.GetCardIndicatorStatus(card_name);
                var cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(card_name);
                var requiredGold = CardLevelUpRepository.GetRequiredGold(cardData.rarity, r.level);
                var haveIndicator = isNewCard || indicatorModule.GetCardEnhanceIndicatorStatus(r.cardName.RawValue,requiredGold);

                binderCardList.Add(new CardElement(r, count, isNewCard, haveIndicator));
                ++count;
            }

            // The filtered view is rebuilt from the new binder so it does not keep references to
            // the old elements.
            FIlterBinder();
        }

        /// <summary>
        /// An index below the deck count loads that saved deck; any larger index, such as
        /// GetDeckCount(), starts a new empty deck.
        /// </summary>
        void InitializeDeck(int deckIndex, bool playVoice = false)
        {
            List<CardElement> list = new List<CardElement>();

            if (deckIndex < deckModule.GetDeckCount())
            {
                deckModule.CurrentDeckIndex = deckIndex;
                isNewDeck = false;

                var decklistData = deckModule.CurrentDeckInfo;

                leaderName = decklistData.LeaderCard;

                // Flags are cleared first so cards from a previously loaded deck are no longer
                // marked as in the deck.
                foreach (var cardElem in binderCardList)
                {
                    cardElem.IsInDeck = false;
                }

                foreach (var cardInfo in decklistData.Cards)
                {
                    int index = binderCardList.FindIndex(x => x.CardData.name == cardInfo.CardName);
                    // Saved card names with no matching binder element are skipped, so such a deck
                    // list can be shorter than MaxCardCount.
                    if (index == -1)
                        continue;

                    var cardElem = binderCardList[index];
                    cardElem.IsInDeck = true;
                    list.Add(cardElem);
                }
            }
            else
            {
                // 새로운 덱을 준비한다. 일단은 초기화 한 번 하고 시작.
                ResetHand();

                isNewDeck = true;
                // A new deck starts with the user's first owned leader.
                leaderName = serverData.User.Leader.ReadAll()[0].leaderName.RawValue;

                for(int i = 0; i < EvtaRel.Duel.Deck.MaxCardCount; ++i)
                {
                    list.Add(null);
                }
            }

            // After the list is set, validity and leader HP are updated and the toggles, leader
            // selection and slot views are told about the loaded deck.
            deckCardList = list;
            deckModule.CheckDeckValidity(deckCardList);
            deckModule.UpdateLeaderHp(leaderName);

            var toggleInitMsg = new DeckContainer.InitToggles();
            toggleInitMsg.DeckCount = deckModule.GetDeckCount();
            toggleInitMsg.Index = deckIndex;
            toggleInitMsg.Dispatch();

            var selectLeaderMsg = new DeckEditorMessage.SelectLeader();
            selectLeaderMsg.LeaderName = leaderName;
            selectLeaderMsg.PlayVoice = playVoice;
            selectLeaderMsg.Dispatch();

            var setSlotMessage = new DeckEditorMessage.SetDeckCardList();
            setSlotMessage.CardElemList = deckCardList;
            setSlotMessage.IsNewDeck = isNewDeck;
            setSlotMessage.Index = deckIndex;
            setSlotMessage.Dispatch();
        }

        /// <summary>
        /// Before sending the filtered view to the binder UI, the auto-complete helper gets the
        /// current binder and deck so it picks from up-to-date lists; TotalCardCount is the
        /// unfiltered card count.
        /// </summary>
        void SetBinder()
        {
            if (deckCardList != null)
                autoDeckHelper.ChoiceCardList(binderCardList, deckCardList);

            var msg = new DeckEditorMessage.SetBinderCardList();
            msg.CardElementList = filteredCardList;
            msg.TotalCardCount = binderCardList.Count;
            msg.Dispatch();
        }

        /// <summary>
        /// Sorts the filtered view in place; a null view is left unsorted.
        /// </summary>
        void SortBinder()
        {
            if (filteredCardList == null)
                return;

            CardListHelper.SortCardList(filteredCardList, sortType, (cardElement) => cardElement.CardData, true);
        }

        //카드의 정보가 변경되면 다른 정보들을 모두 수정해야한다.
        void UpdateCard(string cardName)
        {
            // The card element is rebuilt from CardModule's current data, keeping its Index,
            // new-card flag and in-deck flag, then put back in the same binder index and deck slot
            // so both lists point to the new object.
            CardElement cardElem = binderCardList.Find(cardElement => cardElement.CardData.name == cardName);

            if (cardElem == null)
            {
                Debug.LogError("강화 후 결과로 받은 카드이름이 바인더에 존재하지않는 카드입니다.");
            }

            bool isInDeck = cardElem.IsInDeck;

            bool haveIndicator = cardElem.IsNewCard || indicatorModule.GetCardEnhanceIndicatorStatus(cardElem.CardData.name, cardElem.NextLevelUpGold);
            CardElement newCardElem = new CardElement(cardModule.GetCard(cardElem.CardData.name), cardElem.Index, cardElem.IsNewCard, haveIndicator);

            int deckIndex = deckCardList.FindIndex(card => card != null && card.Index == cardElem.Index);
            if (deckIndex != -1)
                deckCardList[deckIndex] = newCardElem;

            binderCardList[cardElem.Index] = newCardElem;

            newCardElem.IsInDeck = isInDeck;

            // The enhance indicator is recomputed for each element in the filtered view, since a
            // gold change can affect every card's indicator and not just the changed one.
            foreach (CardElement cardElemInFilter in filteredCardList)
            {
                bool haveIndicatorInFilter = indicatorModule.GetCardEnhanceIndicatorStatus(cardElemInFilter.CardData.name, cardElemInFilter.NextLevelUpGold);
                cardElemInFilter.HasIndicator = haveIndicatorInFilter;
            }

            // Refiltering replaces the filtered view's reference to the old element with the new
            // one before the binder UI is refreshed.
            FIlterBinder();

            SetBinder();

            UpdateDeckCardSlot(newCardElem);
        }

        /// <summary>
        /// Only cards in the deck have a slot view; the slot is found by querying with the card
        /// name, and nothing is sent when the query finds none.
        /// </summary>
        void UpdateDeckCardSlot(CardElement element)
        {
            if (!element.IsInDeck)
                return;

            var msg = new DeckEditorMessage.GetDeckListCardSlot();
            msg.CardName = element.CardData.name;
            if (msg.Query())
            {
                var deckMessage = new DeckEditorMessage.UpdateDeckCard();
                deckMessage.CardElement = element;
                deckMessage.SlotIndex = msg.DeckCardSlot.SlotIndex;
                deckMessage.Dispatch();
            }
        }

        /// <summary>
        /// Copies the binder so filtering and sorting never change binderCardList itself; a null
        /// filter leaves all cards, sorted.
        /// </summary>
        void FIlterBinder()
        {
            filteredCardList = new List<CardElement>(binderCardList);
            if (filterData != null)
            {
                CardListHelper.FilterCardList(ref filteredCardList, filterData, (cardElement) => cardElement.CardData);
            }
            SortBinder();
        }

        /// <summary>
        /// Returns null, meaning no filter, when the use flag was never saved or was saved as 0;
        /// otherwise each field is read under the same keys SaveFilterData writes.
        /// </summary>
        FilterData LoadFilterData()
        {
            if (PlayerPrefs.HasKey("FilterData_Use") == false)
                return null;

            if (PlayerPrefs.GetInt("FilterData_Use") == 0)
                return null;

            FilterData data = new FilterData();
            data.UseFilter = PlayerPrefs.GetInt("FilterData_Use") == 1 ? true : false;
            data.CardName = PlayerPrefs.GetString("FilterData_Name");
            data.Cost = PlayerPrefs.GetInt("FilterData_Cost");
            data.Rarity = PlayerPrefs.GetInt("FIlterData_Rarity");
            data.Star = PlayerPrefs.GetInt("FilterData_Star");
            data.Level = PlayerPrefs.GetInt("FilterData_Level");
            data.CardType = PlayerPrefs.GetInt("FilterData_CardType");
            data.Synergy = PlayerPrefs.GetInt("FilterData_Synergy");
            data.Ability = PlayerPrefs.GetInt("FilterData_Ability");
            data.Season = PlayerPrefs.GetInt("FilterData_Season");

            return data;
        }

        /// <summary>
        /// Writes every filter field under the keys LoadFilterData reads, storing UseFilter as 1 or
        /// 0.
        /// </summary>
        void SaveFilterData(FilterData filterData)
        {
            var value = filterData;
            PlayerPrefs.SetInt("FilterData_Use", (value.UseFilter == false) ? 0 : 1);
            PlayerPrefs.SetString("FilterData_Name", value.CardName);
            PlayerPrefs.SetInt("FilterData_Cost", value.Cost);
            PlayerPrefs.SetInt("FIlterData_Rarity", value.Rarity);
            PlayerPrefs.SetInt("FilterData_Star", value.Star);
            PlayerPrefs.SetInt("FilterData_Level", value.Level);
            PlayerPrefs.SetInt("FilterData_CardType", value.CardType);
            PlayerPrefs.SetInt("FilterData_Synergy", value.Synergy);
            PlayerPrefs.SetInt("FilterData_Ability", value.Ability);
            PlayerPrefs.SetInt("FilterData_Season", value.Season);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Only clears the in-deck flags on the binder; the deck list itself is replaced by the
        /// caller.
        /// </summary>
        void ResetHand()
        {
            foreach (var card in binderCardList)
            {
                card.IsInDeck = false;
            }
        }

        /// <summary>
        /// Submits only a complete deck like the SaveDeck handler, but on success it also
        /// dispatches InitializeDeck for the saved index so the editor reloads from DeckModule's
        /// stored deck.
        /// </summary>
        void SaveAndUpdate()
        {
            List<string> deckList = new List<string>();
            foreach (CardElement elem in deckCardList)
            {
                if (elem != null)
                    deckList.Add(elem.CardData.name);
            }

            if (deckList.Count == EvtaRel.Duel.Deck.MaxCardCount)
            {
                if (isNewDeck == true)
                {
                    deckModule.AddDeckList(deckList, leaderName,EvtaRel.EnumImpl<EvtaRel.LeaderName>.FromRawValue(leaderName), () =>
                    {
                        deckModule.CurrentDeckIndex = deckModule.GetDeckCount() - 1;
                        isNewDeck = false;

                        var msg = new DeckEditorMessage.InitializeDeck();
                        msg.Index = deckModule.CurrentDeckIndex;
                        msg.Dispatch();
                    },
                    () => Debug.Log("Submit has been failed"));
                }
                else
                {
                    deckModule.SubmitDeckList(deckModule.CurrentDeckIndex, deckList, EvtaRel.EnumImpl<EvtaRel.LeaderName>.FromRawValue(leaderName), () =>
                    {
                        var msg = new DeckEditorMessage.InitializeDeck();
                        msg.Index = deckModule.CurrentDeckIndex;
                        msg.Dispatch();
                    }, () => Debug.Log("Submit has been failed"));
                }
            }

        }

        /// <summary>
        /// _slotIndex -1 means the first empty slot; if there is none the card is not added. A card
        /// already in the chosen slot is first marked out of the deck and its binder entry
        /// refreshed, so replacing a card frees it.
        /// </summary>
        void AddToDeck(int _slotIndex, int _cardIndex)
        {
            CardElement element = binderCardList[_cardIndex];

            int slotIndex = -1;

            if (_slotIndex != -1)
            {
                slotIndex = _slotIndex;
            }
            else
            {
                slotIndex = deckCardList.FindIndex(x => x == null);
            }

            if (slotIndex == -1)
                return;

            // 슬롯에 이미 등록되어있었다면. x 기능을 호출한다.
            var deckElem = deckCardList[slotIndex];
            if (deckElem != null)
            {
                // 예전 카드는 해제한다.
                deckElem.IsInDeck = false;

                // 바인더를 갱신해준다.
                // (오류방지 코드)
                var updateBinderMsg = new DeckEditorMessage.UpdateBinderCard();
                updateBinderMsg.CardElement = deckElem;
                updateBinderMsg.Dispatch();
            }

            element.IsInDeck = true;

            deckCardList[slotIndex] = element;

            var updateDeckMsg = new DeckEditorMessage.UpdateBinderCard();
            updateDeckMsg.CardElement = element;
            updateDeckMsg.Dispatch();

            // 덱 검사. (에디터 하단 상태 표시 바 갱신)
            deckModule.CheckDeckValidity(deckCardList);
            deckModule.UpdateLeaderHp(leaderName);

            var updateDeck = new DeckEditorMessage.UpdateDeckCard();
            updateDeck.SlotIndex = slotIndex;
            updateDeck.CardElement = element;
            updateDeck.Dispatch();

            // Each completed change that leaves a Legend deck is saved right away.
            if (deckValidType == DeckModule.DeckValidType.Legend)
                new DeckEditorMessage.SaveDeck().Dispatch();
        }

        /// <summary>
        /// Moves a card already in the deck to targetSlotIndex and puts whatever was there, a card
        /// or null, into the slot the card left. For example, moving the card in slot 3 to slot 0
        /// puts the old slot 0 entry in slot 3, and both slots are sent to the view.
        /// </summary>
        void SwapSlotIndex(int targetSlotIndex, int selectedCardIndex)
        {
            var prevElem = deckCardList[targetSlotIndex];
            var selectedElem = binderCardList[selectedCardIndex];

            var prevSlotIndex = targetSlotIndex;
            var currentSlotIndex = deckCardList.FindIndex(card => card != null && card.Index == selectedElem.Index);

            deckCardList[targetSlotIndex] = selectedElem;
            deckCardList[currentSlotIndex] = prevElem;

            deckModule.CheckDeckValidity(deckCardList);
            deckModule.UpdateLeaderHp(leaderName);

            var updateDeckMsg = new DeckEditorMessage.UpdateDeckCard();
            updateDeckMsg.SlotIndex = prevSlotIndex;
            updateDeckMsg.CardElement = selectedElem;
            updateDeckMsg.Dispatch();

            updateDeckMsg = new DeckEditorMessage.UpdateDeckCard();
            updateDeckMsg.SlotIndex = currentSlotIndex;
            updateDeckMsg.CardElement = prevElem;
            updateDeckMsg.Dispatch();

            if (deckValidType == DeckModule.DeckValidType.Legend)
                new DeckEditorMessage.SaveDeck().Dispatch();
        }

        #endregion

    }
}
