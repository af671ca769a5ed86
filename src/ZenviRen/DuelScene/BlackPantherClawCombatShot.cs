using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class BlackPantherClawCombatMessage : PresentationMessageBase
    {
        public CombatPresentationData Data;
        public UnityEngine.Vector3 TargetPosition;
    }
    
    /// <summary>
    /// Uses melee behaviour unchanged from its base class.
    /// </summary>
    public class BlackPantherClawCombatShot: MeleeCombatShotBase
    {
    }
}
