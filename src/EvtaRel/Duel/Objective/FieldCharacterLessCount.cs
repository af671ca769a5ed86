/*
 * Uses the number of character slots a player holds on the battlefield as its current value, with
 * LessObjectiveBase as its base.
 */
using System.Diagnostics;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Objective
{
    internal class FieldCharacterLessCount : LessObjectiveBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PlayerNo playerNo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FieldCharacterLessCount(PlayerNo playerNo, string progressFormat, int required) : base(progressFormat, required, false)
        {
            this.PlayerNo = playerNo;
        }

        [JsonProperty]
        public PlayerNo PlayerNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return playerNo; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { playerNo = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CalcCurrentValue(Duel duel)
        {
            return duel.Battlefield.GetCharacterSlots(this.PlayerNo).Count;
        }

        /// <summary>
        /// The required value ignores the duel and is whatever Required holds, e.g. 2 stays 2
        /// however many characters are on the board.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CalcRequiredValue(Duel duel)
        {
            return this.Required;
        }
    }
}
