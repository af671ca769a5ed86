/*
 * Message and query types for the mailbox UI. The first two carry a list of mails, one carries a
 * single mail whose reward is requested, and the last carries no data and stands for a request for
 * all rewards.
 */
using System.Collections.Generic;
using Melvezo;

namespace ZenviRen.UI
{
    public class MailBoxUIMessage
    {
        public class GetMailDataList : QueryBase
        {
            public List<MailUIData> MailDataList;
        }

        public class UpdateMailDataList : MessageBase
        {
            public List<MailUIData> MailDataList;
        }
	
        public class RequestMailReward : MessageBase
        {
            public MailUIData MailUIData;
        }
	
        public class RequestMailRewardAll : MessageBase
        {
        }
    }
}
