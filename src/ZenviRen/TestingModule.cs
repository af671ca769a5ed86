/*
 * Turns debug and test actions into calls on the Testing service of RPCModule, reached in two
 * ways: public methods that callers invoke directly, and message classes that are dispatched
 * elsewhere and routed to the matching [Handler] or [RequestHandler] method here. Every call
 * passes one callback for success and one for LogicError. Most failures are only logged through
 * Trace.Error. Some successes dispatch follow-up messages or reload a module so client state
 * catches up, such as the card list, level-up popup, shop or attendance. Gold is the one member
 * that reads the injected serverData cache instead of calling the server.
 */
using System.Collections.Generic;
using EvtaRel;
using Melvezo;
using ZenviRen.Protocol;
using static ZenviRen.Protocol.SilvervineRPC;
using ZenviRen.UI;
using static ZenviRen.Data.DB;
using MVTCG.Network;

namespace ZenviRen
{
    class TestingModule : Module
    {
        /// <summary>
        /// Filled by the [Injection] attribute; the null initializer means Gold throws if it is
        /// read before injection has run.
        /// </summary>
        [Injection] private ServerDataModule serverData = null;

        /// <summary>
        /// Carries only an amount; the handler always pairs it with MoneyType.Gold.
        /// </summary>
        public class AddGoldCall : MessageBase
        {
            public int Amount;
        }

        /// <summary>
        /// MoneyType is a raw string sent unchanged to AddMoneyAsync; a null MoneyType makes the
        /// handler drop the message.
        /// </summary>
        public class AddPointCall : MessageBase
        {
            public string MoneyType;
            public int Amount;
        }

        /// <summary>
        /// Unlike AddPointCall, a null MoneyType is not checked here and is passed straight to
        /// ConsumeMoneyAsync.
        /// </summary>
        public class ConsumeMoneyCall : MessageBase
        {
            public string MoneyType;
            public int Amount;
        }

        /// <summary>
        /// Amount is experience, not a number of levels: the handler sends it to AddExpAsync.
        /// </summary>
        public class UserLevelUp : MessageBase
        {
            public int Amount;
        }

        /// <summary>
        /// Only TicketName reaches the server; DisplayName is held until success and then forwarded
        /// with TicketName in BoosterModule.UseTicketCall.
        /// </summary>
        public class AddBoosterTicket : MessageBase
        {
            public string DisplayName;
            public string TicketName;
        }

        /// <summary>
        /// A request with a reply: TicketName goes out, and CardNames, marked [Reply], is filled
        /// only when the server call succeeds.
        /// </summary>
        public class AddAndUseBoosterRequest : SuccessRequestBase
        {
            /// <summary>
            /// Sent to AddAndUseBoosterTicketAsync; it is not checked for null.
            /// </summary>
            public string TicketName;

            /// <summary>
            /// Left unset when the call fails, so readers should check the boolean result before
            /// using it.
            /// </summary>
            [Reply]
            public string[] CardNames;
        }
        /// <summary>
        /// productId goes to the server bare; a fixed prefix is added only in the shop message sent
        /// after success.
        /// </summary>
        public class InAppPurchase : MessageBase
        {
            public string productId;
        }

        /// <summary>
        /// A successful clear is followed by a ForceRefreshShop dispatch, so the shop reloads
        /// without a separate step.
        /// </summary>
        public class ClearShopPurchaseRecord : MessageBase
        {
            public string ItemName;
        }

        /// <summary>
        /// Has no payload; besides outside senders, the ClearShopPurchaseRecord handler dispatches
        /// it itself.
        /// </summary>
        public class ForceRefreshShop : MessageBase
        {
        }

        /// <summary>
        /// Tier is a string and TierScore an int, both passed unchanged to SetRankingPVPTierAsync.
        /// </summary>
        public class SetRankingPVPTier : MessageBase
        {
            public string Tier;
            public int TierScore;
        }

        /// <summary>
        /// Its handler calls ForceResetTrialAsync.
        /// </summary>
        public class ForceResetOperation : MessageBase
        {
        }
        
        /// <summary>
        /// Its handler sends Score to SetChallengeScoreAsync.
        /// </summary>
        public class SetArenaScore : MessageBase
        {
            public int Score;
        }
        
