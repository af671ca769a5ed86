/*
 * Builds combat shot objects for duel combat results. Each CreateShot overload turns the attacker
 * and defender results into CombatTargetData and picks a CombatPresentationData record from the
 * card repository. It stores all three in protected fields and then calls a registered shot method
 * chosen by the record's FunctionName. Shot methods take no arguments and read those fields
 * instead; they are collected once in the constructor by reflection. Low graphics quality, a
 * missing record or an unknown function name each fall back to a default, and a shot method that
 * throws is logged and replaced by the default character shot.
 */
using ZenviRen.Data;
using System;
using System.Collections.Generic;
using System.Reflection;
using Module = Melvezo.Module;
using System.Runtime.CompilerServices;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class CombatShotFactoryBase : Module
    {
        [Injection] protected BattlefieldModule BattlefieldModule;
        [Injection] protected DuelSceneMainModule DuelSceneMainModule;
        [Injection] protected MyPlayerHandModule MyPlayerHandModule;

        /// <summary>
        /// Maps a method name to a delegate bound to this instance; it is filled only in the
        /// constructor, so later lookups never change it.
        /// </summary>
        private readonly Dictionary<string, Func<CombatShotBase>> combatMethodPool = new Dictionary<string, Func<CombatShotBase>>();
        /// <summary>
        /// Query for the NoFX graphics setting, run again by IsLowQuality on every presentation
        /// lookup.
        /// </summary>
        private readonly GraphicsConfigModule.GraphicsConfigQuery graphicsConfigQuery = new GraphicsConfigModule.GraphicsConfigQuery { ConfigType = GraphicsConfigModule.ConfigType.NoFX };

        public CombatShotFactoryBase()
        {
            // The factory's own [Shot] methods are registered under their names (see CombatShotFactoryInformation).
            foreach (var method in GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                if (method.GetAttribute<ShotAttribute>(false) != null)
                    combatMethodPool[method.Name] = (Func<CombatShotBase>)Delegate.CreateDelegate(typeof(Func<CombatShotBase>), this, method);
        }
        
        /// <summary>
        /// Inputs of the shot being built; CreateShot sets them just before Invoke and each later
        /// call overwrites them.
        /// </summary>
        protected CombatPresentationData Data;
        protected CombatTargetData Attacker;
        protected CombatTargetData Defender;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CombatShotBase CreateShot(CombatPerSlotCharacterResult combatResult)
        {
            CombatTargetData combatAttackerData = CreateCombatTargetData(combatResult.Attacker);
            CombatTargetData combatDefenderData = CreateCombatTargetData(combatResult.Defender);
            // The presentation is chosen only from the attacker's name, so the defender never
            // affects which shot is built.
            var combatPresentationData = GetCombatPresData(combatAttackerData.Name, CombatDataType.Character);
            
            return CreateShot(combatAttackerData, combatDefenderData, combatPresentationData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CombatShotBase CreateShot(CombatPerSlotLeaderResult combatResult, bool isFinalAttack)
        {
            CombatTargetData combatAttackerData = CreateCombatTargetData(combatResult.Attacker);
            // The defender here is the leader of DefenderPlayerNo rather than a slot, paired with
            // the leader result.
            CombatTargetData combatDefenderData = CreateCombatTargetData(combatResult.LeaderResult, combatResult.DefenderPlayerNo);
            var combatPresentationData = GetCombatPresData(combatAttackerData.Name, CombatDataType.Leader);
            
            return CreateShot(combatAttackerData, combatDefenderData, combatPresentationData).SetFinalAttackFlag(isFinalAttack);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CombatShotBase CreateShot(CombatTargetData attacker, CombatTargetData defender, CombatPresentationData data)
        {
            // These assignments must come before Invoke, because the selected shot method takes no
            // arguments and reads the fields.
            Data = data;
            Attacker = attacker;
            Defender = defender;
            return Invoke();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private CombatShotBase Invoke()
        {
            try
            {
                // Unknown names are already mapped to "Default"; if no "Default" entry exists the
                // lookup throws KeyNotFoundException, which is caught below like any failure from
                // the shot method itself.
                return GetMethod(Data).Invoke();                
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // The fallback runs outside the try, so an exception from it reaches the caller;
                // Data still holds the original record, while Attacker and Defender are reused.
                return InvokeDefault();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private CombatShotBase InvokeDefault()
        {
            // Always the character default, even when the failing shot was for a leader.
            var defaultCombatData = GetDefaultCombatData(CombatDataType.Character);
            var func = GetMethod(defaultCombatData);
            return func();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private CombatTargetData CreateCombatTargetData(CombatCharacterResult result)
        {
            var slot = BattlefieldModule.GetSlot(result.SlotEnum);
            return new CombatTargetData(slot, result);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private CombatTargetData CreateCombatTargetData(CombatLeaderResult result, PlayerNo defenerPlayerNo)
        {
            var leader = BattlefieldModule.GetLeader(defenerPlayerNo);
            return new CombatTargetData(leader, result);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CombatPresentationData GetCombatPresData(string attackerName, CombatDataType type)
        {
            string presentationName;

            // In low quality mode the card's own presentation is skipped; for example, a Leader
            // request returns the "DefaultLeader" record.
            if (IsLowQuality()) return GetDefaultCombatData(type);
            else presentationName = GetCombatName(attackerName, type);

            // A presentation name with no record falls back to the default for the same kind.
            return GetData(presentationName) ?? GetDefaultCombatData(type);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CombatPresentationData GetDefaultCombatData(CombatDataType type)
        {
            // Any kind other than Character maps to "DefaultLeader".
            var name = type == CombatDataType.Character ? "DefaultCharacter" : "DefaultLeader";
            return GetData(name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CombatPresentationData GetData(string presName)
        {
            return DB.CardDataRepository.GetCombatPresentationData(presName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCombatName(string attackerName, CombatDataType type)
        {
            var cardData = GetCardPresData(attackerName);
            return type == CombatDataType.Character ? cardData.CombatData.CombatCharacterPresName : cardData.CombatData.CombatLeaderPresName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private CardPresentationData GetCardPresData(string cardName)
        {
            return DB.CardDataRepository.GetCardPresentationData(cardName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRegisteredFunction(string functionName)
        {
            return combatMethodPool.ContainsKey(functionName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Func<CombatShotBase> GetMethod(CombatPresentationData data)
        {
            var functionName = GetFunctionName(data);
            return combatMethodPool[functionName];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFunctionName(CombatPresentationData data)
        {
            var functionName = data.FunctionName;
            // For example, a record whose FunctionName is "Slash" with no method of that name
            // registered resolves to "Default"; the match is exact and case-sensitive.
            return IsRegisteredFunction(functionName) ? functionName : "Default";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsLowQuality()
        {
            // Both conditions must hold: the query must succeed and the value must equal "True"
            // exactly, so "true" or a failed query counts as normal quality.
            return graphicsConfigQuery.Query() && graphicsConfigQuery.ConfigValue.Value == "True";
        }
    }
}
