/*
 * Common base for duel actions: it holds the requesting player, set once at construction, and
 * leaves Validate and Process to each subclass.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    using Execution;

    public abstract class DuelActionBase : IDuelAction
    {
        public PlayerNo playerNo { get; private set; }

        public abstract List<IExecution> Process(Duel duel);
        public abstract bool Validate(Duel duel);


		protected DuelActionBase(PlayerNo playerNo)
		{
			this.playerNo = playerNo;
		}
    }
}
