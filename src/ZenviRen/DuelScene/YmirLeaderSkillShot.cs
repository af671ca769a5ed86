/*
 * Acts only when the FeatureMatrix config value is "Dev". It then looks up common leader-skill
 * presentation data by the trigger's presentation name and queues a
 * PlayCommonLeaderSkillEffectMessage with it. In any other case, or if no data is found, the shot
 * stays empty with no added duration.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using static Melvezo.GameSystem;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    /// <summary>
    /// ユミル個別の演出。コモンリーダースキルを使って演出する
    /// </summary>
    internal class YmirLeaderSkillShot : TriggerShotBase
    {
        public YmirLeaderSkillShot(PlayerNo playerNo, Data.Trigger leaderSkillTrigger, TriggerPresentationData trigger, List<Slot> targets)
        {
            var featureMatrix = Config.Get("FeatureMatrix");
            if (featureMatrix == "Dev")
            {
                var commonTrigger = CardDataRepository.GetTriggerPresentationData(leaderSkillTrigger.GetPresentationName());
                if (commonTrigger != null)
                {
                    // リーダースキル演出
                    messages.Add(duration, new PlayCommonLeaderSkillEffectMessage
                    {
                        TargetPlayer = playerNo,
                        Trigger = commonTrigger
                    });

                    // The added time comes from the trigger argument, not from the looked-up
                    // commonTrigger.
                    duration += trigger.Duration;
                }
            }
        }
    }
}
