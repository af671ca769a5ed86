/*
 * Marks that a battle-line attack occurred for one player by setting the BattleLineAttackOccurred
 * flag on that player when executed.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class PostBattlelineAttack : ExecutionBase
    {
        /// <summary>
        /// The field is private, but JsonProperty still lets Json.NET write and read it.
        /// </summary>
        [JsonProperty]
        private PlayerNo playerNo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public PostBattlelineAttack(PlayerNo playerNo)
        {
            this.playerNo = playerNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(this.playerNo);
            player.SetFlag(PlayerFlag.BattleLineAttackOccurred);
        }
    }
}
