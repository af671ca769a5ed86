/*
 * Reports how many character slots a player holds on the battlefield as the objective's current
 * value, reading it fresh from the battlefield on each calculation rather than from wave records.
 */
using System.Diagnostics;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Objective
{
    internal class FieldCharacterCount : GreaterObjectiveBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PlayerNo playerNo;

        /// <summary>
        /// Leaves PlayerNo at its default until SetBase or deserialization assigns it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FieldCharacterCount()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FieldCharacterCount(PlayerNo playerNo, string progressFormat, int required) : base(progressFormat, required)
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
        public override void SetBase(PlayerNo playerNo, string progressFormat, int requiredValue, int requiredTurn, bool needUpdateRequired_ = false)
        {
            base.SetBase(playerNo, progressFormat, requiredValue, requiredTurn);
            // The base receives playerNo as well, but CalcCurrentValue reads this class's own
            // field, so it must be stored here too.
            this.PlayerNo = playerNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CalcCurrentValue(Duel duel)
        {
            return duel.Battlefield.GetCharacterSlots(this.PlayerNo).Count;
        }
    }
}
