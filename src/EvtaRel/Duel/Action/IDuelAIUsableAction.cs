/*
 * Actions usable by the AI expose IsSameAction for comparing against another action.
 */
namespace EvtaRel.Duel.Action
{
    public interface IDuelAIUsableAction
    {
        bool IsSameAction(IDuelAIUsableAction action);
    }
}
