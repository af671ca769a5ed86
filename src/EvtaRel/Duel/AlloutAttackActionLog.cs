/*
 * Logs an all-out attack: the base log keeps the turn and AlloutAttack type tag, while this record
 * keeps the damage and the ids of the cards involved.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace EvtaRel.Duel
{
    public class AlloutAttackActionLog : ActionLogBase
    {
        [JsonProperty]
        public readonly List<int> CardIdList;

        [JsonProperty]
        public int Damage;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AlloutAttackActionLog(int turn, int damage, List<int> cardIdList) : base(ActionLogType.AlloutAttack, turn)
        {
            // The caller's list is stored itself, not copied, so later changes to it show in the
            // log.
            CardIdList = cardIdList;
            Damage = damage;
        }
    }
}
