using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using DataEntity;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// TargetPosition places the hit effect.
    /// </summary>
    public class HulkCombatOnHitMessage : PresentationMessageBase
    {
        public Vector3 TargetPosition;
        public CombatPresentationData Data;
    }
}
