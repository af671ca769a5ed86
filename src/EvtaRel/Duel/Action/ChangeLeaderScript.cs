namespace EvtaRel.Duel.Action
{
    using EvtaRel.Duel.Execution;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// 更換某玩家的Leader
    /// </summary>
    public class ChangeLeaderScript : DuelActionBase
    {
        [JsonProperty]
        private readonly string leaderName;

        [JsonProperty]
        private readonly bool leaderSkillUsable;

        /// <summary>
        /// These parameters are passed on unchanged to the leader factory and may be null.
        /// </summary>
        [JsonProperty]
        private readonly Dictionary<string, string> paramters;

        [JsonProperty]
        public readonly bool hasShot;

        [JsonProperty]
        private readonly string leaderDescKey;

        /// <summary>
        /// Every parameter after leaderName is optional, so a script may give only the player and
        /// the leader name.
        /// </summary>
        public ChangeLeaderScript(PlayerNo playerNo, string leaderName, bool leaderSkillUsable = true, Dictionary<string, string> paramters = null, bool hasShot = false, string leaderDescKey = "") : base(playerNo)
        {
            this.leaderName = leaderName;
            this.leaderSkillUsable = leaderSkillUsable;
            this.paramters = paramters;
            this.hasShot = hasShot;
            this.leaderDescKey = leaderDescKey;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            // The leader is built here from its name; the 0 and null arguments stay fixed for
            // every scripted change.
            var newLeader = LeaderFactory.CreateLeader(this.leaderName, 0, this.leaderSkillUsable, null, this.paramters);

            var executions = new List<IExecution>();

            // The name and description key go along with the built leader so the client can show
            // the new leader without building it again.
            executions.Add(new ChangeLeader(this.playerNo, this.leaderName, newLeader, this.hasShot, this.leaderDescKey));

            return executions;
        }
    }
}
