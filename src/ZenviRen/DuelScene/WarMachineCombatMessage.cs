using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;
using Constants;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries only presentation data; source and target come from base message fields.
    /// </summary>
    public class WarMachineCombatMessage : PresentationMessageBase
    {
        public CombatPresentationData Data;
    }
}
