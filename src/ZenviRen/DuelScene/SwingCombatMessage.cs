using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;
using Constants;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries the swing target as a position.
    /// </summary>
    public class SwingCombatMessage : PresentationMessageBase
    {
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
}
