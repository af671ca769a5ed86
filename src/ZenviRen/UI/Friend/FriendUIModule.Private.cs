/*
 * Builds the data behind the friend screen and starts AI practice duels. For the friend, received
 * and sent tabs, FriendSync pulls user caches, turns the tab's ID list into FriendScrollData rows
 * in ID order and dispatches them as a FriendList. The friend tab also waits for online status and
 * may append an AI practice row. StartAIPractice opens deck selection and, once a deck is picked,
 * records the practice preference that later makes the AI row appear, then creates the duel.
 */
using System.Linq;

namespace ZenviRen.UI.Friend
{
    public partial class FriendUIModule
    {
        public void StartAIPractice()
        {
            new global::ZenviRen.UI.Modal.ModalModule.OpenDeckSelectPopup()
            {
                OnClickSelect = () =>
                {
                    // Dispatches a clear only when the AIPractice indicator is currently on.
                    if (indicatorModule.GetContentStatus(global::ZenviRen.Data.IndicatorData.AIPractice))
                    {
                        new ReddotMessage.UpdateIndicatorMessage()
                        {
                            Type = global::ZenviRen.Data.IndicatorData.AIPractice,
                            IsIndicate = false,
                        }.Dispatch();
                    }

                    // 덱 설정 로딩
                    {
                        // The deck at CurrentDeckIndex becomes the scripted deck and is saved as a
                        // PVE duel, both before CreateDuel runs.
                        deckModule.ScriptedDeckInfo = deckModule.GetDeckInfoByIndex(deckModule.CurrentDeckIndex);
                        RecentDeckHandler.SaveCurrentDuel(deckModule.ScriptedDeckInfo, EvtaRel.Duel.DuelParameter.DuelType.PVE);
                    }

                    // 방식 설정
                    if (playerPrefsModule != null && playerPrefsModule.PlayerPrefsReady())
                    {
                        // Any non-empty value under this key makes SendFriendList show the AI
                        // practice row. The row therefore appears on the friend tab after a
                        // practice is first started from here while prefs are ready.
                        playerPrefsModule.SaveStringIfChanged("StartBattlePractices", "Friend");
                    }

                    global::ZenviRen.DuelScene.DuelFactory.CreateDuel(true);
                }
            }.Dispatch();

            // Dispatched right after the popup opens, without waiting for a deck to be selected.
            new Melvezo.ToyModule.CreateTapjoyPlacement()
            {
                placementID = "EnterAISimulation",
            }.Dispatch();
        }

        void FriendSync(FriendListType type)
        {
            // Recommend takes a separate path that does no friend sync; a value not listed
            // dispatches nothing.
            switch (type)
            {
                case FriendListType.Friend:
                case FriendListType.Received:
                case FriendListType.Send:
                    friendModule.FriendSync(
                        (userCaches) =>
                        {
                            // GetIDList runs inside the callback, after the sync has answered,
                            // using the type captured here.
                            this.SendFriendList(userCaches, GetIDList(type));
                            new UpdateFriendReddotIndicaotr().Dispatch();
                        },
                        (failReason) => { global::UnityEngine.Debug.Log("친구 정보 Sync 실패, reason : " + failReason); });
                    break;
                case FriendListType.Recommend:
                    SendRecomendList();
                    break;
            }
        }

