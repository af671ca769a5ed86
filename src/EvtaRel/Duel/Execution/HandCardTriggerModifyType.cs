/*
 * Ways to modify a hand card's trigger: Silence at 0 or Disposable at 1.
 */
namespace EvtaRel.Duel.Execution
{
    public enum HandCardTriggerModifyType
    {
        Silence,
        Disposable,
    }
}
