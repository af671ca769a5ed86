using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class SandManCombatMessage : PresentationMessageBase
    {
        public Vector3 TargetPosition;
        public CombatPresentationData Data;        
    }
    
    /// <summary>
    /// Uses melee behaviour unchanged from its base class.
    /// </summary>
    public class SandManCombatLeaderShot : MeleeCombatShotBase
    {  
    }
}
