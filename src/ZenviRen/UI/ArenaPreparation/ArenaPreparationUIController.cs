/*
 * Drives the arena preparation screen by reacting to messages and dispatching new ones: it fills
 * the player's record panel, switches between a top-ranker list and a rating-range view, and shows
 * whichever deck is selected. Awake wires the buttons and tab, works out a daily reset time and
 * starts a once-a-second countdown, and blocks input until InitScrollToggleIndex arrives.
 * InitMyInfo is cached in a field, and the rating-range handler and the record button read it
 * later, so it must arrive before either. Deck choice covers three kinds of deck: the player's
 * saved decks, one deck stored per duel type, and the most recently used deck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static ZenviRen.ArenaModule;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.ArenaPreparation;
using static ZenviRen.UI.DeckEditor.DeckEditorMessage;
using static ZenviRen.UI.DeckLeader;
using static ZenviRen.UI.DeckToggles;
using ZenviRen.UI.Modal;
using ZenviRen.UI.Tab;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using Melvezo;
using IxmeZa;
using MVTCG.Network;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.ArenaPreparation
{
    using static ZenviRen.Data.DB;
    using CardData = EvtaRel.Data.CardData;
    using LeaderData = ZenviRen.Data.LeaderData;
    public class ArenaPreparationUIController : MVUIPartBehaviour
    {
        /// <summary>
        /// Turned on at the end of Awake and turned off only by the InitScrollToggleIndex handler,
        /// so the screen stays blocked until the tab index has been set.
        /// </summary>
        [SerializeField] private GameObject inputBlock;
        [SerializeField] private GameObject noRecode;
        /// <summary>
        /// Shown or hidden opposite to top10Scroll, so only one of the two ranking views is visible
        /// at a time.
        /// </summary>
        [SerializeField] private GameObject ratingScroll;
        [SerializeField] private TextTranslator todaysRecordText;
        [SerializeField] private GameObject top10Scroll;
        [Injection]
        private CardModule cardModule;

        [Injection]
        private DeckModule deckModule;

        [Injection]
        private ServerDataModule serverDataModule;

        [SceneObject("/DeckLayer/StartBattleButton")]
        private Button startBattleButton;

        [SceneObject("/RankLayer/TabUI")]
        private TabUI tabUI;

        [SceneObject("./Button_ViewMyRecord")]
        private Button viewRecordButton;

        [SceneObject("./RatingRange_ScrollView/Text_ResetTime")]
        private Text resetTimeText;

        [SceneObject("./RatingRange_ScrollView/Text_RemainTime")]
        private Text remainTimeText;

        /// <summary>
        /// Number of saved-deck slots the detail popup builds, including empty slots past the
        /// player's deck count.
        /// </summary>
        private readonly int MAX_DECK_COUNT;

        /// <summary>
        /// Toggle indices for the stored duel-type deck and the recent deck, checked only after the
        /// saved-deck range in SelectDeckCall.
        /// </summary>
        private readonly int MODE_DECK_INDEX;
        private readonly int RECENT_DECK_INDEX;
        /// <summary>
        /// Passed to the deck toggles, the popup and RecentDeckHandler to choose which stored deck
        /// applies.
        /// </summary>
        private readonly DuelParameter.DuelType duelType;

        /// <summary>
        /// Last InitMyInfo received; the rating-range handler and OnClickRecordButton read its
        /// Tier, TodayWin and PenaltyResetTime.
        /// </summary>
        private InitMyInfo myInfo;

        /// <summary>
        /// Local-time instant that the countdown runs toward; it is set once in Awake and not
        /// updated afterwards.
        /// </summary>
        private DateTime resetDateTime;

        private Chore remainTimeChore;

        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // The battle start itself is left to whatever handles StartDuelCall; the click sound
            // plays after that message is dispatched.
            startBattleButton.onClick.AddListener(() =>
            {
                new StartDuelCall().Dispatch();
                SoundModule.PlayUISound(UISound.Click, startBattleButton.gameObject);
            });

            tabUI.onValueChange.AddListener(OnChangeIndex);
            viewRecordButton.onClick.AddListener(OnClickRecordButton);

            // Adding 25 minus the current UTC hour, then subtracting the current minutes, gives
            // the next 01:00 UTC, keeping the current seconds. Example: at 14:37 UTC, adding 11
            // hours gives 01:37 the next day, and removing 37 minutes gives 01:00.
            var nextMonday = DateTime.UtcNow + TimeSpan.FromHours(25 - DateTime.UtcNow.Hour);
            var date = DateTime.UtcNow;
            var resetDateTimeUTC = nextMonday - TimeSpan.FromMinutes(date.Minute);
            resetDateTime = TimeZone.CurrentTimeZone.ToLocalTime(resetDateTimeUTC);

            var hour = resetDateTime.Hour;
            var minute = resetDateTime.Minute;
            var apm = "AM";

            // Converts to a 12-hour clock only for hours above 12; for example, local 21:00
            // becomes "PM 09:00", while hour 12 keeps "AM".
            if (hour > 12)
            {
                hour -= 12;
                apm = "PM";
            }
            
            resetTimeText.CheckDefaultFont().text = string.Format("{0} {1:00}:{2:00}", apm, hour, minute);

            // Created after resetDateTime is set, because the coroutine compares against it on its
            // first pass.
            remainTimeChore = Chore.Create(RemainTimeChore);
            remainTimeChore.Execute();

            inputBlock.SetActive(true);

            Debug.Log("<UI> ----- Start ArenaPreparationUIController -----", this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Stops the countdown so it no longer writes to the text after the UI is destroyed.
            remainTimeChore.Cancel();
        }

        [Handler]
        private void Handler(InitMyInfo msg)
        {
            myInfo = msg;

            // The first tier entry is the fallback for unranked players; only a positive Rank
            // switches to the tier named in the message.
            var tierData = AdvancedArenaDataRepository.GetAllTierData().First();
            var ranking = msg.Rank > 0;
            if (ranking)
            {
                tierData = AdvancedArenaDataRepository.GetTierData(msg.Tier);
                noRecode.SetActive(false);
            }
            else
            {
                noRecode.SetActive(true);
            }

            todaysRecordText.SetStringFormatArgs(msg.TodayWin);
            todaysRecordText.ApplyTranslate();
            // Viewing the penalty record is allowed only for ranked players, matching the noRecode
            // check above.
            viewRecordButton.interactable = msg.Rank > 0;

            var initMyInfoMsg = new MyInfo.InitMyInfo
            {
                TierDisplayName = tierData.DisplayName,
                TierIcon = tierData.Icon,
                Rank = msg.Rank,
                Win = msg.Win,
                TotalUserCount = msg.TotalUserCount,
                Lose = msg.Lose,
                Concede = msg.Concede,
                Score = msg.Score
            };
            initMyInfoMsg.Dispatch();
        }

        [Handler]
        private void Handler(InitRankerList msg)
        {
            // The ranker view replaces the rating-range view; the InitRatingRangeList handler does
            // the reverse.
            top10Scroll.SetActive(true);
            ratingScroll.SetActive(false);

            var list = new List<IScrollItemData>();
            foreach (var data in msg.Ranker)
            {
                var tierData = AdvancedArenaDataRepository.GetTierData(data.tier);

                list.Add(new RankerListItem.ItemData
                {
                    Rank = data.rank,
                    TierDisplayName = tierData.DisplayName,
                    TierIcon = tierData.Icon,
                    Name = data.userName,
                    Win = data.win,
                    Score = data.score,
                    CardData = CardDataRepository.GetCardData(data.deck.LeaderCard),
                    IsMyData = serverDataModule.UserName == data.userName
                });
            }

            // The player is found by matching the user name. The list opens at the player's
            // position unless they are absent (-1) or IsTop is set; for example, a player at index
            // 5 with IsTop false starts at 5, and with IsTop true starts at 0.
            var index = msg.Ranker.FindIndex(data => serverDataModule.UserName == data.userName);
            new RankerList.SetList
            {
                List = list,
                startIndex = index < 0 || msg.IsTop ? 0 : index
            }.Dispatch();
        }

        [Handler]
        private void Hander(InitRatingRangeList msg)
        {
            // Reads the cached myInfo, so InitMyInfo has to be handled before this message.
            new RatingRangeList.SetMyTier
            {
                Tier = this.myInfo.Tier,
            }.Dispatch();
            
            top10Scroll.SetActive(false);
            ratingScroll.SetActive(true);
        }

        [Handler]
        private void Handler(InitDeckToggles msg)
        {
            var deckCount = deckModule.GetDeckCount();
            // The stored duel-type deck and recent-deck toggles are always sent disabled here;
            // only the saved-deck count varies.
            new InitDeckToggle
            {
                DuelType = duelType,
                DeckCount = deckCount,
                EnableMode = false,
                EnableRecent = false,
            }.Dispatch();
        }

        [Handler]
        private void Handler(SetScrollToggleStatus msg)
        {
            tabUI.SetInteractable(msg.Index, msg.IsEnable);
        }

        [Handler]
        private void Handler(InitDeckToggleIndex msg)
        {
            new SetDeckToggleIndex
            {
                Index = deckModule.CurrentDeckIndex,
                MuteSound = true,
            }.Dispatch();
        }

        [Handler]
        private void Handler(InitScrollToggleIndex msg)
        {
            // Setting the tab here marks the end of initialization, so the input block from Awake
            // is lifted right after.
            tabUI.SetIndex(msg.Index, true);
            inputBlock.SetActive(false);
        }

        [Handler]
        private void Handler(InitStartButton msg)
        {
            startBattleButton.interactable = msg.Interactable;
        }

        [Handler]
        private void Handler(SelectDeckCall msg)
        {
            // A saved deck is checked first. Only this branch updates CurrentDeckIndex and
            // dispatches SaveDeck, so choosing the stored or recent deck leaves the saved current
            // index unchanged.
            if (msg.Index < deckModule.GetDeckCount())
            {
                var deckInfo = deckModule.GetDeckInfoByIndex(msg.Index);
                deckModule.CurrentDeckIndex = msg.Index;
                new SaveDeck().Dispatch();
                SelectDeck(deckInfo);

                if (msg.PlayLeaderVoice)
                {
                    PlayLeaderVoice(deckInfo.LeaderCard);
                }
            }
            else if (msg.Index == MODE_DECK_INDEX)
            {
                // Loads the deck stored for this screen's duel type; no validity check is made
                // here, unlike the popup code.
                var modeDeckInfo = RecentDeckHandler.LoadDeck(duelType);
                SelectDeck(modeDeckInfo);

                if (msg.PlayLeaderVoice)
                {
                    PlayLeaderVoice(modeDeckInfo.LeaderCard);
                }
            }
            else if (msg.Index == RECENT_DECK_INDEX)
            {
                var recentDeckInfo = RecentDeckHandler.LoadRecentDeck();
                SelectDeck(recentDeckInfo);

                if (msg.PlayLeaderVoice)
                {
                    PlayLeaderVoice(recentDeckInfo.LeaderCard);
                }
            }
        }

        [Handler]
        private void Handler(DeckInfo.ShowDeckDetailCall msg)
        {
            OpenDeckDetailPopup();
        }

        /// <summary>
        /// Runs once a second until the local clock passes resetDateTime, then ends, leaving the
        /// last value shown.
        /// </summary>
        private IEnumerator RemainTimeChore()
        {
            var time = DateTime.Now;
            while (resetDateTime > time)
            {
                time = DateTime.Now;
                var remainTime = resetDateTime - time;
                // Floors to whole seconds so TimeSpan.ToString shows a value such as "10:22:05"
                // with no fraction.
                remainTime = TimeSpan.FromSeconds(Math.Floor(remainTime.TotalSeconds));
                remainTimeText.CheckDefaultFont().text = remainTime.ToString();
                
                yield return WaitFor.Seconds(1);
            }
        }
        
        private void SelectDeck(EvtaRel.DeckInfo deckInfo)
        {
            // Shared by all three SelectDeckCall branches, so the leader panel, card list and cost
            // panel update the same way for each kind of deck.
            var leaderCard = CardDataRepository.GetCardData(deckInfo.LeaderCard);

            new InitDeckLeader
            {
                LeaderName = leaderCard.currentAliasKey,
                LeaderCardData = leaderCard
            }.Dispatch();

            new DeckCardList.InitDeckCardList
            {
                CardInfos = deckInfo.Cards
            }.Dispatch();

            // These cost values are fixed and are not derived from the selected deck.
            new DeckInfo.InitDeckCost
            {
                DeckCost = 12,
                ValidDeckCost = 11,
                EnabledDetailViewButton = true
            }.Dispatch();
        }

        /// <summary>
        /// リーダーの音声を再生します。
        /// </summary>
        private void PlayLeaderVoice(string leaderName)
        {
            // The voice pool lookup may find nothing, in which case no sound plays.
            var selectedVoice = VoiceHelper.SelectFromVoicePool(leaderName);
            if (selectedVoice != null)
            {
                VoiceHelper.PlayVoiceAnywhere(selectedVoice.LeaderName,
                    selectedVoice.VoiceType,
                    selectedVoice.VoiceIndex,
                    0f);
            }
        }

        private void OpenDeckDetailPopup()
        {
            // Produces MAX_DECK_COUNT saved-deck entries, then one stored duel-type entry, then
            // one recent entry, so the popup list always has MAX_DECK_COUNT + 2 items in that
            // order.
            var deckDataList = new List<DeckData>();
            for (var i = 0; i < MAX_DECK_COUNT; i++)
            {
                var cards = new List<CardData>();
                var levels = new List<int>();
                LeaderData leaderData = null;
                LeaderOffsetData offsetData = null;

                // Slots at or beyond the owned deck count still add an entry, with empty card
                // lists and null leader and offset data.
                if (i < deckModule.GetDeckCount())
                {
                    foreach (var cardInfo in deckModule.GetDeckInfoByIndex(i).Cards)
                    {
                        var card = cardModule.GetCard(cardInfo.CardName);
                        // Cards missing from cardModule are skipped in both lists together, so
                        // cards and levels stay aligned by index.
                        if (card == null)
                            continue;
                        var cardData = CardDataRepository.GetCardData(card.cardName.RawValue);
                        cards.Add(cardData);
                        levels.Add(card.level);
                    }

                    var leaderId = deckModule.GetDeckInfoByIndex(i).LeaderCard;
                    leaderData = LeaderDataRepository.Find(leaderId);
                    offsetData = LeaderDataRepository.GetOffsetData(leaderId,
                        LeaderDataResolutions.ScreenResolution.Res_Properly);
                }

                deckDataList.Add(new DeckData
                {
                    CardDataList = cards,
                    CardLevelList = levels,
                    LeaderData = leaderData,
                    OffsetData = offsetData
                });
            }

            // モードデッキ（もし存在したら）
            {
                var cards = new List<CardData>();
                var levels = new List<int>();
                LeaderData leaderData = null;
                LeaderOffsetData offsetData = null;

                // The stored duel-type entry is filled only when RecentDeckHandler reports valid
                // saved data; otherwise it is added empty.
                if (RecentDeckHandler.CheckLoadDataValid(duelType) == true)
                {
                    var deckInfo = RecentDeckHandler.LoadDeck(duelType);
                    foreach (var cardInfo in deckInfo.Cards)
                    {
                        var card = cardModule.GetCard(cardInfo.CardName);
                        if (card == null)
                            continue;
                        var cardData = CardDataRepository.GetCardData(card.cardName.RawValue);
                        cards.Add(cardData);
                        levels.Add(card.level);
                    }

                    var leaderId = deckInfo.LeaderCard;
                    leaderData = LeaderDataRepository.Find(leaderId);
                    offsetData = LeaderDataRepository.GetOffsetData(leaderId,
                        LeaderDataResolutions.ScreenResolution.Res_Properly);
                }

                deckDataList.Add(new DeckData
                {
                    CardDataList = cards,
                    CardLevelList = levels,
                    LeaderData = leaderData,
                    OffsetData = offsetData
                });
            }

            // 最近使ったデッキ（もし存在したら）
            {
                var cards = new List<CardData>();
                var levels = new List<int>();
                LeaderData leaderData = null;
                LeaderOffsetData offsetData = null;

                // The recent-deck check uses the overload with no duel type, unlike the check
                // above.
                if (RecentDeckHandler.CheckLoadDataValid() == true)
                {
                    var deckInfo = RecentDeckHandler.LoadRecentDeck();
                    foreach (var cardInfo in deckInfo.Cards)
                    {
                        var card = cardModule.GetCard(cardInfo.CardName);
                        if (card == null)
                            continue;
                        var cardData = CardDataRepository.GetCardData(card.cardName.RawValue);
                        cards.Add(cardData);
                        levels.Add(card.level);
                    }

                    var leaderId = deckInfo.LeaderCard;
                    leaderData = LeaderDataRepository.Find(leaderId);
                    offsetData = LeaderDataRepository.GetOffsetData(leaderId,
                        LeaderDataResolutions.ScreenResolution.Res_Properly);
                }

                deckDataList.Add(new DeckData
                {
                    CardDataList = cards,
                    CardLevelList = levels,
                    LeaderData = leaderData,
                    OffsetData = offsetData
                });
            }

            // CurrentIndex is the saved-deck index, even when the stored or recent deck is the one
            // being shown.
            new ModalModule.OpenStageDeckDetailPopup
            {
                DuelType = duelType,
                DeckDataList = deckDataList,
                CurrentIndex = deckModule.CurrentDeckIndex
            }.Dispatch();
        }

        private static void OnChangeIndex(int index)
        {
            // Static because it only forwards the new tab index to the scene as a refresh request.
            new AdvancedArenaScene.RefreshCall
            {
                CurrentIndex = index
            }.Dispatch();
        }

        private void OnClickRecordButton()
        {
            // The last penalty entry is the default; an entry keyed by exactly today's win count
            // replaces it when one exists.
            var penaltyData = AdvancedArenaDataRepository.GetAllPenaltyData().Last();
            var todayWin = myInfo.TodayWin;
            
            if (AdvancedArenaDataRepository.ContainsPenaltyData(todayWin))
            {
                penaltyData = AdvancedArenaDataRepository.GetPenaltyData(todayWin);
            }
            
            new ArenaPenaltyPopup.Show
            {
                Tier = myInfo.Tier,
                TodayWin = todayWin,
                PlayerLeaderHPPer = penaltyData.MyLeaderHp,
                OpponentAddDefaultResource = penaltyData.OpponentResource,
                OpponentAddCharacterStatPer = penaltyData.OpponentATKHP,
                WinningBonusPoint = penaltyData.WinningStreakBonus,
                PenaltyResetTime = myInfo.PenaltyResetTime
            }.Dispatch();

            SoundModule.PlayUISound(UISound.Click, viewRecordButton.gameObject);
        }


        /// <summary>
        /// Player record from the server; a Rank of 0 or below is treated as unranked throughout
        /// this class.
        /// </summary>
        public class InitMyInfo : MessageBase
        {
            public string Tier { get; set; }
            public int Rank { get; set; }
            public int TotalUserCount { get; set; }
            public int Win { get; set; }
            public int TodayWin { get; set; }
            public int Lose { get; set; }
            public int Concede { get; set; }
            public int Score { get; set; }
            public Timestamp PenaltyResetTime { get; set; }
        }

        /// <summary>
        /// IsTop forces the ranker list to open at the first row instead of at the player.
        /// </summary>
        public class InitRankerList : MessageBase
        {
            public List<ChallengeUserInfo> Ranker { get; set; }
            public bool IsTop { get; set; }
        }

        public class InitRatingRangeList : MessageBase
        {
        }

        public class InitDeckToggles : MessageBase
        {
        }

        public class InitDeckToggleIndex : MessageBase
        {
        }

        /// <summary>
        /// Index and IsEnable pass straight to tabUI.SetInteractable.
        /// </summary>
        public class SetScrollToggleStatus : MessageBase
        {
            public int Index;
            public bool IsEnable;
            public bool MuteSound;
        }

        public class InitScrollToggleIndex : MessageBase
        {
            public int Index;
        }

        public class InitStartButton : MessageBase
        {
            public bool Interactable;
        }
    }
}
