/*
 * Pulls reward receipts from the user's server-side data, matches them by template key or template
 * argument, returns their parsed rewards and asks the server to delete the receipts it consumed.
 * Each Pop method reads GetReceipts (newest first), deserializes each row's JSON template message,
 * parses matching rows' parcels with MailParser.Parse, then passes the matched row ids to
 * RemoveReceipt. Delivery, removal and sync call RPCModule's Mail and Receipt services with
 * callbacks; on failure they only log, and no success callback runs. Sync uses isLoading to drop
 * calls made while an earlier sync is still pending.
 */
using Melvezo;
using static ZenviRen.Protocol.SilvervineRPC;
using System.Linq;
using System.Collections.Generic;
using ZenviRen.Protocol;
using ZenviRen.UI;
using MVTCG.Network;
using Newtonsoft.Json;
using System;

namespace ZenviRen
{
    internal class MailModule : Module
    {			
		[Injection]
		private ServerDataModule serverData;
			
		/// <summary>
		/// Set when a SyncAsync request starts and cleared in both its callbacks.
		/// </summary>
		private bool isLoading = false;
		/// <summary>
		/// Largest number of mail ids sent in one RemoveAsync call; Remove splits longer lists into
		/// chunks of this size.
		/// </summary>
		private readonly int MAX_MAIL_REMOVE = 100;

        public List<IEnumerable<MailRewardData>> PopStageRewards(int stageID)
        {
            return PopStageRewardsInternal("stageId", stageID);
        }

        public List<IEnumerable<MailRewardData>> PopEventStageRewards(int stageID)
        {
            return PopStageRewardsInternal("eventStageId", stageID);
        }

        /// <summary>
        /// Shared by both stage methods. It does not stop at the first match, so every matching
        /// receipt adds its own entry to the result and is removed.
        /// </summary>
        List<IEnumerable<MailRewardData>> PopStageRewardsInternal(string argKey, int stageID)
        {
            List<IEnumerable<MailRewardData>> byMessage = new List<IEnumerable<MailRewardData>>();
            List<long> removeList = new List<long>();

            var receipts = GetReceipts();
            foreach (ReceiptRow row in receipts)
            {
                MailTemplateMsg msgData = JsonConvert.DeserializeObject<MailTemplateMsg>(row.templateMsg);
                if (!msgData.TemplateArgs.ContainsKey(argKey))
                {
                    continue;
                }

                // Both sides are compared as strings, so an argument stored in JSON as 12 or "12"
                // matches stageID 12.
                if(msgData.TemplateArgs[argKey].ToString() == stageID.ToString())
                {
                    byMessage.Add(MailParser.Parse(row.parcelOutput.Data));
                    removeList.Add(row.RowId);
                }
            }
            RemoveReceipt(removeList);
            return byMessage;
        }
		
        /// <summary>
        /// 듀얼이 종료된 결과 우편 정보를 가져옴과 동시에, 해당 우편은 가져온 즉시 삭제
        /// </summary>
        /// <param name="opponentName">듀얼이 종료된 대전 상대</param>
        public List<IEnumerable<MailRewardData>> PopDuelRewards(string opponentName)
        {
            List<IEnumerable<MailRewardData>> byMessage = new List<IEnumerable<MailRewardData>>();
            List<long> removeList = new List<long>();

            var receipts = GetReceipts();
            foreach (ReceiptRow row in receipts)
            {
                MailTemplateMsg msgData = JsonConvert.DeserializeObject<MailTemplateMsg>(row.templateMsg);
                if (!msgData.TemplateArgs.ContainsKey("opponentName"))
                {
                    continue;
                }

                // Because of the break, only the first match is taken, which is the newest receipt
                // for this opponent since GetReceipts sorts newest first; older receipts for the
                // same opponent stay.
                if (msgData.TemplateArgs["opponentName"].ToString() == opponentName)
                {
                    byMessage.Add(MailParser.Parse(row.parcelOutput.Data));
                    removeList.Add(row.RowId);
                    break;
                }
            }
            RemoveReceipt(removeList);
            return byMessage;
        }

