using System;
using ZenviRen.Presentation;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Lives from construction until an all-out attack ends, answering pause queries for one card
    /// and running the callback when that card's line attack is interrupted.
    /// </summary>
    public class BattleLineAttackInterruptHandler : DynamicHandlerBase
    {
        public int CardID { get; private set; }
        public float InterruptDuration { get; private set; }

        private readonly InterruptTiming interruptTiming;
        private readonly Action onAttack;

        public BattleLineAttackInterruptHandler(int cardID, Action onAttack, float interruptDuration, InterruptTiming interruptTiming)
        {
            CardID = cardID;
            this.onAttack = onAttack;
            InterruptDuration = interruptDuration;
            this.interruptTiming = interruptTiming;
        }

        /// <summary>
        /// Count is 1-based; an unknown timing never matches, so no pause is requested.
        /// </summary>
        public bool IsAttackTiming(int count, int totalCount)
        {
            switch (interruptTiming)
            {
                case InterruptTiming.FirstAttack:
                    return count == 1;
                case InterruptTiming.SecondAttack:
                    return count == 2;
                case InterruptTiming.LastAttack:
                    return count == totalCount;
            }

            return false;
        }

        [Handler]
        private bool OnHandle(BattleLineAttackInterruptQuery query)
        {
            if (query.CardID != CardID)
            {
                return false;
            }

            // Writing the duration into the query and returning true is what asks the attack to
            // pause on this hit.
            if (IsAttackTiming(query.AttackCount, query.TotalAttckCount))
            {
                query.InterruptDuration = InterruptDuration;
                return true;
            }

            return false;
        }

        [Handler]
        private void OnHandle(BattleLineAttackInterruptMessage msg)
        {
            if (msg.CardID == CardID)
            {
                onAttack();
            }
        }

        [Handler]
        private void OnHandle(AllOutAttackEndMessage msg)
        {
            Destroy();
        }
    }
}
