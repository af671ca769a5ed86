namespace EvtaRel.Duel.Action
{
    using EvtaRel.Duel.Execution;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class ConsumeResourceScript : DuelActionBase
    {
        [JsonProperty]
        private readonly int consumeResourceCount;

        public ConsumeResourceScript(PlayerNo playerNo, int consumeResourceCount) : base(playerNo)
        {
            this.consumeResourceCount = consumeResourceCount;
        }

        /// <summary>
        /// Checking resources here keeps the later subtraction from going below zero.
        /// </summary>
        public override bool Validate(Duel duel)
        {
            var player = duel.GetPlayer(this.playerNo);
            // A player with fewer resources than the cost fails, even when the count is exactly
            // one short.
            if (player.ResourceCount < this.consumeResourceCount)
            {
                return false;
            }

            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            var player = duel.GetPlayer(this.playerNo);

            // Example: with 5 resources and a cost of 3, the new count is 2, and the cost of 3 is
            // passed on as well.
            var newResourceCount = player.ResourceCount - this.consumeResourceCount;
            executions.Add(new SetPlayerResourceCount(this.playerNo, newResourceCount, this.consumeResourceCount, -1));
            return executions;
        }
    }
}