        /// <summary>
        /// message에 따른 우편 정보를 가져옴과 동시에, 해당 우편은 가져온 즉시 삭제
        /// </summary>
        /// <param name="mailKey">우편을 구분하기 위한 키</param>
        public List<MailRewardData> PopRewards(string mailKey)
        {
            List<MailRewardData> byMessage = new List<MailRewardData>();
            List<long> removeList = new List<long>();

            var receipts = GetReceipts();
            foreach (ReceiptRow row in receipts)
            {
                MailTemplateMsg msgData = JsonConvert.DeserializeObject<MailTemplateMsg>(row.templateMsg);
                // Matches on TemplateKey alone. Only the newest matching receipt is taken, and its
                // rewards are flattened into one list.
                if (msgData.TemplateKey == mailKey)
                {
                    byMessage.AddRange(MailParser.Parse(row.parcelOutput.Data));
                    removeList.Add(row.RowId);
                    break;
                }
            }
            RemoveReceipt(removeList);
            return byMessage;
        }

        /// <summary>
        /// 상품 구매에 따른 우편 정보를 가져옴과 동시에, 해당 우편은 가져온 즉시 삭제.
        /// </summary>
        /// <param name="itemName">구매한 아이템 이름</param>
        public List<MailRewardData> PopItemPurchased(string itemName)
        {
            List<MailRewardData> byMessage = new List<MailRewardData>();
            List<long> removeList = new List<long>();

            var receipts = GetReceipts();
            foreach (ReceiptRow row in receipts)
            {
                MailTemplateMsg msgData = JsonConvert.DeserializeObject<MailTemplateMsg>(row.templateMsg);
                // The && means itemName is looked up only on SHOP_ITEM_PURCHASED rows, which must
                // carry that argument.
                if (msgData.TemplateKey == "SHOP_ITEM_PURCHASED" && itemName == msgData.TemplateArgs["itemName"].ToString())
                {
                    byMessage.AddRange(MailParser.Parse(row.parcelOutput.Data));
                    removeList.Add(row.RowId);
                    break;
                }
            }
            RemoveReceipt(removeList);
            return byMessage;
        }

        /// <summary>
        /// 승급전 관련 우편들(불꽃)을 가져옴과 동시에, 해당 우편은 가져온 즉시 삭제
        /// </summary>
        /// <param name="key">우편을 구분하기 위한 키</param>
        /// <param name="tier">올라가는 티어 높이</param>
        public List<MailRewardData> PopPromoteRewards(string key, string tier)
        {
            List<MailRewardData> byMessage = new List<MailRewardData>();
            List<long> removeList = new List<long>();

            var receipts = GetReceipts();
            foreach (ReceiptRow row in receipts)
            {
                MailTemplateMsg msgData = JsonConvert.DeserializeObject<MailTemplateMsg>(row.templateMsg);
                if (msgData.TemplateKey == key)
                {
                    // Every receipt with this key is removed, but rewards come only from the first
                    // one whose promoteTier equals tier. For example, keyed receipts with tiers
                    // "3", "2", "3" (newest first) and tier "3" yield the newest receipt's
                    // rewards, and all three are removed.
                    if (!byMessage.Any() && msgData.TemplateArgs["promoteTier"].ToString() == tier)
                    {
                        byMessage.AddRange(MailParser.Parse(row.parcelOutput.Data));
                    }
                    removeList.Add(row.RowId);
                }
            }
                   
            RemoveReceipt(removeList);
            return byMessage;
        }

        public void Deliver(MailUIData mailData, Action success)
        {
            // A mail without rewards needs no server call, so success runs at once. Otherwise
            // success runs only after DeliverParcelAsync succeeds.
            if (mailData.RewardData.Any())
            {
                var rpcModule = GameSystem.FindModule<RPCModule>();
                rpcModule.Mail.DeliverParcelAsync(mailData.ID, result =>
                {
                    success();
                }, result =>
                {
                    Trace.Error("DeliverParcelAsync is Failed" + result.msg);
                });
            }
            else
            {
                success();
            }
        }

