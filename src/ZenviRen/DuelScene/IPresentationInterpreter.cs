/*
 * Contract that takes a list of executions and adds presentation for them.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public interface IPresentationInterpreter
	{
		void AddPresentation(List<IExecution> executions);
	}
}
