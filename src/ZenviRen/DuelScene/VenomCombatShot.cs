using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries the full combat presentation data to the handler.
    /// </summary>
    public class VenomCombatMessage : PresentationMessageBase
    {
        public CombatPresentationData Data;
    }
    
    /// <summary>
    /// Uses melee behaviour unchanged from its base class.
    /// </summary>
    public class VenomCombatShot : MeleeCombatShotBase
    {
    }
}
