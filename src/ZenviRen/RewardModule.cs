/*
 * Builds reward results at the end of a duel by pulling reward lists from the injected mail module
 * and wrapping them in result objects. Stage rewards choose between the event-stage and
 * regular-stage lists by the stage data's type and look them up by the stage ID. Ranking and
 * friendly PvP rewards both read the duel reward list keyed by the opponent's name from the duel
 * scene parameters. Callers get the lists exactly as the mail module returns them.
 */
using System.Collections.Generic;
using System.Numerics;
using Melvezo;
using ZenviRen.UI;
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.DuelScene;

namespace ZenviRen
{
    /// <summary>
    /// 보상 생성 모듈
    /// </summary>
    internal class RewardModule : Module
    {
        /// <summary>
        /// 스테이지 보상 결과.
        /// </summary>
        public class StageRewardResult
        {
            /// <summary>
            /// 스테이지 데이터.
            /// </summary>
            public StageDataBase StageData { get; set; }
            
            /// <summary>
            /// 보상 데이터 (리스트).
            /// </summary>
            public List<IEnumerable<MailRewardData>> Rewards { get; set; }
        }

        /// <summary>
        /// PvP 보상 결과.
        /// </summary>
        public class PvpRewardResult
        {
            /// <summary>
            /// 보상 데이터.
            /// </summary>
            public List<IEnumerable<MailRewardData>> Rewards { get; set; }
        }
        
        /// <summary>
        /// 메일 모듈.
        /// </summary>
        [Injection]
        private MailModule mailModule;

        /// <summary>
        /// 스테이지 보상을 생성한다.
        /// </summary>
        public StageRewardResult GenerateStageReward(DuelSceneEndModule.DuelEndMessage msg, StageDataBase stageData)
        {
            List<IEnumerable<MailRewardData>> rewards;

            // Only this type check picks the source: event-mode stage data, or a subclass of it,
            // reads event stage rewards, and every other stage type falls through to the regular
            // stage rewards.
            if (stageData is EventModeStageData)
            {
                rewards = mailModule.PopEventStageRewards(stageData.ID);
            }
            else
            {
                rewards = mailModule.PopStageRewards(stageData.ID);
            }

            // The stage data travels with its rewards so a caller can show both together.
            return new StageRewardResult()
            {
                StageData = stageData,
                Rewards = rewards,
            };
        }

        /// <summary>
        /// 랭킹 보상을 생성한다.
        /// </summary>
        public PvpRewardResult GenerateRankingRewards(DuelSceneEndModule.DuelEndMessage msg)
        {
            List<IEnumerable<MailRewardData>> rewards = null;

            // Ranking rewards use the same opponent-name lookup as GeneratePvpRewards.
            rewards = mailModule.PopDuelRewards(msg.DuelSceneParameter.OpponentName);
            
            return new PvpRewardResult()
            {
                Rewards = rewards
            };
        }
        
        /// <summary>
        /// Pvp(친목전) 보상을 생성한다.
        /// </summary>
        public PvpRewardResult GeneratePvpRewards(DuelSceneEndModule.DuelEndMessage msg)
        {
            var rewards = mailModule.PopDuelRewards(msg.DuelSceneParameter.OpponentName);

            var result =  new PvpRewardResult()
            {
                Rewards = rewards
            };
            
            return result;
        }
    }
}
