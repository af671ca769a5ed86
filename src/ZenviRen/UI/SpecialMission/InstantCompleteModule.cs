/*
 * Handles a request to use instant-completion tickets on a special mission stage. StoryModule is
 * asked to spend the tickets, and its callback builds a winning duel-end message. The callback
 * then generates the stage rewards from that message and opens the result popup with them.
 */
using ZenviRen.DuelScene;
using ZenviRen.UI.Modal;
using Melvezo;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI.SpecialMission
{
    public class InstantCompleteModule : Module
    {
        public class UseInstantTicket : MessageBase
        {
            public int StageID;
            public int Count;
        }

        [Injection] StoryModule storyModule;
        [Injection] RewardModule rewardModule;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        void Handler(UseInstantTicket msg)
        {
            var stageID = msg.StageID;
            var count = msg.Count;

            // The difficulty is looked up from the stage ID rather than sent in the message, and
            // the result popup is opened only from the completion callback.
            storyModule.UseInstantTicket(EvtaRel.Duel.DuelParameter.DuelType.SpecialMission, SpecialMissionDataManager.GetStageDifficultyByID(stageID), stageID, count, () =>
            {
                var stageData = SpecialMissionDataManager.MissionDataTable[stageID];
                DuelSceneEndModule.DuelEndMessage duelEndMessage = new DuelSceneEndModule.DuelEndMessage();
                duelEndMessage.DuelType = EvtaRel.Duel.DuelParameter.DuelType.SpecialMission;
                duelEndMessage.IsWin = true;
                // Rewards come back grouped as a list of reward sequences, which the popup
                // receives unchanged.
                List<IEnumerable<MailRewardData>> rewardList = rewardModule.GenerateStageReward(duelEndMessage, stageData).Rewards;

                var popupMsg = new UI.Modal.ModalModule.OpenInstantCompleteResultPopup();
                popupMsg.StageID = stageID;
                popupMsg.RewardList = rewardList;
                popupMsg.Dispatch();
            });
        }
    }
}