        /// <summary>
        /// Its handler sends WinCount to SetChallengeDailyWinCountAsync.
        /// </summary>
        public class SetArenaDailyWinCount : MessageBase
        {
            public int WinCount;
        }
        
        /// <summary>
        /// AddExp is passed unchanged to AddGuildExpAsync.
        /// </summary>
        public class AddGuildExp : MessageBase
        {
            public int AddExp;
        }

        /// <summary>
        /// Sums the free and cash parts of the cached gold row, e.g. free 100 and cash 20 give 120,
        /// and gives 0 when there is no gold row; the value is only as fresh as
        /// serverData.User.Money.
        /// </summary>
        public int Gold
        {
            get
            {
                var moneyRow = serverData.User.Money.ReadByKey(MoneyType.Gold);
                return moneyRow == null ? 0 : (moneyRow.free + moneyRow.cash);
            }
        }

        #region Call 함수

        /// <summary>
        /// A null stageId is sent as an empty string, because ToString on an empty int? returns "".
        /// Success has no client-side follow-up.
        /// </summary>
        public void SetStoryProgress(string stageType, int? stageId)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.SetStoryProgressAsync(
                stageType,
                stageId.ToString(),
                (Testing_SetStoryProgress.Ret result) => { },
                (LogicError result) => {Trace.Error("SetStoryProgressAsync is Failed:" + result.msg);});
        }

