/*
 * Holds an action type and an optional card id, both fixed after construction, with Clone giving a
 * separate instance carrying the same two values.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    public class LastUsedAction : ICloneable
    {
        [JsonProperty]
        public LastUsedActionType ActionType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// Null when the constructor was given no card id.
        /// </summary>
        [JsonProperty]
        public int? UsedCardId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LastUsedAction(LastUsedActionType actionType, int? usedCardId = null)
        {
            ActionType = actionType;
            UsedCardId = usedCardId;
        }

        /// <summary>
        /// Both properties are set only in the constructor, so building a new instance from them
        /// copies the whole state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            return new LastUsedAction(ActionType, UsedCardId);
        }
    }
}
