using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The transform of the character in slotEnum, as the trigger transform does it.
    /// </summary>
    public class TransformCharacterShot : PresentationShotBase
    {
        public TransformCharacterShot(int targetCharacterId, CardDesc transformCard, int attack, int modifiedAttack, int hp, int modifiedHp, SlotEnum slotEnum)
        {
            var slot = Melvezo.GameSystem.FindModule<BattlefieldModule>().GetSlot(slotEnum);
            Append(new TransformCharacterTriggerShot(slot, transformCard, attack, modifiedAttack, hp, modifiedHp));
        }
    }
}