        void SendFriendList(
            global::System.Collections.Generic.Dictionary<long, global::ZenviRen.Protocol.UserCacheItem> userCaches,
            global::System.Collections.Generic.List<long> idList)
        {
            // Branches on the stored recentlyType, not on the type FriendSync was given. The
            // friend tab needs a second async call for online status before anything is
            // dispatched.
            if (recentlyType == FriendListType.Friend)
            {
                //온라인 조회를 추가으로 할 필요 있다.   
                friendModule.GetOnlineFriendListAsync(success =>
                    {
                        var dataList = new global::System.Collections.Generic.List<FriendScrollData>();
                        // Rows follow idList order; an ID without an entry in userCaches is
                        // skipped, so the list can be shorter than idList.
                        foreach (var id in idList)
                        {
                            if (userCaches.ContainsKey(id))
                            {
                                dataList.Add(new FriendScrollData
                                {
                                    FriendTab = recentlyType,
                                    UserCache = userCaches[id],
                                    OnlineFriend = success.Find((value) => value.userId == id)
                                });
                            }
                        }

                        // The AI row is only considered when this feature value is 0.
                        if (global::Melvezo.FeatureMatrix.Get("ScenarioAiPractice") == 0)
                        {
                            bool showAiPractice = false;

                            // 연습 방식을 선택하여 첫 전투부터 튜토리얼을 진행 한 경우
                            if (playerPrefsModule != null && playerPrefsModule.PlayerPrefsReady())
                            {
                                var pracMode = playerPrefsModule.GetString("StartBattlePractices");
                                if (!string.IsNullOrEmpty(pracMode))
                                {
                                    showAiPractice = true;
                                }
                            }

                            // 이전 시즌의 성적이 일정 등급, 혹은 랭킹 달성자
                            var rankingMgrModule = Melvezo.GameSystem.FindModule<global::ZenviRen.RankingManagerModule>();
                            // With no last-season record the tier lookup uses 0, and the row is
                            // shown when the found grade's Index is above 0.
                            var record = rankingMgrModule.GetLastSeasonData();
                            var grade = record != null ?
                                global::ZenviRen.Data.DB.PVPTierDataRepository.Find(record.tier) :
                                global::ZenviRen.Data.DB.PVPTierDataRepository.Find(0);
                            if (grade.Index > 0)
                            {
                                showAiPractice = true;
                            }

                            if (showAiPractice)
                            {
                                // The AI opponent's shown level is never below 5: level 3 gives 5,
                                // and level 12 stays 12.
                                int userLevel = global::UnityEngine.Mathf.Max(levelDataModule.Level, 5);
                                // The AI row carries a UserCacheItem with ID 0, empty text fields
                                // and FriendType.Ai. It is appended after every real friend row.
                                var scrollData = new FriendScrollData()
                                {
                                    FriendTab = recentlyType,
                                    FriendType = FriendType.Ai,
                                    UserCache = new global::ZenviRen.Protocol.UserCacheItem(0, string.Empty, string.Empty, string.Empty, userLevel, string.Empty, string.Empty, null, false, string.Empty)
                                };
                                dataList.Add(scrollData);
                            }
                        }

                        new FriendList
                        {
                            CurrentType = recentlyType,
                            FriendScrollDataList = dataList
                        }.Dispatch();
                    },
                    (faill) => { global::UnityEngine.Debug.Log("GetOnlineFriendListAsync 실패: " + faill); });
                return;
            }
            // The received and sent tabs dispatch synchronously from the cache data without any
            // online lookup.
            var friendScrollDataList = new global::System.Collections.Generic.List<FriendScrollData>();
            foreach (var id in idList)
            {
                if (userCaches.ContainsKey(id))
                {
                    friendScrollDataList.Add(new FriendScrollData
                    {
                        FriendTab = recentlyType,
                        UserCache = userCaches[id]
                    });
                }
            }

            new FriendList
            {
                CurrentType = recentlyType,
                FriendScrollDataList = friendScrollDataList
            }.Dispatch();
        }

        void SendRecomendList()
        {
            // recommendCount, 10 by default, is passed as the count; CurrentType is read from
            // recentlyType when the reply arrives.
            friendModule.PullRecommendFriendList(recommendCount,
                (nameList) =>
                {
                    var friendScrollDataList = new global::System.Collections.Generic.List<FriendScrollData>();
                    new FriendList
                    {
                        CurrentType = recentlyType,
                        FriendScrollDataList = friendScrollDataList
                    }.Dispatch();
                });
        }

        public global::System.Collections.Generic.List<long> GetIDList(FriendListType type)
        {
            // IDs are copied in the order each pull list returns them; any other type, such as
            // Recommend, yields an empty list.
            var idList = new global::System.Collections.Generic.List<long>();
            switch (type)
            {
                case FriendListType.Friend:
                    foreach (var item in friendModule.PullFriendList())
                    {
                        idList.Add(item.userId);
                    }

                    break;
                case FriendListType.Received:
                    foreach (var item in friendModule.PullFriendRequestList())
                    {
                        idList.Add(item.userId);
                    }

                    break;
                case FriendListType.Send:
                    foreach (var item in friendModule.PullSendRequestList())
                    {
                        idList.Add(item.userId);
                    }

                    break;
            }

            return idList;
        }
    }
}
