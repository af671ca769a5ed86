using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries only presentation data.
    /// </summary>
    public class EricBrooksCombatLeaderMessage : PresentationMessageBase
    {
        public CombatPresentationData Data;
    }
}
