namespace EvtaRel.Duel.Action
{
    using EvtaRel.Duel.Execution;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// 更換對戰背景
    /// </summary>
    public class ChangeBackGoundImgScript : DuelActionBase
    {
        [JsonProperty]
        private readonly string bgName;

        /// <summary>
        /// The background change belongs to neither player, so the action is built for the neutral
        /// side.
        /// </summary>
        public ChangeBackGoundImgScript(string newBgName) : base(PlayerNo.Neutral)
        {
            this.bgName = newBgName;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            // Exactly one execution carries the new background name to the client.
            executions.Add(new ChangeBackGoundImg(this.bgName));
            return executions;
        }
    }
}
