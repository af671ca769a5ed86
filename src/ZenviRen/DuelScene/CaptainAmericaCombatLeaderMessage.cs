using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries only presentation data.
    /// </summary>
    public class CaptainAmericaCombatLeaderMessage : PresentationMessageBase
    {
        public CombatPresentationData Data;
    }
}
