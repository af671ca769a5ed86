using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;
using Constants;
using Sound;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries only presentation data.
    /// </summary>
    public class SpotCombatCharacterMessage : PresentationMessageBase
    {
	    public CombatPresentationData Data;
    }
}
