using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using DataEntity;
namespace ZenviRen.DuelScene
{
    public class SpiderManCombatLeaderShot : SkillCombatShotBase
    {
        /// <summary>
        /// The hit moment is taken directly from HitStartTime.
        /// </summary>
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
