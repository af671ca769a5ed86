/*
 * Serializable record of a line attack by one player, with its per-slot combat results, attacker
 * names, leader and HP flags, and which line directions were hit. Applying it adds a LineAttack
 * record for the player, keyed by the hit directions, and stores the last attacker's name on the
 * duel.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
namespace EvtaRel.Duel.Execution {
    internal class AllOutAttack : ExecutionBase {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;
        [JsonProperty]
        public readonly List<CombatPerSlotLeaderResult> CombatPerSlotResults;
        [JsonProperty]
        public readonly List<string> CharacterNameList;
        [JsonProperty]
        public readonly bool LeaderDead;
        [JsonProperty]
        public readonly bool IsAttackPlayerFullHp;
        [JsonProperty]
        public readonly bool PlayPresentation;
        [JsonProperty]
        public readonly bool Horizontal;
        [JsonProperty]
        public readonly bool Vertical;
        [JsonProperty]
        public readonly bool Diagonal;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AllOutAttack(
            PlayerNo playerNo,
            List<CombatPerSlotLeaderResult> combatPerSlotResults,
            List<string> characterNameList,
            bool leaderDead,
            bool isAttackPlayerFullHp,
            bool playPresentation,
            bool horizontal,
            bool vertical,
            bool diagonal) {
            this.PlayerNo = playerNo;
            this.CombatPerSlotResults = combatPerSlotResults;
            this.CharacterNameList = characterNameList;
            this.LeaderDead = leaderDead;
            this.IsAttackPlayerFullHp = isAttackPlayerFullHp;
            this.PlayPresentation = playPresentation;
            this.Horizontal = horizontal;
            this.Vertical = vertical;
            this.Diagonal = diagonal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel) {
            // Joins the set direction flags with commas in a fixed order (Vertical, Horizontal,
            // Diagonal). For example, Vertical and Diagonal give "Vertical,Diagonal", and no flags
            // give an empty key.
            string targetStr = string.Empty;
            if (Vertical) {
                if (targetStr.Length > 0) {
                    targetStr += ",";
                }
                targetStr += "Vertical";
            }
            if (Horizontal) {
                if (targetStr.Length > 0) {
                    targetStr += ",";
                }
                targetStr += "Horizontal";
            }
            if (Diagonal) {
                if (targetStr.Length > 0) {
                    targetStr += ",";
                }
                targetStr += "Diagonal";
            }
            var player = duel.GetPlayer(this.PlayerNo);
            player.Records.Increase(ObjectiveType.LineAttack, targetStr);
            // CharacterNameList must not be empty, since Last() throws on an empty sequence; the
            // final name is taken as the attacker.
            duel.LastAttackerName = CharacterNameList.Last();
        }
    }
}
