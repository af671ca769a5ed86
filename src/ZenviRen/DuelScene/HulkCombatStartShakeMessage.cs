using UnityEngine;
using Sound;
using ZenviRen.Presentation;
using ZenviRen.Data;
using DataEntity;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries only presentation data for the start shake.
    /// </summary>
    public class HulkCombatStartShakeMessage : PresentationMessageBase
    {
        public CombatPresentationData Data;
    }
}
