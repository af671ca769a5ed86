/*
 * Common base for executions, with a settable AdditionalDelay and an Execute that does nothing
 * unless overridden.
 */
using Newtonsoft.Json;
namespace EvtaRel.Duel.Execution
{
	public abstract class ExecutionBase : IExecution
	{
		public float AdditionalDelay { get; set; }
		public virtual void Execute(Duel duel) { }
	}
}