        /// <summary>
        /// Sends one ResetEventStageAsync per stage id without waiting between them, so a failed
        /// stage is logged and the others still go out; an empty id list sends nothing.
        /// </summary>
        public void ResetEventMode()
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            var stageIds = EventModeDataRepository.GetAllStageIdList();
            foreach (var stageId in stageIds)
            {
                rpcModule.Testing.ResetEventStageAsync(
                    stageId.ToString(),
                    (Testing_ResetEventStage.Ret result) => { },
                    (LogicError result) => {Trace.Error("ResetEventMode is Failed:" + result.msg);});
            }
        }
        
        /// <summary>
        /// Fire-and-forget; only a failure leaves a trace, in the error log.
        /// </summary>
        public void ResetDailyMission()
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.ResetDailyMissionAsync(
                (Testing_ResetDailyMission.Ret result) => { },
                (LogicError result) => {Trace.Error("ResetDailyMissionAsync is Failed:" + result.msg);});
        }

        /// <summary>
        /// all is forwarded as is. On success AttendanceCheckModule reloads its data so the client
        /// shows the reset; the ?. skips the whole call if no RPCModule is found.
        /// </summary>
        public void ResetAttendance(bool all = false)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule?.Testing.ResetAttendanceAsync(all, (Testing_ResetAttendance.Ret result) =>
            {
                var attendanceModule = GameSystem.FindModule<AttendanceCheckModule>();
                attendanceModule.InitAttendanceData();
            }, (LogicError result) => {Trace.Error("ResetAttendance is Failed:" + result.msg);});
        }
        
        /// <summary>
        /// count is forwarded as is, and attendance data is reloaded on success in the same way as
        /// ResetAttendance.
        /// </summary>
        public void AddAttendance(int count)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule?.Testing.AddAttendanceAsync(count, (Testing_AddAttendance.Ret result) =>
            {
                var attendanceModule = GameSystem.FindModule<AttendanceCheckModule>();
                attendanceModule.InitAttendanceData();
            }, (LogicError result) => {Trace.Error("AddAttendance is Failed:" + result.msg);});
        }

        /// <summary>
        /// Exp is forced to 0 along with the level, so any progress inside the level is discarded.
        /// </summary>
        public void SetLevel(int level)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule?.Testing.EnforceSetLevelAndExpAsync(
                level,
                0,
                (Testing_EnforceSetLevelAndExp.Ret result) => {},
                (LogicError result) => {Trace.Error("EnforceSetLevelAndExpAsync is Failed:" + result.msg);});
        }
        
        /// <summary>
        /// The guild counterpart of SetLevel: guild exp is also forced to 0.
        /// </summary>
        public void SetGuildLevel(int level)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule?.Testing.EnforceSetGuildLevelAndExpAsync(
                level,
                0,
                (Testing_EnforceSetGuildLevelAndExp.Ret result) => {},
                (LogicError result) => {Trace.Error("EnforceSetGuildLevelAndExpAsync is Failed:" + result.msg);});
        }
        
        /// <summary>
        /// count is forwarded as is to ForceDummyUserJoinGuildAsync.
        /// </summary>
        public void JoinDummyUserToGuild(int count)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule?.Testing.ForceDummyUserJoinGuildAsync(
                count,
                (Testing_ForceDummyUserJoinGuild.Ret result) => {},
                (LogicError result) => {Trace.Error("ForceDummyUserJoinGuildAsync is Failed:" + result.msg);});
        }
        
        /// <summary>
        /// Takes no arguments; the result is ignored and failures are only logged.
        /// </summary>
        public void RemoveCardRequest()
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule?.Testing.ForceRemoveCardRequestAsync(
                (Testing_ForceRemoveCardRequest.Ret result) => {},
                (LogicError result) => {Trace.Error("ForceRemoveCardRequestAsync is Failed:" + result.msg);});
        }
        
        /// <summary>
        /// count is set directly on the server rather than added to the current value.
        /// </summary>
        public void SetDailyCardDonationCount(int count)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule?.Testing.SetDailyCardDonationCountAsync(
                count,
                (Testing_SetDailyCardDonationCount.Ret result) => {},
                (LogicError result) => {Trace.Error("SetDailyCardDonationCountAsync is Failed:" + result.msg);});
        }
        
        /// <summary>
        /// The result is ignored, so the client is not refreshed here.
        /// </summary>
        public void ReceiveDailyReward()
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule?.Testing.ForceReceiveDailyRewardAsync(
                (Testing_ForceReceiveDailyReward.Ret result) => {},
                (LogicError result) => {Trace.Error("ForceReceiveDailyRewardAsync is Failed:" + result.msg);});
        }
        

        /// <summary>
        /// MoneyType.Gold.ToString() sends the enum member's name as the money type string. Success
        /// dispatches CardModule.UpdateCardList.
        /// </summary>
        [Handler]
        void Handler(AddGoldCall msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.AddMoneyAsync(
                MoneyType.Gold.ToString(),
                msg.Amount,
                (Testing_AddMoney.Ret result) => { new CardModule.UpdateCardList().Dispatch(); },
                (LogicError result) => { Trace.Error("AddMoneyAsync is Failed:" + result.msg); });
        }

        [Handler]
        void Handler(AddPointCall msg)
        {
            // Stops here before RPCModule is looked up, so a null type sends nothing and logs
            // nothing.
            if (msg.MoneyType == null) return;
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.AddMoneyAsync(
                msg.MoneyType,
                msg.Amount,
                (Testing_AddMoney.Ret result) => { },
                (LogicError result) => { Trace.Error("AddMoneyAsync is Failed:" + result.msg); });
        }

        [Handler]
        void Handler(ConsumeMoneyCall msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.ConsumeMoneyAsync(
                msg.MoneyType,
                msg.Amount,
                (Testing_ConsumeMoney.Ret result) => { },
                (LogicError result) => { Trace.Error("ConsumeMoneyAsync is Failed:" + result.msg); });
        }

        [Handler]
        void Handler(UserLevelUp msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            // LevelUpPopupMessage is dispatched on every success without looking at the result.
            rpcModule.Testing.AddExpAsync(
                msg.Amount,
                (Testing_AddExp.Ret result) => { new LevelUpPopupMessage().Dispatch(); },
                (LogicError result) => { Trace.Error("AddExpAsync is Failed:" + result.msg); });
        }

        [Handler]
        void Handler(AddBoosterTicket msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.AddBoosterTicketAsync(
                msg.TicketName,
                result =>
                {
                    // Runs only after the server has added the ticket, so the use call finds the
                    // ticket in place.
                    new BoosterModule.UseTicketCall
                    {
                        DisplayName = msg.DisplayName,
                        TicketName = msg.TicketName
                    }.Dispatch();
                },
                (LogicError result) => { 
                    Trace.Error("AddBoosterTicketAsync is failed:" + result.msg);
                });
        }


        [Handler]
        void Handler(InAppPurchase msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.DeliverInAppPurchaseDataAsync(
                msg.productId,
                result =>
                {
                    // The shop message gets the product id with a fixed prefix put in front, while
                    // the server received the bare productId.
                    new ZenviRen.UI.Shop.ShopMessage.CompleteBuyShopItem
                    {
                        ProductId = "com.cyletix.melvezo.marvelbattlelines_" + msg.productId
                    }.Dispatch();
                },
                (LogicError result) => { 
                    Trace.Error("DeliverInAppPurchaseDataAsync is failed:" + result.msg);
                });
        }

        [Handler]
        void Handler(ClearShopPurchaseRecord msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.ClearShopPurchaseRecordAsync(msg.ItemName,
                result =>
                {
                    // Starts a chain: this dispatch reaches the ForceRefreshShop handler below,
                    // which refreshes on the server and then rebuilds the shop UI.
                    new ForceRefreshShop().Dispatch();
                },
                (LogicError result) => { 
                    Trace.Error("ClearShopPurchaseRecordAsync is failed: " + result.msg + " " + msg.ItemName);
                }
                );
        }

        [Handler]
        void Handler(ForceRefreshShop msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.ForceRefreshShopAsync(
                result =>
                {
                    // ClearShopGroup is dispatched before InitShopScene, so the existing groups
                    // are cleared before the scene is set up again.
                    new ZenviRen.UI.Shop.ShopUI.ClearShopGroup().Dispatch();
                    new ZenviRen.UI.Shop.ShopSceneModule.InitShopScene().Dispatch();
                },
                (LogicError result) => { 
                    Trace.Error("ForceRefreshShopAsync is failed: " + result.msg);
                });
        }

        [RequestHandler]
        void Handler(AddAndUseBoosterRequest request)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.AddAndUseBoosterTicketAsync(
                request.TicketName,
                result =>
                {
                    var cardList = new List<string>();
                    // Each parcel entry is read as an array with the kind at [0] and the name at
                    // [1]. Only "card" entries are kept, while "leader" and any other kind are
                    // skipped. For example, entries ("card","A"), ("leader","B") and ("card","C")
                    // give CardNames ["A","C"].
                    foreach(var data in result.parcel.Data)
                    {
                        switch (data[0])
                        {
                            case "card":
                                cardList.Add(data[1]);
                                break;
                            case "leader":
                                break;
                        }
                    }

                    // CardNames is set before ReplyResult(true), so it is already filled when the
                    // requester handles the reply.
                    request.CardNames = cardList.ToArray();
                    request.ReplyResult(true);
                }, 
                (LogicError result) =>
                {
                    // Unlike the other handlers, the failure is not logged; the requester only
                    // gets false.
                    request.ReplyResult(false);
                });

        }

        [Handler]
        private void Handler(SetRankingPVPTier msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            // The result is ignored, so no client state is refreshed after the tier changes.
            rpcModule.Testing.SetRankingPVPTierAsync(
                msg.Tier,
                msg.TierScore,
                result => { },
                (LogicError result) => {Trace.Error("SetRankingPVPTierAsync is Failed:" + result.msg);});
        }
        
        [Handler]
        private void Handler(ForceResetOperation msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            // Nothing on the client is reset here; only the server state changes.
            rpcModule.Testing.ForceResetTrialAsync(
                result => { },
                (LogicError result) => {Trace.Error("ForceResetTrialAsync is Failed:" + result.msg);});
        }
        
        [Handler]
        private void Handler(SetArenaScore msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            // The result is ignored, and failures are only logged.
            rpcModule.Testing.SetChallengeScoreAsync(
                msg.Score,
                result => { },
                (LogicError result) => {Trace.Error("SetChallengeScoreAsync is Failed:" + result.msg);});
        }
        
        [Handler]
        private void Handler(SetArenaDailyWinCount msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            // The result is ignored, and failures are only logged.
            rpcModule.Testing.SetChallengeDailyWinCountAsync(
                msg.WinCount,
                result => { },
                (LogicError result) => {Trace.Error("SetChallengeDailyWinCountAsync is Failed:" + result.msg);});
        }
        
        [Handler]
        private void Handler(AddGuildExp msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            // The logged name is AddGuildExp, not the RPC method name the other handlers use.
            rpcModule.Testing.AddGuildExpAsync(
                msg.AddExp,
                result => { },
                (LogicError result) => {Trace.Error("AddGuildExp is Failed:" + result.msg);});
        }
        #endregion
    }
}
