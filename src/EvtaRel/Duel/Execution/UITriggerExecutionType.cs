/*
 * Which UI aspect a trigger execution updates: cost, trigger or card availability.
 */
namespace EvtaRel.Duel.Execution
{
    public enum UITriggerExecutionType
    {
        Cost,
        Trigger,
        CardAvailable,
    }
}
