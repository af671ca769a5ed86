/*
 * Script-only action that, outside PvP duels, sets or clears one player flag on a target player
 * who may differ from the acting player. It returns exactly one execution: SetPlayerFlag when
 * value is true, UnsetPlayerFlag when it is false.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class SetPlayerFlagScript : DuelActionBase
    {
        /// <summary>
        /// The player whose flag changes; the base playerNo identifies the issuer and is not used
        /// in Process.
        /// </summary>
        [JsonProperty]
        private readonly PlayerNo targetPlayerNo;
        
        [JsonProperty]
        private readonly PlayerFlag flag;

        [JsonProperty]
        private readonly bool value;
        public SetPlayerFlagScript(PlayerNo playerNo, PlayerNo targetPlayerNo, PlayerFlag flag, bool value) : base(playerNo) { this.targetPlayerNo = targetPlayerNo; this.flag = flag; this.value = value; }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executionList = new List<IExecution>();
            
            if (value)
            {
                executionList.Add(new EvtaRel.Duel.Execution.SetPlayerFlag(targetPlayerNo, flag));
            }
            else
            {
                executionList.Add(new EvtaRel.Duel.Execution.UnsetPlayerFlag(targetPlayerNo, flag));                
            }

            return executionList;
        }
    }
}