        public void DeliverMany(List<MailUIData> mailDatas, Action success)
        {
            // Only mails that hold rewards are sent. If none do, success runs without a request.
            var rewardMails = mailDatas.Where(x => x.RewardData.Any()).ToList();
            List<long> mailIdCollection = rewardMails.Select(x => x.ID).ToList();
            if (mailIdCollection.Any())
            {
                var rpcModule = GameSystem.FindModule<RPCModule>();
                rpcModule.Mail.DeliverParcelManyAsync(mailIdCollection, result =>
                {
                    success();
                }, result =>
                {
                    Trace.Error("DeliverParcelAsync is Failed" + result.msg);
                });
            }
            else
            {
                success();
            }
        }

        public void Remove(List<long> removeList, System.Action success = null)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();

            while (removeList.Count > 0)
            {
                // Declared inside the loop so each chunk's callback keeps its own value. Only the
                // final chunk (at most MAX_MAIL_REMOVE ids) sets it. For example, 250 ids go out
                // as 100, 100 and 50, and success is tied only to the 50-id request, not to the
                // earlier ones.
                bool isCallBack = false;
                List<long> mailsToRemove = removeList.ToList();
                if (mailsToRemove.Count > MAX_MAIL_REMOVE)
                {
                    mailsToRemove = mailsToRemove.Take(MAX_MAIL_REMOVE).ToList();
                }
                else
                {
                    isCallBack = true;
                }

                // Requests are sent one after another without waiting for earlier results.
                rpcModule.Mail.RemoveAsync(mailsToRemove, result =>
                {
                    if (isCallBack && success != null)
                        success();
                }, result =>
                {
                    Trace.Error("Mail.RemoveAsync is Failed:" + result.msg);
                });

                // Reassigns the local list, so the caller's list is left unchanged. Except also
                // yields distinct ids, so duplicates disappear, and each pass shrinks the list
                // until the loop ends.
                removeList = removeList.Except(mailsToRemove).ToList();
            }
        }

        public void RemoveReceipt(List<long> removeIds)
        {
            // An empty list returns without a server call. The empty success callback means
            // nothing waits for the deletion to finish.
            if (!removeIds.Any())
                return;

            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Receipt.RemoveAsync(removeIds, result =>
            {
            }, result =>
            {
                Trace.Error("Receipt.RemoveAsync is Failed:" + result.msg);
            });
        }

        public MailRow GetMail(long mailId)
        {
            return serverData.User.Mail.ReadByRowId(mailId);
        }

        public IEnumerable<MailRow> GetMails()
        {
            var mails = serverData.User.Mail.ReadAll();
            // Keeps only mails without parcelOutput, ordered by newest creationTime, with ties
            // broken by higher RowId.
            return mails.Where(x => x.parcelOutput == null).OrderByDescending(x => x.creationTime).ThenByDescending(x => x.RowId);
        }

        /// <summary>
        /// UI에서 보여줄 정보에 대해서만 가져옴
        /// </summary>
        public IEnumerable<ReceiptRow> GetReceipts()
        {
            var receiptList = serverData.User.Receipt.ReadAll();
            // Requiring both fields lets the Pop methods deserialize and parse each row without
            // null checks.
            return receiptList.Where(x => x.templateMsg != null && x.parcelOutput != null).OrderByDescending(x => x.RowId);
        }

        public void CleanUpMailList(Action success)
        {
            // Takes every mail id, including mails with parcelOutput that GetMails hides.
            var mailIds = serverData.User.Mail.ReadAll().Select(x => x.RowId).ToList();

            if (mailIds.Any())
            {
                Remove(mailIds, success);
            }
            else
            {
                success();
            }
        }

        public void Sync(Action callBack)
        {
            // A call made while a sync is pending returns without ever invoking its callBack.
            if (isLoading)
                return;

            isLoading = true;
            var rpcModule = Melvezo.GameSystem.FindModule<RPCModule>();
            rpcModule.Mail.SyncAsync(result =>
            {
                // callBack runs before isLoading is cleared, so a Sync started from inside
                // callBack is dropped.
                callBack();
                isLoading = false;
            }, result =>
            {
                isLoading = false;
                Trace.Error("Mail.SyncAsync is Failed:" + result.msg);
            });
        }
    }
}
