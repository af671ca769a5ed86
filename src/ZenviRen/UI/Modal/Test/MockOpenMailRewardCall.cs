/*
 * Inspector test helper whose button builds a ModalModule.OpenMailRewardCall from RewardKey and
 * RewardData and dispatches it. With WithRandomBox on, entries whose ProductType equals "Card" are
 * first replaced by MailCardRewardData copies carrying a fixed RandomName.
 */
using ZenviRen.UI.Modal.Test;
using Sirenix.OdinInspector;
using System.Collections.Generic;

namespace ZenviRen.UI.Modal.Test
{
    [System.Serializable]
    public class MockOpenMailRewardCall
    {
        [LabelText("랜덤박스 연출 붙이기")]
        public bool WithRandomBox = false;
        public string RewardKey;
        public List<MailRewardData> RewardData;

        [Button("메시지 디스패치")]
        public void Send()
        {
            RedefineMailRewardData();

            OpenPopupMessage().Dispatch();
        }

        private void RedefineMailRewardData()
        {
            List<MailRewardData> tempData = new List<MailRewardData>();

            for (int i = 0; i < RewardData.Count; i++)
            {
                var data = RewardData[i];
                if (data.ProductType.Equals("Card") && WithRandomBox)
                {
                    ReplaceAsMailCardRewardData(ref data);
                }

                tempData.Add(data);
            }

            // Replaces the serialized list, so the swapped entries stay in RewardData and a later
            // Send works on them.
            RewardData = tempData;
        }

        /// <summary>
        /// Copies Count, ProductName and ProductType into the new object and writes it back through
        /// ref, so the caller's loop variable gets the replacement before it is added.
        /// </summary>
        private void ReplaceAsMailCardRewardData(ref MailRewardData data)
        {
            MailCardRewardData cardRewardData = new MailCardRewardData();
            cardRewardData.Count = data.Count;
            cardRewardData.RandomName = "G1_Single"; 
            cardRewardData.ProductName = data.ProductName;
            cardRewardData.ProductType = data.ProductType;

            data = cardRewardData;
        }

        private ModalModule.OpenMailRewardCall OpenPopupMessage()
        {
            ModalModule.OpenMailRewardCall msg = new ModalModule.OpenMailRewardCall();
            msg.RewardKey = RewardKey;
            // The list is passed by reference, not copied, so the message and this helper share
            // it.
            msg.RewardDataList = RewardData;

            return msg;
        }
    }
}
