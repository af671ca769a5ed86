/*
 * Holds one card's state during a duel and serialises it with Json.NET, since every field and
 * property carries JsonProperty. Both constructors funnel into the full one, which deserialisation
 * and Clone also use. The short constructor sets the controller to the owner, both counts to zero
 * and the available and trigger-usable flags to true. SetController changes the controller and
 * then asks the battlefield slot holding this card, if there is one, to refresh. Clone copies
 * every value into a new instance, but both cards refer to the same HandCardUIExecutions list
 * object.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace EvtaRel
{
    public class CardDesc : ICloneable
    {
        //게임상 카드의 이름
        [JsonProperty] public readonly string Name;
        [JsonProperty] public readonly int CardId;
        [JsonProperty] public int Level;
        [JsonProperty] public readonly PlayerNo Owner;
        [JsonProperty] public PlayerNo Controller { get; set; }
        [JsonProperty] public readonly bool IsToken;
        [JsonProperty] public int RecruitCount { get; set; }
        [JsonProperty] public int KnockoutCount { get; set; }
        [JsonProperty] public bool IsReplaced { get; set; }
        [JsonProperty] public bool IsCardAvailable { get; set; }
        [JsonProperty] public bool IsTriggerUsable { get; set; }
        [JsonProperty] public int CardCost { get; set; }
        [JsonProperty] public List<IExecution> HandCardUIExecutions;
        [JsonProperty] public bool IsVisible { get; set; }
        
        /// <summary>
        /// A new card of its owner, controlled by its owner, available and with its triggers usable.
        /// </summary>
        public CardDesc(string name, int cardId, int level, PlayerNo owner, int cardCost, bool isToken = false, bool isReplaced = false, bool isVisible = false)
            : this(name, cardId, level, owner, owner, isToken, isReplaced, 0, 0, true, true, isVisible, cardCost, new List<IExecution>()) { }

        /// <summary>
        /// Json.NET passes JSON values to this constructor by matching parameter names to property
        /// names without regard to case. That is the only way readonly members such as Name, Owner
        /// and IsToken get values on load, so renaming a parameter would leave its member at its
        /// default.
        /// </summary>
        [JsonConstructor]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardDesc(string name, int cardId, int level, PlayerNo owner, PlayerNo controller, bool isToken,
            bool isReplaced, int recruitCount, int knockoutCount, bool isCardAvailable, bool isTriggerUsable, bool isVisible,
            int cardCost, List<IExecution> handCardUIExecutions)
        {
            Name = name;
            CardId = cardId;
            Level = level;
            Owner = owner;
            Controller = controller;
            IsToken = isToken;
            IsReplaced = isReplaced;
            RecruitCount = recruitCount;
            KnockoutCount = knockoutCount;
            IsCardAvailable = isCardAvailable;
            IsTriggerUsable = isTriggerUsable;
            IsVisible = isVisible;
            CardCost = cardCost;
            HandCardUIExecutions = handCardUIExecutions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetController(Duel.Duel duel, PlayerNo controller)
        {
            Controller = controller;
            // The slot is looked up by CardId. When no slot is found, only Controller changes and
            // nothing is refreshed.
            var slot = duel.Battlefield.FindSlot(CardId);
            if (slot != null)
            {
                slot.UpdateCharacterChanged();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsAbleToReplace() // 교체를 할 수 있는지 인포가 판단함
        {
            // A card can be replaced only while it is available and has not been replaced yet. For
            // example, available true and replaced true gives false.
            return IsCardAvailable && !IsReplaced;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            // The list reference is passed as it is, so adding an execution to the clone's list
            // also shows up in the original's list.
            return new CardDesc(Name, CardId, Level, Owner, Controller, IsToken, IsReplaced, RecruitCount, KnockoutCount, IsCardAvailable, IsTriggerUsable, IsVisible, CardCost, HandCardUIExecutions);
        }
    }
}
