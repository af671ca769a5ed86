/*
 * Supports tutorial steps: it resolves highlight targets into scene object paths, adds color tags
 * to tutorial text, and checks prerequisite conditions against player state. Highlight targets are
 * found by dispatching messages or running queries against the deck editor, worldmap, special
 * mission, leader list and shop modules, and some cases move those screens first so the object
 * exists when it is queried. Prerequisite checks read from game modules (campaign history,
 * tutorial data, player prefs, cards, current deck, money and level), and each returns false when
 * its query fails or its module is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Protocol;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.Shop;
using ZenviRen.Worldmap;
using IxmeZa;
using Melvezo;
using UnityEngine;

namespace ZenviRen
{

    /// <summary>
    /// Stateless helpers; every method reads live module or database state on each call, so results
    /// reflect the game at that moment.
    /// </summary>
    internal static class TutorialHelper
    {
        /// <summary>
        /// Fills targetPath and secondTargetPath (both start empty) for the given special target
        /// and returns false only for SelectFirstDeck with deck index 0 or
        /// LatestCampaignStageSelect while the tutorial is auto-starting; an unlisted target throws
        /// ArgumentOutOfRangeException. A failed query leaves the path empty but still returns
        /// true.
        /// </summary>
        public static bool ParseHighlightTarget(Highlight.SpecialTargets specialTarget, string target,
            string specialValue, out string targetPath, out string secondTargetPath)
        {
            targetPath = string.Empty;
            secondTargetPath = string.Empty;

            switch (specialTarget)
            {
                case Highlight.SpecialTargets.FindCardInDeckEditor:
                {
                    DeckEditorMessage.GoToBinderItem msg = new DeckEditorMessage.GoToBinderItem();
                    msg.FindCardName = target;
                    // Dispatched before the slot query, so the query runs after the editor has
                    // been asked to go to the card.
                    msg.Dispatch();

                    DeckEditorMessage.GetBinderCardSlot query = new DeckEditorMessage.GetBinderCardSlot();
                    query.CardName = target;
                    if (query.Query())
                    {
                        // The highlight goes on the slot's "Card" child, not the slot itself.
                        targetPath = query.BinderCardSlot.transform.GetFullName() + "/Card";
                    }

                    break;
                }
                case Highlight.SpecialTargets.FindCardInDeckList:
                {
                    DeckEditorMessage.GetDeckListCardSlot query = new DeckEditorMessage.GetDeckListCardSlot();
                    query.CardName = target;
                    if (query.Query())
                    {
                        // Index 0 gives "DeckCardSelectSlot" and index 2 gives "DeckCardSelectSlot
                        // (2)", matching the popup slot names.
                        string slotIndexString = query.DeckCardSlot.SlotIndex == 0
                            ? string.Empty
                            : $" ({query.DeckCardSlot.SlotIndex})";

                        targetPath = $"CardAddToDeckPopup/Frame/DeckSlotList/DeckCardSelectSlot{slotIndexString}";
                        secondTargetPath = query.DeckCardSlot.transform.GetFullName();
                        
                        // Stops the glow on the same slot index that is being highlighted.
                        CardAddToDeckPopup.StopGlowCall stopGlowCall = new CardAddToDeckPopup.StopGlowCall();
                        stopGlowCall.Index = query.DeckCardSlot.SlotIndex;
                        stopGlowCall.Dispatch();
                    }
                    else
                    {
                        // With no matching slot, the whole slot list and the deck card list are
                        // highlighted instead.
                        targetPath = "CardAddToDeckPopup/Frame/DeckSlotList";
                        secondTargetPath = "DeckContainer/DeckCardList";
                    }

                    break;
                }
                case Highlight.SpecialTargets.ClickAnywhere:
                {
                    break;
                }
                case Highlight.SpecialTargets.CampaignStageSelect:
                {
                    // int.Parse throws if target is not an integer, so campaign stage targets must
                    // be plain numbers.
                    int stageNumber = int.Parse(target);

                    // The campaign stage number is converted to a stage-mode index, because the
                    // worldmap query looks stages up by that index.
                    int stageModeNumber = StoryModeConverter.GetStageModeIndex(StoryModeConverter.StageMode.Campaign, stageNumber);

                    #region Query

                    WorldmapMainModule.FindStageObjectQuery query = new WorldmapMainModule.FindStageObjectQuery();
                    query.StageNumber = stageModeNumber;
                    if (query.Query())
                    {
                        targetPath = query.FoundGameObject.transform.GetFullName();
                    }
                    else
                    {
                        Debug.LogError($"데이터가 이상합니다: {target} 를 확인해주세요");
                    }

                    #endregion
                    
                    break;
                }
                
                case Highlight.SpecialTargets.SpecialMissionStageSelect:
                {
                    int stageNumber = int.Parse(target);

                    #region Query
                    
                    // The page holding the stage is changed immediately first, so the stage object
                    // can be found by the query that follows.
                    SpecialMissionMessage.ChangePage msg = new SpecialMissionMessage.ChangePage();
                    msg.StageNumber = stageNumber;
                    msg.IsImmediate = true;
                    msg.Dispatch();

                    #endregion

                    #region Query

                    SpecialMissionMessage.FindStageObjectQuery query = new SpecialMissionMessage.FindStageObjectQuery();
                    query.StageNumber = stageNumber;
                    if (query.Query())
                    {
                        targetPath = query.FoundGameObject.transform.GetFullName();
                    }
                    else
                    {
                        Debug.LogError($"데이터가 이상합니다: {target} 를 확인해주세요");
                    }

                    #endregion
                    
                    break;
                }
                case Highlight.SpecialTargets.FindLeaderInLeaderList:
                {
                    #region Query
                    DeckEditorMessage.GetLeaderListLeaderSlot query = new DeckEditorMessage.GetLeaderListLeaderSlot();
                    query.LeaderName = target;
                    if (query.Query())
                    {
                        // The leader slot is addressed by its list index used as the child name
                        // under Content.
                        targetPath =
                            $"LeaderSelectPopup/Frame/ScrollRect/Viewport/Content/{query.Index}";
                    }
                    #endregion

                    break;
                }
                case Highlight.SpecialTargets.FindShopItem:
                {
                    #region Query

                    ShopUI.FindShopItemPathByName query = new ShopUI.FindShopItemPathByName();
                    query.Name = target;
                    if (query.Query())
                    {
                        targetPath = query.Path;
                    }

                    #endregion
                    break;
                }
                // DailyQuestSelect, like ClickAnywhere, leaves both paths empty and returns true.
                case Highlight.SpecialTargets.DailyQuestSelect:
                    break;
                case Highlight.SpecialTargets.SelectFirstDeck:
                {
                    if (GameSystem.FindModule<DeckModule>().CurrentDeckIndex == 0)
                    {
                        return false;
                    }
                    
                    // The target text is used directly as the path.
                    targetPath = target;
                    break;
                }
                case Highlight.SpecialTargets.LatestCampaignStageSelect:
                {
                    TutorialModule _Tutorial = GameSystem.FindModule<TutorialModule>();
                    if (_Tutorial.IsAutoStarting)
                    {
                        return false;
                    }
                    
                    CampaignStageDataManager manager = Data.DB.CampaignStageDataManager;
                    // Progress is loaded before asking for the succeeding stage, so the stage
                    // number comes from current data; unlike CampaignStageSelect, this number is
                    // passed to the query without conversion.
                    manager.LoadProgress();
                    int stageNumber = manager.GetSucceedingStageID();

                    #region Query

                    WorldmapMainModule.FindStageObjectQuery query = new WorldmapMainModule.FindStageObjectQuery();
                    query.StageNumber = stageNumber;
                    if (query.Query())
                    {
                        targetPath = query.FoundGameObject.transform.GetFullName();
                    }
                    else
                    {
                        Debug.LogError($"데이터가 이상합니다: {targetPath} 를 확인해주세요");
                    }

                    #endregion
                    
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(specialTarget), specialTarget, null);
            }

            return true;
        }

        /// <summary>
        /// Wraps text after "(" up to ")" in CARD_COLOR tags and text after "[" up to "]" in
        /// BUTTON_COLOR tags, dropping the opening characters. For example, "Play (Fire) now"
        /// splits into "Play " and "Fire) now" and becomes "Play &lt;color=…&gt;Fire&lt;/color&gt;
        /// now". A segment with no closing character is appended without its opening one.
        /// </summary>
        public static string ParseStringColor(string text)
        {
            if (text.IsNullOrEmpty())
            {
                return text;
            }

            string newText = String.Empty;
            string[] withParentheses = text.Split('(');
            foreach (var t in withParentheses)
            {
                if (t.Contains(")") == false)
                {
                    newText += t;
                    continue;
                }

                newText += $"<color={TutorialConstants.CARD_COLOR}>";
                newText += t.Replace(")", "</color>");
            }

            // The bracket pass runs over the output of the parenthesis pass, so both kinds of
            // markup can appear in one string.
            string parsedText = string.Empty;
            string[] withBrackets = newText.Split('[');
            foreach (var t in withBrackets)
            {
                if (t.Contains("]") == false)
                {
                    parsedText += t;
                    continue;
                }

                parsedText += $"<color={TutorialConstants.BUTTON_COLOR}>";
                parsedText += t.Replace("]", "</color>");
            }
            return parsedText;
        }

        /// <summary>
        /// Compares stageNumber with the highest finished Normal campaign stage. With LastID 5,
        /// stage 3 is cleared, so Cleared returns true; stage 7 is not, so NotCleared returns true.
        /// Any other pairing, or a failed query, returns false.
        /// </summary>
        public static bool CampaignCleared(Prerequisite.Cleared cleared, int stageNumber)
        {
            #region Query
            
            StoryHistoryModule.GetMaxFinishedQuery m = new StoryHistoryModule.GetMaxFinishedQuery(EvtaRel.Duel.DuelParameter.DuelType.CampaignStage, StageDifficulty.Normal);
            if (!m.Query()) return false;
            bool isStageCleared = stageNumber <= m.LastID;
            if ((cleared == Prerequisite.Cleared.Cleared) && isStageCleared) return true;
            if ((cleared != Prerequisite.Cleared.NotCleared) || isStageCleared) return false;

            #endregion

            return true;
        }

        /// <summary>
        /// Keys are split on every comma and space, with empty entries dropped, and the results are
        /// ORed: Cleared is true if any key is cleared, and NotCleared is true if any key is not.
        /// An empty key list or any other cleared value gives false.
        /// </summary>
        public static bool TutorialCleared(Prerequisite.Cleared cleared, string tutorialKeys)
        {
            bool result = false;
            string[] keys = tutorialKeys.Split(", ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string key in keys)
            {
                bool isKeyCleared = DB.TutorialDataRepository.Cleared(key);
                if (cleared == Prerequisite.Cleared.Cleared)
                {
                    result |= isKeyCleared;
                }

                if (cleared == Prerequisite.Cleared.NotCleared)
                {
                    result |= !isKeyCleared;
                }
            }

            return result;
        }

        /// <summary>
        /// True only when the prefs module exists, reports ready, and stores exactly value under
        /// key.
        /// </summary>
        public static bool CheckPlayerPrefs(string key, string value)
        {
            PlayerPrefsModule playerPrefs = GameSystem.FindModule<PlayerPrefsModule>();
            
            if (playerPrefs == null || !playerPrefs.PlayerPrefsReady())
                return false;
            
            string playerPrefsValue = playerPrefs.GetString(key);
            if (playerPrefsValue != value)
                return false;

            return true;
        }

        /// <summary>
        /// For Gold, Gem and Level, what must parse as an integer, or int.Parse throws.
        /// </summary>
        public static bool PlayerHas(Prerequisite.Has has, Prerequisite.HasTarget target, string what)
        {
            switch (target)
            {
                case Prerequisite.HasTarget.Card:
                    return CheckCard(has, what);
                case Prerequisite.HasTarget.Gold:
                    return CheckMoney(has, EvtaRel.MoneyType.Gold.RawValue, int.Parse(what));
                case Prerequisite.HasTarget.Gem:
                    return CheckMoney(has, EvtaRel.MoneyType.Gem.RawValue, int.Parse(what));
                case Prerequisite.HasTarget.Level:
                    return CheckLevel(has, int.Parse(what));
                default:
                    throw new ArgumentOutOfRangeException(nameof(target), target, null);
            }
        }

        public static bool DeckHas(Prerequisite.Has has, string what)
        {
            return CheckDeck(has, what);
        }

        private static bool CheckCard(Prerequisite.Has has, string cardName)
        {
            CardModule card = GameSystem.FindModule<CardModule>();

            CardRow cardRow = card.GetCard(cardName);
            if (has == Prerequisite.Has.Has && cardRow != null) return true;
            // True only for Has when the card is found, or for DoesNotHave when it is not; any
            // other pairing returns false.
            if (has != Prerequisite.Has.DoesNotHave || cardRow != null) return false;

            return true;
        }
        private static bool CheckDeck(Prerequisite.Has has, string cardName)
        {
            DeckModule deckModule = GameSystem.FindModule<DeckModule>();

            var info = deckModule.CurrentDeckInfo;
            // Only card names from the current deck are compared, so a match is by exact name.
            List<string> cardNames = info.Cards.Select(cardInfo => cardInfo.CardName).ToList();
            if (has == Prerequisite.Has.Has && cardNames.Contains(cardName)) return true;
            if (has != Prerequisite.Has.DoesNotHave || cardNames.Contains(cardName)) return false;

            return true;
        }
        
        private static bool CheckMoney(Prerequisite.Has has, string moneyType, int value)
        {
            #region Query

            MoneyModule.GetMoneyQuery query = new MoneyModule.GetMoneyQuery(moneyType);
            if (query.Query())
            {
                // Has is inclusive: with 100 money, a value of 100 is met. DoesNotHave needs the
                // value to be strictly above the money held.
                if (has == Prerequisite.Has.Has && value <= query.Money)
                {
                    return true;
                }

                if (has == Prerequisite.Has.DoesNotHave && value > query.Money)
                {
                    return true;
                }
            }

            #endregion
            return false;
        }

        private static bool CheckLevel(Prerequisite.Has has, int level)
        {
            UserLevelDataModule userLevel = GameSystem.FindModule<UserLevelDataModule>();

            // A missing level module fails every check, including DoesNotHave.
            if (userLevel == null) return false;

            if (has == Prerequisite.Has.Has) return userLevel.Level >= level;

            // Any has value other than Has is treated as "below level".
            return userLevel.Level < level;
        }

    }
}
