/*
 * A debug-only, non-PvP script that runs a normal all-out attack for a player. Validate adds a
 * rule that at least three slots match. Process delegates entirely to AllOutAttackAction.
 */
using Melvezo;

namespace EvtaRel.Duel.Action
{
    public class AllOutAttackScript : DuelActionBase
    {
        public AllOutAttackScript(PlayerNo playerNo) : base(playerNo) { }

        public override bool Validate(global::EvtaRel.Duel.Duel duel)
        {
            if (duel.IsDebugUsable == false)
                return false;

            if (DuelTypeExtMethod.IsPvp(duel.DuelType)) //멀티는 상대방 필드 정보를 간접적으로 획득 가능한 스크립트이므로, 디버그 스크립트를 금지합니다.
                return false;

            System.Collections.Generic.HashSet<Slot> slotSet = DuelCalculator.GetMatchedSlots(duel, playerNo, true, true, true);
            // Fewer than three slots from GetMatchedSlots rejects the script, so Process only runs
            // with at least three.
            if (slotSet.Count < 3)
                return false;

            return true;
        }

        public override System.Collections.Generic.List<Execution.IExecution> Process(global::EvtaRel.Duel.Duel duel)
        {
            // Returns exactly the executions a regular all-out attack would produce for this
            // player.
            return new AllOutAttackAction(this.playerNo).Process(duel);
        }
    }
}
