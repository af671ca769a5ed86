/*
 * Whether a hand card's cost change adds to the cost or sets it.
 */
namespace EvtaRel.Duel.Execution
{
    public enum HandCardCostModifyType
    {
        Add,
        Set,
    }
}
