/*
 * Duel objective contract: Update checks a duel, SetBase sets the owner, progress format, required
 * value and turn, and the remaining members report state.
 */
namespace EvtaRel.Duel.Objective
{
    public interface IObjective
    {
        bool Update(Duel duel);
        bool IsCompleted();
        bool IsEndWave();
        string GetProgress();
        int GetRequired();
        void SetSkip();
        void SetBase(PlayerNo playerNo_, string progressFormat_, int requiredValue_, int requiredTurn_, bool needUpdateRequired_);

        bool IsReverseSubQuest();
    }
}
