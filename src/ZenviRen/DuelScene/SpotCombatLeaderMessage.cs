using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using Constants;
using Sound;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries only presentation data.
    /// </summary>
    public class SpotCombatLeaderMessage : PresentationMessageBase
    {
	    public CombatPresentationData Data;
    }
}
