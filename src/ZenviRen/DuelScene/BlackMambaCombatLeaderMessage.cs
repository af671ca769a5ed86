using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;
using Constants;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries the target as a position.
    /// </summary>
    public class BlackMambaCombatLeaderMessage : PresentationMessageBase
    {
	    public CombatPresentationData Data;
	    public Vector3 TargetPosition;
    }
}
