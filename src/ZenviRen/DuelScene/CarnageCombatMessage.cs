using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using Constants;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries only presentation data.
    /// </summary>
    public class CarnageCombatMessage : PresentationMessageBase
    {
        public CombatPresentationData Data;
    }
}
