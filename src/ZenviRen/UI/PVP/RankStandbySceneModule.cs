/*
 * Drives the rank standby screen. On registration it finds the ranking, arena, card and deck
 * modules, primes the deck toggles and the reward panel, and then shows either the ranking arena
 * view or the tier status view. Deck toggle and detail messages pick saved decks by index, or load
 * the mode and recent decks that RecentDeckHandler stored. Starting a rank duel makes the current
 * saved deck the scripted deck and records it under RankingPVP, and a flag blocks a second start
 * until the manager's callback clears it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.Rank;
using ZenviRen.UI.RankingArena;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using Melvezo;
using IxmeZa;
using UnityEngine;
using static ZenviRen.UI.ArenaPreparation.DeckCardList;
using static ZenviRen.UI.ArenaPreparation.DeckInfo;
using static ZenviRen.UI.Modal.ModalModule;
using static ZenviRen.UI.Rank.RankStandByUI;

namespace ZenviRen.UI.PVP
{
    using static ZenviRen.Data.DB;
    internal class RankStandbySceneModule : Module
    {
        /// <summary>
        /// Number of saved-deck slots in the detail popup; slots past the player's real deck count
        /// are filled with empty entries.
        /// </summary>
        private readonly int MAX_DECK_COUNT;
        /// <summary>
        /// Toggle index that loads the deck last saved for this screen's duel type.
        /// </summary>
        private readonly int MODE_DECK_INDEX;
        /// <summary>
        /// Toggle index that loads the deck saved under the shared recent key, whatever its mode.
        /// </summary>
        private readonly int RECENT_DECK_INDEX;

        private readonly DuelParameter.DuelType duelType;

        /// <summary>
        /// These module references are set in OnRegistered, and every handler below assumes that
        /// has already run.
        /// </summary>
        private RankingManagerModule pvpManagerModule;
        private RankingArenaModule rankingArenaModule;
        private CardModule cardModule;
        private DeckModule deckModule;

        /// <summary>
        /// True while a ranked match start is pending; it is cleared only by the callback passed to
        /// the manager's Initiate.
        /// </summary>
        private bool isStartRanking;
        private PlayerPrefsModule playerPrefsModule;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnRegistered()
        {
            pvpManagerModule = GameSystem.FindModule<RankingManagerModule>();
            rankingArenaModule = GameSystem.FindModule<RankingArenaModule>();
            cardModule = GameSystem.FindModule<CardModule>();
            deckModule = GameSystem.FindModule<DeckModule>();

            var MaxDeckCount = deckModule.GetDeckCount();
            // The mode and recent toggles start disabled, and only the player's own deck count is
            // passed.
            DeckToggles.InitDeckToggle initMessage = new DeckToggles.InitDeckToggle
            {
                DuelType = duelType,
                DeckCount = MaxDeckCount,
                EnableMode = false,
                EnableRecent = false,
            };
            initMessage.Dispatch();

                // 씬에서 사용하기 전에 최신화
                DeckToggles.SetDeckToggleIndex deckToggleModule = new DeckToggles.SetDeckToggleIndex
                {
                    // 기본덱 설정
                    Index = deckModule.CurrentDeckIndex,
                    MuteSound = true,
                };
                // Moves the toggle to the deck module's current index with sound muted, so the
                // screen opens on the last chosen deck.
                deckToggleModule.Dispatch();
                var myRankPvpData = pvpManagerModule.GetLastSeasonData();
                // Players with no last-season record fall back to tier 0, so the tier lookup never
                // reads from a null record.
                var myTierData = myRankPvpData == null
                    ? PVPTierDataRepository.Find(0)
                    : PVPTierDataRepository.Find(myRankPvpData.tier);
                // The reward preview comes from the tier's win reward name and is dispatched
                // before the branch, so both views get it.
                VictoryRewardGroup.Initialize victoryRewardModule = new VictoryRewardGroup.Initialize
                {
                    RewardData = RewardDataRepository.GetRewardData(myTierData.WinRewardName),
                };
                victoryRewardModule.Dispatch();

                // Last-tier players get the ranking arena view and return early; everyone else
                // falls through to the regular rank view. The back action in both views switches
                // to the main menu.
                if (rankingArenaModule.IsLastTier())
                {
                        new UIHistoryModule.PushHistory
                        {
                            Name = "RankingArena",
                            NameKey = "Text/UIHistory/UIHistoryData/Name/RankingArena",
                            OnBack = () => new MVStateModule.SwitchToState(MVStateModule.State.MainMenu)
                                .Dispatch(),
                        }.Dispatch();

                        new UserProfile.ChangePanelState {State = UserProfile.PanelState.NoShadow}.Dispatch();

                        // Season, rank and score come back through the callback, and each ranker
                        // row in both the nearby list and the top list is paired with that
                        // player's cached entry, looked up by userId.
                        rankingArenaModule.InitRankingArenaInfo((season, rank, score) =>
                        {
                            // EndTime uses the last season's end time and falls back to the
                            // scheduled end time when that is null.
                            new RankingArenaUI.Initialize
                            {
                                MyScore = score,
                                EndTime = season.lastSeason.endTime ?? season.schedule.endTime,
                                MyRankList = rank.nearbyRankers.Select(x => new RankingArenaScrollData(x, rank.userCaches[x.userId])).ToList(),
                                Top100RankList = rank.topRankers.Select(x => new RankingArenaScrollData(x, rank.userCaches[x.userId])).ToList(),
                            }.Dispatch();
                        });
                        return;
                }

                    new UIHistoryModule.PushHistory
                    {
                        Name = "Rank",
                        NameKey = "Text/UIHistory/UIHistoryData/Name/Rank",
                        OnBack = () => new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch(),
                    }.Dispatch();

                    new UserProfile.ChangePanelState {State = UserProfile.PanelState.DefaultFrame}.Dispatch();

                    // The panel is built from myTierData and myRankPvpData captured above rather
                    // than from result, with zero trophies when there is no last-season record.
                    rankingArenaModule.ReadSeasonInfo(result =>
                    {
                        RankPVPUI.Initialize statusMessage = new RankPVPUI.Initialize
                        {
                            TierName = myTierData.Name,
                            TierNameKey = myTierData.DisplayNameKey,
                            TierIndex = myTierData.Index,
                            BackgroundImage = myTierData.Image,
                            CurrentTrophyCount = myRankPvpData == null ? 0 : myRankPvpData.tierScore,
                            MaxTrophyCount = myTierData.Trophy,
                        };
                        statusMessage.Dispatch();
                    });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void Handler(StartRankDuel msg)
        {
            // A duel can start when the player is below the last tier, or at the last tier only
            // while the season is running.
            if (!rankingArenaModule.IsLastTier() || rankingArenaModule.IsRunningSeason(true))
            {
                // Ignores repeated start messages while a match start is already pending.
                if (isStartRanking == false)
                {
                    // The duel uses the saved deck at CurrentDeckIndex even when a mode or recent
                    // deck is on screen, because only the saved-deck branch of the toggle handler
                    // moves that index. The deck is stored as both the recent deck and the
                    // RankingPVP deck before matchmaking begins.
                    deckModule.ScriptedDeckInfo = deckModule.GetDeckInfoByIndex(deckModule.CurrentDeckIndex);

                            RecentDeckHandler.SaveCurrentDuel(deckModule.ScriptedDeckInfo,
                                DuelParameter.DuelType.RankingPVP);

                    // The completion callback resets the flag so that a later start is allowed.
                    pvpManagerModule.Initiate(() => { isStartRanking = false; });
                    isStartRanking = true;
                }
            }
        }

        //덱 선택시 이벤트 리스너
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        void Handler(DeckToggles.SelectDeckCall msg)
        {
            // Saved decks are checked first, so an index below the deck count always takes this
            // branch, even if it equals the mode or recent index.
            if (msg.Index < deckModule.GetDeckCount())
            {
                EvtaRel.DeckInfo selectInfo = deckModule.GetDeckInfoByIndex(msg.Index);
                // Only this branch changes CurrentDeckIndex; picking the mode or recent deck
                // leaves the saved selection as it was.
                deckModule.CurrentDeckIndex = msg.Index;

                // 덱을 변경할 때 마다 저장
                new DeckEditorMessage.SaveDeck().Dispatch();

                SelectDeck(selectInfo);
                if (msg.PlayLeaderVoice == true)
                {
                    PlayLeaderVoice(selectInfo.LeaderCard);
                }
            }
            else if(msg.Index == MODE_DECK_INDEX)
            {
                // This branch skips the CheckLoadDataValid test that the detail popup uses, so it
                // expects a deck to have been stored for this duel type.
                var deckInfo = RecentDeckHandler.LoadDeck(duelType);
                SelectDeck(deckInfo);
                if (msg.PlayLeaderVoice == true)
                {
                    PlayLeaderVoice(deckInfo.LeaderCard);
                }
            }
            else if (msg.Index == RECENT_DECK_INDEX)
            {
                var recentDeck = RecentDeckHandler.LoadRecentDeck();
                SelectDeck(recentDeck);
                if (msg.PlayLeaderVoice == true)
                {
                    PlayLeaderVoice(recentDeck.LeaderCard);
                }
            }
        }

        //덱 상세보기 버튼 클릭시 이벤트 리스너
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void Handler(ShowDeckDetailCall msg)
        {
            // Builds MAX_DECK_COUNT saved slots, then one mode slot and one recent slot. For
            // example, with 5 slots and 3 decks, entries 0-2 are real decks, 3-4 are empty, 5 is
            // the mode deck and 6 is the recent deck.
            List<DeckData> DeckInfoList = new List<DeckData>();
            for (int i = 0; i < MAX_DECK_COUNT; ++i)
            {
                if (i < deckModule.GetDeckCount())
                {
                    DeckInfoList.Add(CreateDeckData(deckModule.GetDeckInfoByIndex(i)));
                }
                else
                {
                    DeckInfoList.Add(CreateDeckData(null));
                }
            }
            // Missing, empty or "null" stored text gives an empty slot instead of a deserialized
            // deck.
            if (RecentDeckHandler.CheckLoadDataValid(duelType))
                DeckInfoList.Add(CreateDeckData(RecentDeckHandler.LoadDeck(duelType)));
            else
                DeckInfoList.Add(CreateDeckData(null));
            if (RecentDeckHandler.CheckLoadDataValid())
                DeckInfoList.Add(CreateDeckData(RecentDeckHandler.LoadRecentDeck()));
            else
                DeckInfoList.Add(CreateDeckData(null));
            

            OpenStageDeckDetailPopup stageDeckDetail = new OpenStageDeckDetailPopup();
            stageDeckDetail.DuelType = duelType;
            stageDeckDetail.DeckDataList = DeckInfoList;
            // The popup receives the saved-deck index, even when a mode or recent deck is being
            // shown.
            stageDeckDetail.CurrentIndex = deckModule.CurrentDeckIndex;
            stageDeckDetail.Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectDeck(EvtaRel.DeckInfo deckInfo)
        {
            // Leader card data is looked up from the deck's leader card name, and its alias key is
            // used as the displayed leader name.
            CardData leaderCardData = CardDataRepository.GetCardData(deckInfo.LeaderCard);
            DeckLeader.InitDeckLeader deckLeaderModule = new DeckLeader.InitDeckLeader
            {
                LeaderName = leaderCardData.currentAliasKey,
                LeaderCardData = leaderCardData,
            };
            deckLeaderModule.Dispatch();

            InitDeckCardList deckCardListModule = new InitDeckCardList
            {
                CardInfos = deckInfo.Cards,
            };
            deckCardListModule.Dispatch();

            // The cost values are fixed constants here and are not computed from the deck's cards.
            InitDeckCost deckInfoModule = new InitDeckCost
            {
                EnabledDetailViewButton = true,
                DeckCost = 12,
                ValidDeckCost = 11,
            };
            deckInfoModule.Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PlayLeaderVoice(string leaderName)
        {
            // The voice pool may return nothing, and in that case no voice is played.
            var selectedVoice = VoiceHelper.SelectFromVoicePool(leaderName);
            if (selectedVoice != null)
            {
                VoiceHelper.PlayVoiceAnywhere(selectedVoice.LeaderName, selectedVoice.VoiceType, selectedVoice.VoiceIndex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DeckData CreateDeckData(EvtaRel.DeckInfo deckInfo)
        {
            // The two lists are filled in step, so the level at each position belongs to the card
            // at the same position.
            var cardDataList = new List<CardData>();
            var cardLevelList = new List<int>();
            if (deckInfo != null)
            {
                foreach (var card in deckInfo.Cards)
                {
                    // Each deck entry is looked up among the player's cards first. The static card
                    // data is then fetched by that server card's raw name, and the level comes
                    // from the server copy.
                    var serverCardData = cardModule.GetCard(card.CardName);
                    CardData cardData = CardDataRepository.GetCardData(serverCardData.cardName.RawValue);
                    cardDataList.Add(cardData);
                    cardLevelList.Add(serverCardData.level);
                }
                // Leader data and its offset are looked up by the leader card name, with the
                // offset taken at the Res_Properly resolution.
                LeaderData leaderData = LeaderDataRepository.Find(deckInfo.LeaderCard);
                LeaderOffsetData offsetData = LeaderDataRepository.GetOffsetData(deckInfo.LeaderCard, LeaderDataResolutions.ScreenResolution.Res_Properly);

                return new DeckData
                {
                    CardDataList = cardDataList,
                    CardLevelList = cardLevelList,
                    LeaderData = leaderData,
                    OffsetData = offsetData,
                };
            }

            // A null deck gives an empty slot with empty card and level lists and no leader or
            // offset data. Such slots fill unused saved slots and stand for missing mode or recent
            // decks.
            return new DeckData
            {
                CardDataList = new List<CardData>(),
                CardLevelList = new List<int>(),
                LeaderData = null,
                OffsetData = null,
            };
        }
    }
}
