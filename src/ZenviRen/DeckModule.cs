/*
 * Tracks the player's selected deck and edits decks through the deck RPC service, reading deck
 * data from the user's server records. The selected index lives in PlayerPrefs and is checked
 * against the deck count, which each read recomputes by deserializing the user's JSON list of deck
 * ids. Reads go from index to id to a deck row whose JSON card list becomes a DeckInfo. Edits
 * report back only through optional success and failure callbacks. Validity and leader HP results
 * go out as dispatched messages, not return values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.DeckEditor;
using ZenviRen.Protocol;
using static ZenviRen.Protocol.SilvervineRPC;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using MVTCG.Network;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen
{
    internal class DeckModule : Module
    {
        [Injection] private ServerDataModule serverData;

        public DeckInfo ScriptedDeckInfo;

        #region Properties

        /// <summary>
        /// Stored under the PlayerPrefs key "DeckIndex", so it persists between sessions. A stored
        /// value at or past the deck count reads as 0, and the setter stores only values below the
        /// count.
        /// </summary>
        public int CurrentDeckIndex
        {
            get
            {
                int index = PlayerPrefs.GetInt("DeckIndex", 0);
                return index < GetDeckCount() ? index : 0;
            }
            set
            {
                if (value < GetDeckCount())
                    PlayerPrefs.SetInt("DeckIndex", value);
            }
        }

        public DeckInfo CurrentDeckInfo
        {
            get
            {
                // An out-of-range index is reset to 0 before the lookup. With no decks at all, the
                // lookup returns null.
                if (CurrentDeckIndex >= GetDeckCount())
                    CurrentDeckIndex = 0;

                return GetDeckInfoByIndex(CurrentDeckIndex);
            }
        }

        #endregion

        #region Message Handler

        /// <summary>
        /// Lets other code change the selection by dispatching a ChangeCurrentDeckIndex message;
        /// the setter's range check still applies.
        /// </summary>
        [Handler]
        void OnChangeCurrentDeckIndex(ChangeCurrentDeckIndex msg)
        {
            CurrentDeckIndex = msg.Index;
        }

        #endregion

        #region Public Functions

        public void AddDeckList(List<string> deckList, string deckName, LeaderName leaderCard,
            Action callbackOnSuccess = null, Action callbackOnFail = null)
        {
            var rpc = GameSystem.FindModule<RPCModule>();

            // Card name strings are converted to card enum values before sending. On failure the
            // server message is logged, then the failure callback runs.
            rpc.Deck.AddDeckAsync(deckName, leaderCard, deckList.Select(EnumImpl<CardName>.FromRawValue).ToList(),
                ret => { callbackOnSuccess?.Invoke(); }, result =>
                {
                    Trace.Error("AddDeckAsync is Failed:" + result.msg);
                    callbackOnFail?.Invoke();
                });
        }


        public void SubmitDeckList(int index, List<string> deckList, LeaderName leaderCard,
            Action callbackOnSuccess = null, Action callbackOnFail = null)
        {
            var rpc = GameSystem.FindModule<RPCModule>();

            // Replaces the cards and leader of the deck at the given index, with the same callback
            // handling as AddDeckList.
            rpc.Deck.ModifyDeckAsync(index, leaderCard, deckList.Select(EnumImpl<CardName>.FromRawValue).ToList(),
                ret => { callbackOnSuccess?.Invoke(); }, result =>
                {
                    Trace.Error("ModifyDeckAsync is Failed:" + result.msg);
                    callbackOnFail?.Invoke();
                });
        }

        public void RenameDeck(string deckName, Action callbackOnSuccess = null, Action callbackOnFail = null)
        {
            var rpc = GameSystem.FindModule<RPCModule>();

            // Always renames the currently selected deck, not one chosen by the caller.
            rpc.Deck.RenameAsync(CurrentDeckIndex, deckName, ret => { callbackOnSuccess?.Invoke(); },
                result =>
                {
                    Trace.Error("RenameAsync is Failed:" + result.msg);
                    callbackOnFail?.Invoke();
                });
        }

        public void DeleteDeckList(int index, Action callbackOnSuccess = null, Action callbackOnFail = null)
        {
            // The last remaining deck cannot be deleted: the failure callback runs and no request
            // is sent.
            if (this.GetDeckCount() == 1)
            {
                callbackOnFail?.Invoke();

                return;
            }

            var rpc = GameSystem.FindModule<RPCModule>();

            // An index at or past the deck count also fails locally, with no request sent.
            if (this.GetDeckCount() <= index)
            {
                callbackOnFail?.Invoke();

                return;
            }

            rpc.Deck.DeleteDeckAsync(index, ret => { callbackOnSuccess?.Invoke(); }, result =>
            {
                Trace.Error("DeleteDeckAsync is Failed:" + result.msg);
                callbackOnFail?.Invoke();
            });
        }

        public List<long> GetDeckIDs()
        {
            // Without a loaded user the list is empty, so the deck count is 0.
            if (this.serverData.User != null)
            {
                // The deck structure holds the ids as a JSON array string, e.g. "[11,42]", in
                // deck-index order.
                var dataStr = this.serverData.User.DeckStructure.TryRead().deckIds;
                return JsonConvert.DeserializeObject<List<long>>(dataStr);
            }

            return new List<long>();
        }

        public int GetDeckCount()
        {
            var deckIDs = this.GetDeckIDs();
            return deckIDs.Count;
        }

        public DeckInfo GetMyDeckInfo(long deckId)
        {
            // Returns null when the user has no deck row with this id.
            var deckData = this.serverData.User.Deck.ReadByRowId(deckId);

            if (deckData != null)
            {
                var cardInfos = new List<CardInfo>();
                var cardModule = GameSystem.FindModule<CardModule>();
                var cardListStr = deckData.cards;

                var cardList = JsonConvert.DeserializeObject<List<string>>(cardListStr);

                foreach (var cardString in cardList)
                {
                    var cardRow = cardModule.GetCard(cardString);
                    int level;
                    // Cards the card module does not know get level 1.
                    if (cardRow != null)
                        level = cardRow.level;
                    else
                        level = 1;

                    cardInfos.Add(new CardInfo(cardString, level));
                }

                var leaderCardEnum = deckData.leaderCard;

                // A leader missing from the card repository is replaced by a fixed default leader,
                // so the DeckInfo names a known card.
                if (!ZenviRen.Data.DB.CardDataRepository.Contains(leaderCardEnum.ToString()))
                    leaderCardEnum = LeaderName.SpiderManPeterParker;

                return new DeckInfo(deckData.deckName, leaderCardEnum.ToString(), cardInfos);
            }

            return null;
        }

        public DeckInfo GetDeckInfoByIndex(int index)
        {
            var deckIDs = this.GetDeckIDs();

            // An index past the end gives null. Otherwise the id list is deserialized a second
            // time for the lookup.
            if (deckIDs.Count > index)
            {
                return this.GetMyDeckInfo(this.GetDeckIDs()[index]);
            }

            return null;
        }

        public string MakeJsonDeckString(int deckIndex)
        {
            var deckInfo = this.GetDeckInfoByIndex(deckIndex);

            if (deckInfo == null)
                return null;

            var cardModule = GameSystem.FindModule<CardModule>();
            // Each card name is mapped back to its card-module row before serializing.
            var cardList = deckInfo.Cards.Select(cardInfo => cardModule.GetCard(cardInfo.CardName)).ToList();

            return SerializeAllFields.ConvertToJson(cardList, true);
        }

        public void CheckDeckValidity(List<CardElement> deckList)
        {
            // Null slots are not counted as cards.
            var cardCount = deckList.FindAll(card => card != null).Count;

            // Fullness is checked first, and only a full deck goes on to the character check. If
            // MaxCardCount were 30, a 20-card deck would dispatch IsNotFull with CurrentCount 20
            // and ValidCount 30.
            if (cardCount < EvtaRel.Duel.Deck.MaxCardCount)
            {
                new UpdateDeckValid
                {
                    Type = DeckValidType.IsNotFull,
                    CurrentCount = cardCount,
                    ValidCount = EvtaRel.Duel.Deck.MaxCardCount
                }.Dispatch();
            }
            else
            {
                var characterCount = 0;
                // This loop goes over every slot; null slots that made it past the count check
                // are skipped.
                foreach (var card in deckList)
                {
                    if (card == null)
                        continue;

                    var data = card.CardData;

                    // Only character cards with cost 0 count toward the required three.
                    if (data.cardType.IsCharacterCard() && data.cost == 0)
                        characterCount += 1;
                }

                // Example: a full deck with two zero-cost character cards dispatches
                // CharacterCardLack with CurrentCount 2 and ValidCount 3.
                if (characterCount < 3)
                {
                    new UpdateDeckValid
                    {
                        Type = DeckValidType.CharacterCardLack,
                        CurrentCount = characterCount,
                        ValidCount = 3
                    }.Dispatch();
                }
                else
                {
                    new UpdateDeckValid
                    {
                        Type = DeckValidType.Valid
                    }.Dispatch();
                }
            }
        }

        /// <summary>
        /// Leader HP is the "LeaderHpDefault" constant plus the leader's DefaultHp plus the bonus
        /// for the user's level. For instance, 1000 + 500 + 200 dispatches an UpdateLeaderHpMessage
        /// of 1700.
        /// </summary>
        public void UpdateLeaderHp(string leaderName)
        {
            var userLevelDataModule = GameSystem.FindModule<UserLevelDataModule>();
            var originLevel = userLevelDataModule.Level;
            var levelBonusTable = ZenviRen.Data.LevelBonusTableData.LevelBonusTable;
            // The level bonus table is indexed directly by the user's level.
            var levelHp = levelBonusTable[originLevel].BonusHp;
            var bonusHp = 1000;
            ZenviRen.Data.DB.CommonConstants.TryGetValue("LeaderHpDefault", out bonusHp);
            var leaderData = ZenviRen.Data.DB.LeaderDataRepository.Find(leaderName);
            bonusHp = bonusHp + leaderData.DefaultHp + levelHp;
            new UpdateLeaderHpMessage {LeaderHp = bonusHp}.Dispatch();
        }

        #endregion

        #region Internal Class

        /// <summary>
        /// Result of CheckDeckValidity. The counts are filled only for IsNotFull and
        /// CharacterCardLack, and stay 0 for Valid.
        /// </summary>
        public class UpdateDeckValid : MessageBase
        {
            public DeckValidType Type;
            public int CurrentCount;
            public int ValidCount;
        }

        public class UpdateLeaderHpMessage : MessageBase
        {
            public int LeaderHp { get; set; }
        }

        public class ChangeCurrentDeckIndex : MessageBase
        {
            /// <summary>
            /// Requested selection, applied through the CurrentDeckIndex setter by
            /// OnChangeCurrentDeckIndex.
            /// </summary>
            public int Index;
        }


        public enum DeckValidType
        {
            Valid,
            IsNotFull,
            CostOver,
            CharacterCardLack,
            Legend
        }

        #endregion
    }
}
