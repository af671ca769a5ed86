/*
 * Holds the roguelike player's HP, deck and collected power-ups, and turns the power-ups into
 * effects. Power-ups are kept one per type family. Adding one re-runs ProcessPowerUp, which keeps
 * the power-ups whose condition holds and gathers their powers. Every held power-up can then chain
 * over that list, and each power is applied to the RoguelikeModule. IsRevisable and IsRecoverable
 * report whether particular power-up types are held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using UnityEngine;

using Melvezo;
using IxmeZa;

using EvtaRel;
using EvtaRel.Data;

namespace ZenviRen.Roguelike
{
    /// <summary>
    /// Info of roguelike user status.
    /// </summary>
    public class RoguelikeUserStatus
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHp(int hp_) { this.Hp = Mathf.Min(hp_, MaxHp); }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] int hp;
        public int Hp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.hp; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { this.hp = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] int maxHp;
        public int MaxHp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.maxHp; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { this.maxHp = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] DeckInfo deckInfo;
        public DeckInfo DeckInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return deckInfo; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { this.deckInfo = value; }
        }

        /// <summary>
        /// List of power up that added to the player.
        /// </summary>
        List<PowerUpBase> powerUpList = new List<PowerUpBase>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceCard(CardInfo from, CardInfo to)
        {
            this.DeckInfo.Cards.Replace(from, to);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceCard(int fromIndex, string toCardName)
        {
            // Overwrites the slot with a new card of count 1. An index outside the card list
            // throws ArgumentOutOfRangeException.
            DeckInfo.Cards[fromIndex] = new CardInfo(toCardName, 1);
        }


        /// <summary>
        /// 같은 종류의 파워업이 있으면 교체하고, 없으면 추가.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPowerUp(PowerUpBase powerUp)
        {
            int i;
            for (i = 0; i < this.powerUpList.Count; ++i)
            {
                Type subType = this.powerUpList[i].GetType();
                // Matches when the new power-up's type is the held entry's type or derives from
                // it. A subclass replaces its base, but a base added after its subclass is
                // appended.
                if (false == subType.IsInstanceOfType(powerUp)) continue;

                this.powerUpList[i] = powerUp;
                break;
            }

            // i reaches Count only when no entry matched.
            if (i == this.powerUpList.Count) this.powerUpList.Add(powerUp);

            // A null DuelModule is passed, so CheckCondition receives null outside a duel.
            this.ProcessPowerUp(null);
        }

        /// <summary>
        /// Process power up that added to the player.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessPowerUp(DuelModule duelModule)
        {
            { // 전체 순서를 계산해서 호출.
                List<IPower> powerList = new List<IPower>();
                foreach (PowerUpBase p in this.powerUpList)
                {
                    if (false == p.CheckCondition(duelModule)) continue;
                    powerList.AddRange(p.CreatePowers());
                }

                this.ProcessPowers(new LinkedList<IPower>(powerList));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessPowers(params IPower[] powers) { this.ProcessPowers(new LinkedList<IPower>(powers)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessPowers(LinkedList<IPower> powerList)
        {
            // Chain takes the list by ref, so each held power-up, in list order, can edit or
            // replace it before any power runs. Powers passed to the params overload go through
            // the same chains.
            foreach (PowerUpBase p in powerUpList) p.Chain(ref powerList);
            {
                var module = GameSystem.FindModule<RoguelikeModule>();
                foreach (IPower p in powerList) p.Process(module);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsRevisable()
        {
            foreach (var p in powerUpList)
            {
                // Because `is` also matches subclasses, holding any PowerUp_C1 blocks deck
                // revision. IsRecoverable below works the same way for PowerUp_D.
                if ((p is PowerUp_C1)) return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsRecoverable()
        {
            foreach (var p in powerUpList)
            {
                if ((p is PowerUp_D) == true) return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetPowerUpListString()
        {
            StringBuilder builder = new StringBuilder();

            foreach (PowerUpBase powerUpBase in powerUpList)
            {
                builder.Append(powerUpBase.AliasName);
                builder.Append(", ");
            }

            // Drops the trailing ", "; with no power-ups the result is an empty string.
            return builder.Length == 0 ? string.Empty : builder.ToString(0, builder.Length - 2);
        }
    }
}
