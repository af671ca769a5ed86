/*
 * One result step, applied to a duel by Execute, with a settable extra delay.
 */
namespace EvtaRel.Duel.Execution
{
    public interface IExecution
    {
        void Execute(Duel duel);
        float AdditionalDelay { get; set; }
    }
}
