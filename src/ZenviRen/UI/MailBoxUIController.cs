/*
 * Keeps the mail box's list of mails that can be shown and answers the popup's messages.
 * GetMailDataList rebuilds the list from the mail module and hands it back. A reward request
 * delivers one mail, and a reward-all request delivers every mail that is not a random box. After
 * delivery the controller shows the collected rewards in a modal and removes the delivered mails
 * from the module. It then refreshes the popup through UpdateMailDataList and updates the mail
 * indicator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.UI.Modal;
using Melvezo;
using ZenviRen.Data;
using ZenviRen.Protocol;

namespace ZenviRen.UI
{
    public class MailBoxUIController : Module
    {
        private List<MailUIData> mailDataList = new List<MailUIData>();
        private MailModule mailModule;

        public override void OnRegistered()
        {
            mailModule = GameSystem.FindModule<MailModule>();
        }

        [Handler]
        bool OnQuery(MailBoxUIMessage.GetMailDataList msg)
        {
            UpdateMailList();
            // The controller's own list object is handed out, not a copy, so a later
            // UpdateMailList clears and refills the same list the caller holds.
            msg.MailDataList = mailDataList;
            return true;
        }

        [Handler]
        void OnHandle(MailBoxUIMessage.RequestMailReward msg)
        {
            var mailId = new List<long>();
            mailId.Add(msg.MailUIData.ID);

            Action callback = () =>
            {
                new ModalModule.OpenMailRewardCall()
                {
                    // Rewards are collected by id before Remove is called, so the lookup runs on
                    // mails not yet removed.
                    RewardDataList = AfterDeliver(mailId)
                }.Dispatch();

                mailModule.Remove(mailId, () =>
                {
                    // This test reads the list from the last refresh, before it is rebuilt. Only
                    // when that list is empty is the indicator switched off; otherwise the list is
                    // rebuilt and sent to the popup.
                    if (mailDataList.Any() == false)
                    {
                        new ReddotMessage.UpdateIndicatorMessage()
                        {
                            Type = IndicatorData.Mail,
                            IsIndicate = false
                        }.Dispatch();
                    }
                    else
                    {
                        UpdateMailList();
                        new MailBoxUIMessage.UpdateMailDataList()
                        {
                            MailDataList = mailDataList
                        }.Dispatch();
                    }
                });
            };
            
            mailModule.Deliver(msg.MailUIData, callback);
        }

        [Handler]
        void OnHandle(MailBoxUIMessage.RequestMailRewardAll msg)
        {
            // Works from the list of the last refresh. For example, with three mails of which one
            // is a random box, two are delivered and removed and the random box stays.
            List<MailUIData> mailList = mailDataList.Where(x => !x.IsRandomBox).ToList();
            List<long> mailIds = mailList.Select(x=>x.ID).ToList();

            mailModule.DeliverMany(mailList, () =>
            {
                new ModalModule.OpenMailRewardCall()
                {
                    RewardDataList = AfterDeliver(mailIds)
                }.Dispatch();

                mailModule.Remove(mailIds, () =>
                {
                    UpdateMailList();
                    new MailBoxUIMessage.UpdateMailDataList()
                    {
                        MailDataList = mailDataList
                    }.Dispatch();

                    // The indicator is switched off after every reward-all, even if random-box
                    // mails remain.
                    new ReddotMessage.UpdateIndicatorMessage()
                    {
                        Type = IndicatorData.Mail,
                        IsIndicate = false
                    }.Dispatch();
                });
            });
        }

        /// <summary>
        /// Rows whose MailUIData is not IsInMailBox are left out of the list, and their ids are
        /// removed from the module in one call, which also runs with an empty id list.
        /// </summary>
        private void UpdateMailList()
        {
            var query = mailModule.GetMails();
            mailDataList.Clear();


            List<long> deletedMailIndices = new List<long>();

            foreach (MailRow item in query)
            {
                // A row without parcel input gets an empty list rather than null.
                List<string[]> parcelInputData = new List<string[]>();
                if (item.parcelInput != null)
                {
                    parcelInputData.AddRange(item.parcelInput.Data);
                }

                MailUIData mailUIData = new MailUIData(item, parcelInputData);
                if (mailUIData.IsInMailBox)
                {
                    mailDataList.Add(mailUIData);
                }
                else
                {
                    deletedMailIndices.Add(item.RowId);
                }
            }


            mailModule.Remove(deletedMailIndices);
        }

        /// <summary>
        /// Joins the parsed parcel output of each mail in order. Mails with no output add nothing,
        /// and an empty id list gives an empty result.
        /// </summary>
        private List<MailRewardData> AfterDeliver(List<long> mailIds)
        {
            List<MailRewardData> rewardDataList = new List<MailRewardData>();
            foreach (var mailId in mailIds)
            {
                var mail = mailModule.GetMail(mailId);
                if (mail.parcelOutput != null)
                {
                    rewardDataList.AddRange(MailParser.Parse(mail.parcelOutput.Data));
                }
            }

            return rewardDataList;
        }
    }
}
