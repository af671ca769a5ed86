/*
 * Client-side stubs for remote calls, grouped into one nested handler class per service: Testing,
 * Shop, Story, Card and TestingCard. Every operation follows one pattern. The method builds that
 * operation's Arg object from its parameters, in parameter order, and passes it to the handler's
 * connection together with two strings: a service name and an operation name. In most cases the
 * operation comes in two forms. The blocking form returns whatever Send returns. The Async form
 * returns nothing and passes a success callback and a LogicError callback to SendAsync. The
 * handlers share no state beyond the connection they hold, and nothing in this code requires calls
 * to happen in a particular order.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine;


namespace ZenviRen.Protocol
{
	public partial class SilvervineRPC
	{
        public partial class TestingHandler
        {
            /// <summary>
            /// Sends koKR and then targetTime to Testing/AddLiveNotice and returns Send's Ret
            /// unchanged. Neither argument is checked here, so a null or empty koKR string or any
            /// Timestamp value reaches the connection as given.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_AddLiveNotice.Ret AddLiveNotice (string koKR, SilvervineServerEngine.Timestamp targetTime)
            {
                // The two strings, not the C# method name, are what the connection receives to
                // identify the call. Renaming this C# method leaves the request unchanged, but
                // editing either string changes which operation is addressed. Every stub in this
                // class uses "Testing" as the service string.
                return connection.Send<Testing_AddLiveNotice.Arg, Testing_AddLiveNotice.Ret>(
                    "Testing", "AddLiveNotice",
                    new Testing_AddLiveNotice.Arg(koKR, targetTime));
            }
            
            /// <summary>
            /// Non-blocking counterpart of AddLiveNotice that builds the same Arg. The method
            /// returns void, so the caller sees the result only through callback or errorCallback.
            /// Both callbacks are handed to SendAsync untouched; this method neither checks them
            /// for null nor wraps them.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddLiveNoticeAsync(string koKR, SilvervineServerEngine.Timestamp targetTime,
                Action<Testing_AddLiveNotice.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_AddLiveNotice.Arg, Testing_AddLiveNotice.Ret>(
                    "Testing", "AddLiveNotice",
                    new Testing_AddLiveNotice.Arg(koKR, targetTime),
                    callback, errorCallback);
            }

            /// <summary>
            /// Takes no parameters, but an empty Arg object is still constructed and sent, so the
            /// request always carries an Arg instance of the operation's own type rather than null.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_TriggerLiveNotice.Ret TriggerLiveNotice ()
            {
                return connection.Send<Testing_TriggerLiveNotice.Arg, Testing_TriggerLiveNotice.Ret>(
                    "Testing", "TriggerLiveNotice",
                    new Testing_TriggerLiveNotice.Arg());
            }
            
            /// <summary>
            /// Same empty Arg as TriggerLiveNotice, sent through SendAsync with the two callbacks.
            /// Any Ret or LogicError is delivered only through those callbacks, never returned.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void TriggerLiveNoticeAsync(
                Action<Testing_TriggerLiveNotice.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_TriggerLiveNotice.Arg, Testing_TriggerLiveNotice.Ret>(
                    "Testing", "TriggerLiveNotice",
                    new Testing_TriggerLiveNotice.Arg(),
                    callback, errorCallback);
            }

            /// <summary>
            /// Forwards missionName and count. Count is not range-checked here, so zero, negative
            /// or very large values reach the connection exactly as passed, and so does a null
            /// missionName.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_AddDailyMissionObjectiveCount.Ret AddDailyMissionObjectiveCount (string missionName, int count)
            {
                return connection.Send<Testing_AddDailyMissionObjectiveCount.Arg, Testing_AddDailyMissionObjectiveCount.Ret>(
                    "Testing", "AddDailyMissionObjectiveCount",
                    new Testing_AddDailyMissionObjectiveCount.Arg(missionName, count));
            }
            
            /// <summary>
            /// Async form of AddDailyMissionObjectiveCount with the same positional Arg. Keep the
            /// argument order identical to the blocking form so both forms build equal requests.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddDailyMissionObjectiveCountAsync(string missionName, int count,
                Action<Testing_AddDailyMissionObjectiveCount.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_AddDailyMissionObjectiveCount.Arg, Testing_AddDailyMissionObjectiveCount.Ret>(
                    "Testing", "AddDailyMissionObjectiveCount",
                    new Testing_AddDailyMissionObjectiveCount.Arg(missionName, count),
                    callback, errorCallback);
            }

            /// <summary>
            /// The Arg constructor is positional and three of its five parameters are strings.
            /// Swapping groupName, questName or objectiveTarget still compiles but sends the values
            /// in the wrong fields. objectiveType is an EvtaRel.ObjectiveType value, and count is
            /// passed without any bounds check.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_AddQuestObjectiveCount.Ret AddQuestObjectiveCount (string groupName, string questName, EvtaRel.ObjectiveType objectiveType, string objectiveTarget, int count)
            {
                return connection.Send<Testing_AddQuestObjectiveCount.Arg, Testing_AddQuestObjectiveCount.Ret>(
                    "Testing", "AddQuestObjectiveCount",
                    new Testing_AddQuestObjectiveCount.Arg(groupName, questName, objectiveType, objectiveTarget, count));
            }
            
            /// <summary>
            /// Async form of AddQuestObjectiveCount. It repeats the same five-argument Arg
            /// construction, so any change to the parameter list must be made in both methods to
            /// keep the two requests identical.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddQuestObjectiveCountAsync(string groupName, string questName, EvtaRel.ObjectiveType objectiveType, string objectiveTarget, int count,
                Action<Testing_AddQuestObjectiveCount.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_AddQuestObjectiveCount.Arg, Testing_AddQuestObjectiveCount.Ret>(
                    "Testing", "AddQuestObjectiveCount",
                    new Testing_AddQuestObjectiveCount.Arg(groupName, questName, objectiveType, objectiveTarget, count),
                    callback, errorCallback);
            }

            /// <summary>
            /// Sends groupName and questName, in that order, to Testing/CompleteQuest. Both are
            /// plain strings with no validation here, so a swapped pair compiles and is sent as is.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_CompleteQuest.Ret CompleteQuest (string groupName, string questName)
            {
                return connection.Send<Testing_CompleteQuest.Arg, Testing_CompleteQuest.Ret>(
                    "Testing", "CompleteQuest",
                    new Testing_CompleteQuest.Arg(groupName, questName));
            }
            
            /// <summary>
            /// Callback form of CompleteQuest; the Arg matches the blocking version exactly.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CompleteQuestAsync(string groupName, string questName,
                Action<Testing_CompleteQuest.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_CompleteQuest.Arg, Testing_CompleteQuest.Ret>(
                    "Testing", "CompleteQuest",
                    new Testing_CompleteQuest.Arg(groupName, questName),
                    callback, errorCallback);
            }

            /// <summary>
            /// The single bool is copied into the Arg and sent. This code gives it no meaning
            /// beyond passing it along, and both true and false take the same path here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_ResetAttendance.Ret ResetAttendance (bool all)
            {
                return connection.Send<Testing_ResetAttendance.Arg, Testing_ResetAttendance.Ret>(
                    "Testing", "ResetAttendance",
                    new Testing_ResetAttendance.Arg(all));
            }
            
            /// <summary>
            /// Async form of ResetAttendance that forwards the same flag and the two callbacks.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ResetAttendanceAsync(bool all,
                Action<Testing_ResetAttendance.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_ResetAttendance.Arg, Testing_ResetAttendance.Ret>(
                    "Testing", "ResetAttendance",
                    new Testing_ResetAttendance.Arg(all),
                    callback, errorCallback);
            }

            /// <summary>
            /// Sends count as given to Testing/AddAttendance. For example, a count of 3 becomes an
            /// Arg holding 3; zero and negative values are not filtered.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_AddAttendance.Ret AddAttendance (int count)
            {
                return connection.Send<Testing_AddAttendance.Arg, Testing_AddAttendance.Ret>(
                    "Testing", "AddAttendance",
                    new Testing_AddAttendance.Arg(count));
            }
            
            /// <summary>
            /// Async form of AddAttendance with the identical single-int Arg.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddAttendanceAsync(int count,
                Action<Testing_AddAttendance.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_AddAttendance.Arg, Testing_AddAttendance.Ret>(
                    "Testing", "AddAttendance",
                    new Testing_AddAttendance.Arg(count),
                    callback, errorCallback);
            }

            /// <summary>
            /// Parameterless operation. An empty Arg is still built so the connection always
            /// receives a typed argument object.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_ResetRecentMatch.Ret ResetRecentMatch ()
            {
                return connection.Send<Testing_ResetRecentMatch.Arg, Testing_ResetRecentMatch.Ret>(
                    "Testing", "ResetRecentMatch",
                    new Testing_ResetRecentMatch.Arg());
            }
            
            /// <summary>
            /// Async form of ResetRecentMatch that passes the empty Arg and both callbacks.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ResetRecentMatchAsync(
                Action<Testing_ResetRecentMatch.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_ResetRecentMatch.Arg, Testing_ResetRecentMatch.Ret>(
                    "Testing", "ResetRecentMatch",
                    new Testing_ResetRecentMatch.Arg(),
                    callback, errorCallback);
            }

            /// <summary>
            /// Level comes first, then exp. Both are int, so swapping them at a call site compiles
            /// and sends the values in each other's fields. Neither is checked against any range
            /// here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_EnforceSetGuildLevelAndExp.Ret EnforceSetGuildLevelAndExp (int level, int exp)
            {
                return connection.Send<Testing_EnforceSetGuildLevelAndExp.Arg, Testing_EnforceSetGuildLevelAndExp.Ret>(
                    "Testing", "EnforceSetGuildLevelAndExp",
                    new Testing_EnforceSetGuildLevelAndExp.Arg(level, exp));
            }
            
            /// <summary>
            /// Async form of EnforceSetGuildLevelAndExp; keep the level-then-exp order the same as
            /// the blocking form.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void EnforceSetGuildLevelAndExpAsync(int level, int exp,
                Action<Testing_EnforceSetGuildLevelAndExp.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_EnforceSetGuildLevelAndExp.Arg, Testing_EnforceSetGuildLevelAndExp.Ret>(
                    "Testing", "EnforceSetGuildLevelAndExp",
                    new Testing_EnforceSetGuildLevelAndExp.Arg(level, exp),
                    callback, errorCallback);
            }

            /// <summary>
            /// Sends the requested count unchanged; no clamping happens on the client side.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_SetDailyCardDonationCount.Ret SetDailyCardDonationCount (int count)
            {
                return connection.Send<Testing_SetDailyCardDonationCount.Arg, Testing_SetDailyCardDonationCount.Ret>(
                    "Testing", "SetDailyCardDonationCount",
                    new Testing_SetDailyCardDonationCount.Arg(count));
            }
            
            /// <summary>
            /// Async form of SetDailyCardDonationCount.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetDailyCardDonationCountAsync(int count,
                Action<Testing_SetDailyCardDonationCount.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_SetDailyCardDonationCount.Arg, Testing_SetDailyCardDonationCount.Ret>(
                    "Testing", "SetDailyCardDonationCount",
                    new Testing_SetDailyCardDonationCount.Arg(count),
                    callback, errorCallback);
            }

            /// <summary>
            /// No inputs. The empty Arg is the whole request body apart from the service and
            /// operation strings.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_ForceReceiveDailyReward.Ret ForceReceiveDailyReward ()
            {
                return connection.Send<Testing_ForceReceiveDailyReward.Arg, Testing_ForceReceiveDailyReward.Ret>(
                    "Testing", "ForceReceiveDailyReward",
                    new Testing_ForceReceiveDailyReward.Arg());
            }
            
            /// <summary>
            /// Async form of ForceReceiveDailyReward that returns immediately, with results
            /// arriving only through the callbacks.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ForceReceiveDailyRewardAsync(
                Action<Testing_ForceReceiveDailyReward.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_ForceReceiveDailyReward.Arg, Testing_ForceReceiveDailyReward.Ret>(
                    "Testing", "ForceReceiveDailyReward",
                    new Testing_ForceReceiveDailyReward.Arg(),
                    callback, errorCallback);
            }

            /// <summary>
            /// Forwards count as the only Arg field. Zero or negative counts are passed along
            /// untouched.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_ForceDummyUserJoinGuild.Ret ForceDummyUserJoinGuild (int count)
            {
                return connection.Send<Testing_ForceDummyUserJoinGuild.Arg, Testing_ForceDummyUserJoinGuild.Ret>(
                    "Testing", "ForceDummyUserJoinGuild",
                    new Testing_ForceDummyUserJoinGuild.Arg(count));
            }
            
            /// <summary>
            /// Async form of ForceDummyUserJoinGuild.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ForceDummyUserJoinGuildAsync(int count,
                Action<Testing_ForceDummyUserJoinGuild.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_ForceDummyUserJoinGuild.Arg, Testing_ForceDummyUserJoinGuild.Ret>(
                    "Testing", "ForceDummyUserJoinGuild",
                    new Testing_ForceDummyUserJoinGuild.Arg(count),
                    callback, errorCallback);
            }

            /// <summary>
            /// Three values go into the Arg in this order: productType, productName, productCount.
            /// The two strings share a type, so their order matters and is not checked by the
            /// compiler.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_SendMail.Ret SendMail (string productType, string productName, int productCount)
            {
                return connection.Send<Testing_SendMail.Arg, Testing_SendMail.Ret>(
                    "Testing", "SendMail",
                    new Testing_SendMail.Arg(productType, productName, productCount));
            }
            
            /// <summary>
            /// Async form of SendMail; the three-field Arg must stay in step with the blocking
            /// version.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SendMailAsync(string productType, string productName, int productCount,
                Action<Testing_SendMail.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Testing_SendMail.Arg, Testing_SendMail.Ret>(
                    "Testing", "SendMail",
                    new Testing_SendMail.Arg(productType, productName, productCount),
                    callback, errorCallback);
            }
        }       // class TestingHandler

        /// <summary>
        /// Stubs for the "Shop" service. An instance is bound to one connection at construction and
        /// keeps it for its lifetime; no member here replaces it.
        /// </summary>
        public class ShopHandler
        {
            /// <summary>
            /// Set only by the constructor. It is not null-checked, so a handler built with null
            /// fails with a NullReferenceException on its first Send or SendAsync rather than at
            /// construction.
            /// </summary>
            ISilvervineConnection connection;

            /// <summary>
            /// Stores the given connection reference as is; no request is sent while constructing.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ShopHandler (ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            /// <summary>
            /// Requests Shop/ReadAll with an empty Arg and returns Send's Ret directly, without
            /// caching it, so each call issues a new request.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Shop_ReadAll.Ret ReadAll ()
            {
                return connection.Send<Shop_ReadAll.Arg, Shop_ReadAll.Ret>(
                    "Shop", "ReadAll",
                    new Shop_ReadAll.Arg());
            }
            
            /// <summary>
            /// Async form of ReadAll; the Ret reaches the caller only through callback.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ReadAllAsync(
                Action<Shop_ReadAll.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Shop_ReadAll.Arg, Shop_ReadAll.Ret>(
                    "Shop", "ReadAll",
                    new Shop_ReadAll.Arg(),
                    callback, errorCallback);
            }

            /// <summary>
            /// Sends shopName as the only field. An empty or null string is forwarded without
            /// checks.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Shop_Refresh.Ret Refresh (string shopName)
            {
                return connection.Send<Shop_Refresh.Arg, Shop_Refresh.Ret>(
                    "Shop", "Refresh",
                    new Shop_Refresh.Arg(shopName));
            }
            
            /// <summary>
            /// Async form of Refresh with the same single-string Arg.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RefreshAsync(string shopName,
                Action<Shop_Refresh.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Shop_Refresh.Arg, Shop_Refresh.Ret>(
                    "Shop", "Refresh",
                    new Shop_Refresh.Arg(shopName),
                    callback, errorCallback);
            }

            /// <summary>
            /// Sends shopItemName together with the isBuyingTimeBonus flag. Both flag values go
            /// through the same path here; the flag only changes the Arg contents.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Shop_Buy.Ret Buy (string shopItemName, bool isBuyingTimeBonus)
            {
                return connection.Send<Shop_Buy.Arg, Shop_Buy.Ret>(
                    "Shop", "Buy",
                    new Shop_Buy.Arg(shopItemName, isBuyingTimeBonus));
            }
            
            /// <summary>
            /// Async form of Buy. Callers that need the outcome must handle both callback and
            /// errorCallback, since nothing is returned.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void BuyAsync(string shopItemName, bool isBuyingTimeBonus,
                Action<Shop_Buy.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Shop_Buy.Arg, Shop_Buy.Ret>(
                    "Shop", "Buy",
                    new Shop_Buy.Arg(shopItemName, isBuyingTimeBonus),
                    callback, errorCallback);
            }

            /// <summary>
            /// cardName is an EvtaRel.CardName value and amount an int. The amount is forwarded
            /// unvalidated, so zero or negative values are sent as given.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Shop_BuyCardByGold.Ret BuyCardByGold (EvtaRel.CardName cardName, int amount)
            {
                return connection.Send<Shop_BuyCardByGold.Arg, Shop_BuyCardByGold.Ret>(
                    "Shop", "BuyCardByGold",
                    new Shop_BuyCardByGold.Arg(cardName, amount));
            }
            
            /// <summary>
            /// Async form of BuyCardByGold with the same two-field Arg.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void BuyCardByGoldAsync(EvtaRel.CardName cardName, int amount,
                Action<Shop_BuyCardByGold.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Shop_BuyCardByGold.Arg, Shop_BuyCardByGold.Ret>(
                    "Shop", "BuyCardByGold",
                    new Shop_BuyCardByGold.Arg(cardName, amount),
                    callback, errorCallback);
            }

            /// <summary>
            /// Seven values are packed positionally, and five of them are strings. Swapping
            /// stampToken, productId, market, currencyCode or countryCode compiles silently.
            /// realCashMicros is the only long and currencyType the only int, so they cannot be
            /// confused with the strings by type.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Shop_DeliverInAppPurchaseData.Ret DeliverInAppPurchaseData (string stampToken, string productId, long realCashMicros, string market, int currencyType, string currencyCode, string countryCode)
            {
                return connection.Send<Shop_DeliverInAppPurchaseData.Arg, Shop_DeliverInAppPurchaseData.Ret>(
                    "Shop", "DeliverInAppPurchaseData",
                    new Shop_DeliverInAppPurchaseData.Arg(stampToken, productId, realCashMicros, market, currencyType, currencyCode, countryCode));
            }
            
            /// <summary>
            /// Async form of DeliverInAppPurchaseData. Its parameter order is identical to the
            /// blocking form, and any change must be mirrored in both Arg constructions.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void DeliverInAppPurchaseDataAsync(string stampToken, string productId, long realCashMicros, string market, int currencyType, string currencyCode, string countryCode,
                Action<Shop_DeliverInAppPurchaseData.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Shop_DeliverInAppPurchaseData.Arg, Shop_DeliverInAppPurchaseData.Ret>(
                    "Shop", "DeliverInAppPurchaseData",
                    new Shop_DeliverInAppPurchaseData.Arg(stampToken, productId, realCashMicros, market, currencyType, currencyCode, countryCode),
                    callback, errorCallback);
            }

            /// <summary>
            /// Parameterless request; an empty Arg is sent and the Ret from Send is returned
            /// unchanged.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Shop_RestoreInAppPurchaseData.Ret RestoreInAppPurchaseData ()
            {
                return connection.Send<Shop_RestoreInAppPurchaseData.Arg, Shop_RestoreInAppPurchaseData.Ret>(
                    "Shop", "RestoreInAppPurchaseData",
                    new Shop_RestoreInAppPurchaseData.Arg());
            }
            
            /// <summary>
            /// Async form of RestoreInAppPurchaseData.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RestoreInAppPurchaseDataAsync(
                Action<Shop_RestoreInAppPurchaseData.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Shop_RestoreInAppPurchaseData.Arg, Shop_RestoreInAppPurchaseData.Ret>(
                    "Shop", "RestoreInAppPurchaseData",
                    new Shop_RestoreInAppPurchaseData.Arg(),
                    callback, errorCallback);
            }

            /// <summary>
            /// Sends the same kind of shopItemName as Buy but as a separate request. Nothing here
            /// links a CheckBuyable result to a later Buy call; each call stands alone.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Shop_CheckBuyable.Ret CheckBuyable (string shopItemName)
            {
                return connection.Send<Shop_CheckBuyable.Arg, Shop_CheckBuyable.Ret>(
                    "Shop", "CheckBuyable",
                    new Shop_CheckBuyable.Arg(shopItemName));
            }
            
            /// <summary>
            /// Async form of CheckBuyable.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CheckBuyableAsync(string shopItemName,
                Action<Shop_CheckBuyable.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Shop_CheckBuyable.Arg, Shop_CheckBuyable.Ret>(
                    "Shop", "CheckBuyable",
                    new Shop_CheckBuyable.Arg(shopItemName),
                    callback, errorCallback);
            }
        }       // class ShopHandler

        /// <summary>
        /// Stubs for the "Story" service, built around the same connection-per-instance pattern as
        /// ShopHandler. Start, Resume, Finish and Cancel are independent calls here; this class
        /// does not track or enforce any sequence between them.
        /// </summary>
        public class StoryHandler
        {
            /// <summary>
            /// Assigned once in the constructor and read by every stub below; a null value only
            /// surfaces when a method is first called.
            /// </summary>
            ISilvervineConnection connection;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public StoryHandler (ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            /// <summary>
            /// Packs stageType, stageId and deckIndex, in that order. The two strings can be
            /// swapped without a compile error, and deckIndex is not bounds-checked.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Story_Start.Ret Start (string stageType, string stageId, int deckIndex)
            {
                return connection.Send<Story_Start.Arg, Story_Start.Ret>(
                    "Story", "Start",
                    new Story_Start.Arg(stageType, stageId, deckIndex));
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void StartAsync(string stageType, string stageId, int deckIndex,
                Action<Story_Start.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Story_Start.Arg, Story_Start.Ret>(
                    "Story", "Start",
                    new Story_Start.Arg(stageType, stageId, deckIndex),
                    callback, errorCallback);
            }

            /// <summary>
            /// Same stageType and stageId pair as Start but without a deck index.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Story_Resume.Ret Resume (string stageType, string stageId)
            {
                return connection.Send<Story_Resume.Arg, Story_Resume.Ret>(
                    "Story", "Resume",
                    new Story_Resume.Arg(stageType, stageId));
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ResumeAsync(string stageType, string stageId,
                Action<Story_Resume.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Story_Resume.Arg, Story_Resume.Ret>(
                    "Story", "Resume",
                    new Story_Resume.Arg(stageType, stageId),
                    callback, errorCallback);
            }

            /// <summary>
            /// Passes finishRecord and the stars list object to the Arg constructor as given. This
            /// method neither inspects them nor checks them for null, and an empty list is sent
            /// like any other.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Story_Finish.Ret Finish (string stageType, string stageId, DuelFinishRecord finishRecord, List<bool> stars)
            {
                return connection.Send<Story_Finish.Arg, Story_Finish.Ret>(
                    "Story", "Finish",
                    new Story_Finish.Arg(stageType, stageId, finishRecord, stars));
            }
            
            /// <summary>
            /// Async form of Finish that forwards the same four values and both callbacks.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void FinishAsync(string stageType, string stageId, DuelFinishRecord finishRecord, List<bool> stars,
                Action<Story_Finish.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Story_Finish.Arg, Story_Finish.Ret>(
                    "Story", "Finish",
                    new Story_Finish.Arg(stageType, stageId, finishRecord, stars),
                    callback, errorCallback);
            }

            /// <summary>
            /// Unlike Finish, Cancel carries no stageId; the request consists only of stageType and
            /// finishRecord.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Story_Cancel.Ret Cancel (string stageType, DuelFinishRecord finishRecord)
            {
                return connection.Send<Story_Cancel.Arg, Story_Cancel.Ret>(
                    "Story", "Cancel",
                    new Story_Cancel.Arg(stageType, finishRecord));
            }
            
            /// <summary>
            /// Async form of Cancel.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CancelAsync(string stageType, DuelFinishRecord finishRecord,
                Action<Story_Cancel.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Story_Cancel.Arg, Story_Cancel.Ret>(
                    "Story", "Cancel",
                    new Story_Cancel.Arg(stageType, finishRecord),
                    callback, errorCallback);
            }

            /// <summary>
            /// deckIndex is the only input and is not range-checked.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Story_StartAIPractice.Ret StartAIPractice (int deckIndex)
            {
                return connection.Send<Story_StartAIPractice.Arg, Story_StartAIPractice.Ret>(
                    "Story", "StartAIPractice",
                    new Story_StartAIPractice.Arg(deckIndex));
            }
            
            /// <summary>
            /// Async form of StartAIPractice.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void StartAIPracticeAsync(int deckIndex,
                Action<Story_StartAIPractice.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Story_StartAIPractice.Arg, Story_StartAIPractice.Ret>(
                    "Story", "StartAIPractice",
                    new Story_StartAIPractice.Arg(deckIndex),
                    callback, errorCallback);
            }

            /// <summary>
            /// Sends a PVPResult value together with the finish record. This code does not compare
            /// the result against the record's contents.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Story_FinishAIPractice.Ret FinishAIPractice (PVPResult result, DuelFinishRecord finishRecord)
            {
                return connection.Send<Story_FinishAIPractice.Arg, Story_FinishAIPractice.Ret>(
                    "Story", "FinishAIPractice",
                    new Story_FinishAIPractice.Arg(result, finishRecord));
            }
            
            /// <summary>
            /// Async form of FinishAIPractice with the same two-field Arg.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void FinishAIPracticeAsync(PVPResult result, DuelFinishRecord finishRecord,
                Action<Story_FinishAIPractice.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Story_FinishAIPractice.Arg, Story_FinishAIPractice.Ret>(
                    "Story", "FinishAIPractice",
                    new Story_FinishAIPractice.Arg(result, finishRecord),
                    callback, errorCallback);
            }

            /// <summary>
            /// Sends stageType, stageId and count. For example, a call with count 2 builds an Arg
            /// holding those two strings and 2; non-positive counts are not rejected here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Story_UseInstantTicket.Ret UseInstantTicket (string stageType, string stageId, int count)
            {
                return connection.Send<Story_UseInstantTicket.Arg, Story_UseInstantTicket.Ret>(
                    "Story", "UseInstantTicket",
                    new Story_UseInstantTicket.Arg(stageType, stageId, count));
            }
            
            /// <summary>
            /// Async form of UseInstantTicket.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void UseInstantTicketAsync(string stageType, string stageId, int count,
                Action<Story_UseInstantTicket.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Story_UseInstantTicket.Arg, Story_UseInstantTicket.Ret>(
                    "Story", "UseInstantTicket",
                    new Story_UseInstantTicket.Arg(stageType, stageId, count),
                    callback, errorCallback);
            }

            /// <summary>
            /// Parameterless; an empty Arg is sent to Story/ResetTrial.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Story_ResetTrial.Ret ResetTrial ()
            {
                return connection.Send<Story_ResetTrial.Arg, Story_ResetTrial.Ret>(
                    "Story", "ResetTrial",
                    new Story_ResetTrial.Arg());
            }
            
            /// <summary>
            /// Async form of ResetTrial.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ResetTrialAsync(
                Action<Story_ResetTrial.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Story_ResetTrial.Arg, Story_ResetTrial.Ret>(
                    "Story", "ResetTrial",
                    new Story_ResetTrial.Arg(),
                    callback, errorCallback);
            }
        }       // class StoryHandler

        /// <summary>
        /// Wraps one connection for the Card service. Each card operation names a single card by
        /// its EvtaRel.CardName, except AddSeen.
        /// </summary>
        public class CardHandler
        {
            /// <summary>
            /// Bound once by the constructor and used by every Card stub; it is not null-checked.
            /// </summary>
            ISilvervineConnection connection;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public CardHandler (ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            /// <summary>
            /// Wraps cardName in the Arg and returns Send's Ret. No card ownership or level is
            /// checked on this side.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Card_LevelUp.Ret LevelUp (EvtaRel.CardName cardName)
            {
                return connection.Send<Card_LevelUp.Arg, Card_LevelUp.Ret>(
                    "Card", "LevelUp",
                    new Card_LevelUp.Arg(cardName));
            }
            
            /// <summary>
            /// Async form of LevelUp.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void LevelUpAsync(EvtaRel.CardName cardName,
                Action<Card_LevelUp.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Card_LevelUp.Arg, Card_LevelUp.Ret>(
                    "Card", "LevelUp",
                    new Card_LevelUp.Arg(cardName),
                    callback, errorCallback);
            }

            /// <summary>
            /// Same single-card Arg shape as LevelUp, addressed to Card/Grind instead.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Card_Grind.Ret Grind (EvtaRel.CardName cardName)
            {
                return connection.Send<Card_Grind.Arg, Card_Grind.Ret>(
                    "Card", "Grind",
                    new Card_Grind.Arg(cardName));
            }
            
            /// <summary>
            /// Async form of Grind.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void GrindAsync(EvtaRel.CardName cardName,
                Action<Card_Grind.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Card_Grind.Arg, Card_Grind.Ret>(
                    "Card", "Grind",
                    new Card_Grind.Arg(cardName),
                    callback, errorCallback);
            }

            /// <summary>
            /// Hands the list object to the Arg constructor without inspecting it. An empty list or
            /// duplicate names are sent exactly as supplied.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Card_AddSeen.Ret AddSeen (List<EvtaRel.CardName> cardNames)
            {
                return connection.Send<Card_AddSeen.Arg, Card_AddSeen.Ret>(
                    "Card", "AddSeen",
                    new Card_AddSeen.Arg(cardNames));
            }
            
            /// <summary>
            /// Async form of AddSeen with the same list argument.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddSeenAsync(List<EvtaRel.CardName> cardNames,
                Action<Card_AddSeen.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Card_AddSeen.Arg, Card_AddSeen.Ret>(
                    "Card", "AddSeen",
                    new Card_AddSeen.Arg(cardNames),
                    callback, errorCallback);
            }
        }       // class CardHandler

        public partial class TestingCardHandler
        {
            /// <summary>
            /// Set once in the constructor and read by Add; it has no null check.
            /// </summary>
            ISilvervineConnection connection;

            /// <summary>
            /// Stores the connection without sending anything.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestingCardHandler (ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            /// <summary>
            /// Sends the card name to TestingCard/Add and returns Send's Ret unchanged. Unlike the
            /// other operations in this file, Add has only a blocking form.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestingCard_Add.Ret Add (EvtaRel.CardName cardName)
            {
                return connection.Send<TestingCard_Add.Arg, TestingCard_Add.Ret>(
                    "TestingCard", "Add",
                    new TestingCard_Add.Arg(cardName));
            }
        }       // class TestingCardHandler
	}       // class SilvervineRPC
}   // namespace ZenviRen.Protocol

#pragma warning restore
