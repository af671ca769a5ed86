using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

using ZenviRen.UI;

using Constants;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Holds the defender as a whole combat target.
    /// </summary>
    public class ClawCombatMessage : PresentationMessageBase
    {
        public CombatPresentationData Data;
        public CombatTargetData Defender;
    }
}
