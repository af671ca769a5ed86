using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
#if BUILD_CLIENT
using Melvezo;
using Client;
#endif

namespace EvtaRel.Duel
{
	/// <summary>
	/// 컨디션 팩토리
	/// </summary>
	public static class ConditionFactory
	{
		/// <summary>
		/// 컨디션 클래스를 만든다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Condition Create(Duel duel, int sourceId, int conditionId, TargetInfo targetInfo, Dictionary<string, string> parameters)
		{
            int? duration = null;
            if (parameters.ContainsKey(ParamType.Duration.ToString()))
            {
                duration = int.Parse(parameters[ParamType.Duration.ToString()]);
                if (duration == 0)
                    duration = null;
            }

            Character character = duel.Battlefield.FindCharacter((int)targetInfo.CharacterId);
            string conditionName = parameters[ParamType.Condition.ToString()];
            switch (conditionName)
            {
                case "KnockoutEnhanceCondition":
                    var increaseAmount = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
                    var stack = duel.FindCardDesc(character.CardId).KnockoutCount;
                    return new StackEnhanceCondition(sourceId,conditionId,increaseAmount,stack);
				case "Shield":
					return new ShieldCondition(sourceId, conditionId, duration);
				case "Bleeding":
                    if (character.GetHp() <= 0)
                        return null;
					var damage = int.Parse(parameters[ParamType.Damage.ToString()]);
					return new BleedingCondition(sourceId, conditionId, damage);
				case "AttackEnhance":
					var addAttack = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
					return new AttackEnhanceCondition(sourceId, conditionId, duration, addAttack, true);
				case "AttackEnhanceByMagnification":
                    var attackMagnification = decimal.Parse(parameters[ParamType.Magnification.ToString()]);
					int addAttackByMagnification = 
						DuelCalculator.MultiplyDecimal(character.GetAttack(), attackMagnification) - 
						character.GetAttack();
					return new AttackEnhanceCondition(sourceId, conditionId, duration, addAttackByMagnification, true);
				case "HpEnhance":
					var addHp = int.Parse(parameters[ParamType.HpEnhance.ToString()]);
					return new HpEnhanceCondition(sourceId, conditionId, addHp, null);
				case "HpEnhanceByMagnification":
                    var hpMagnification = decimal.Parse(parameters[ParamType.Magnification.ToString()]);
					int addHpByMagnification =
						DuelCalculator.MultiplyDecimal(character.GetHp(), hpMagnification) - 
						character.GetHp();
					return new HpEnhanceCondition(sourceId, conditionId, addHpByMagnification, duration);
				case "CanNotMoveCondition":
					return new CanNotMoveCondition(sourceId, conditionId, duration);
			    case "AddAttackAndHpCondition":
			    {
			        var addAttack1 = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
			        var addHp1 = int.Parse(parameters[ParamType.HpEnhance.ToString()]);
			        return new AddAttackAndHpCondition(sourceId, conditionId, addAttack1, addHp1, true);
			    }
			    case "AddAttackAndHpOverTimeCondition":
			    {
			        var addAttack1 = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
			        var addHp1 = int.Parse(parameters[ParamType.HpEnhance.ToString()]);
			        return new AddAttackAndHpOverTimeCondition(sourceId, conditionId, addAttack1, addHp1, true);
			    }
				case "Rage":
			    {
			        var increaseAmount3 = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
			        var rageCondition = new RageCondition(sourceId, conditionId, increaseAmount3);
			        return rageCondition;
			    }
			    case "Weakness":
			    {
			        var percent = int.Parse(parameters[ParamType.Percent.ToString()]);
			        var attack = int.Parse(parameters[ParamType.Attack.ToString()]);
			        var weaknessCondition = new WeaknessCondition(sourceId, conditionId, percent, attack);
			        return weaknessCondition;
			    }
                case "RecruitEnhanceCondition":
			        {
			            var increaseAmount2 = int.Parse(parameters[ParamType.AttackEnhance.ToString()]);
			            var stack2 = duel.FindCardDesc(character.CardId).RecruitCount;
			            return new StackEnhanceCondition(sourceId, conditionId, increaseAmount2,stack2);
			        }
                case "MirrorImageCondition":
			        return new MirrorImageCondition(sourceId, conditionId);
				case "ProcessTurnCondition":
			        {
			            var startTurn = duel.Turn;
			            return new ProcessTurnCondition(sourceId, conditionId, startTurn);
			        }
			    case "EnhanceByLockedSlotCount":
			    {
			        var lockedSlotCount = duel.Battlefield.GetSlots().Values.Count(slot => slot.IsLocked());
			        var addHp2 = int.Parse(parameters[ParamType.HpEnhance.ToString()])* lockedSlotCount;
			        var addAttack2 = int.Parse(parameters[ParamType.AttackEnhance.ToString()])* lockedSlotCount;
			        return new AddAttackAndHpCondition(sourceId, conditionId, addAttack2, addHp2, true);
			    }
			    case "BattleLineTauntCondition":
			        return new BattleLineTauntCondition(sourceId, conditionId);
			    case "ResourceStackCondition":
			    {
			        var count = int.Parse(parameters[ParamType.Count.ToString()]);
			        return new ResourceStackCondition(sourceId, conditionId, count);
			    }
			    case "DiscardMark":
			    {
			        var player = parameters[ParamType.TargetPlayer.ToString()];
			        var cardCount = 0;
			        switch (player)
			        {
			            case "My":
			            {
			                var p = duel.GetPlayer(character.Controller);
			                cardCount = p.GetFlagCount(PlayerFlag.DiscardCard);
			                break;
			            }
			            case "Opponent":
			            {
			                var p = duel.GetPlayer(character.Controller.GetOppositePlayerNo());
			                cardCount = p.GetFlagCount(PlayerFlag.DiscardCard);
			                break;
			            }
			            case "Both":
			            {
			                var p = duel.GetPlayer(character.Controller);
			                var op = duel.GetPlayer(character.Controller.GetOppositePlayerNo());

			                cardCount = p.GetFlagCount(PlayerFlag.DiscardCard) + op.GetFlagCount(PlayerFlag.DiscardCard);
			                break;
			            }
			        }
			        return new DiscardMarkCondition(sourceId, conditionId, player, cardCount);
			    }
                case "KnockoutMark":
                {
			        var player = parameters[ParamType.TargetPlayer.ToString()];
			        var cardCount = 0;
			        switch (player)
			        {
			            case "My":
			            {
			                var p = duel.GetPlayer(character.Controller);
			                cardCount = p.GetFlagCount(PlayerFlag.Knockouted);
			                break;
			            }
			            case "Opponent":
			            {
			                var p = duel.GetPlayer(character.Controller.GetOppositePlayerNo());
			                cardCount = p.GetFlagCount(PlayerFlag.Knockouted);
			                break;
			            }
			            case "Both":
			            {
			                var p = duel.GetPlayer(character.Controller);
			                var op = duel.GetPlayer(character.Controller.GetOppositePlayerNo());

			                cardCount = p.GetFlagCount(PlayerFlag.Knockouted) + op.GetFlagCount(PlayerFlag.Knockouted);
			                break;
			            }
			        }
			        return new KnockoutMarkCondiiton(sourceId, conditionId, player, cardCount);
			    }
				case "UseEventCard":
					{
						var targetPlayerList = new List<PlayerNo>();
						switch (parameters[ParamType.TargetPlayer.ToString()])
						{
							case "My":
								targetPlayerList.Add(character.Controller);
								break;
							case "Opponent":
								targetPlayerList.Add(character.Controller.GetOppositePlayerNo());
								break;
							case "Both":
								targetPlayerList.Add(character.Controller);
								targetPlayerList.Add(character.Controller.GetOppositePlayerNo());
								break;
						}
						return new UseEventCardCondition(sourceId, conditionId, targetPlayerList);
					}
				case "DamageSaveCondition":
					return new DamageSaveCondition(sourceId, conditionId);
				case "ActionCardTauntCondition":
					{
						var targetPlayerList = new List<PlayerNo>();
						switch (parameters[ParamType.TargetPlayer.ToString()])
						{
							case "My":
								targetPlayerList.Add(character.Controller);
								break;
							case "Opponent":
								targetPlayerList.Add(character.Controller.GetOppositePlayerNo());
								break;
							case "Both":
								targetPlayerList.Add(character.Controller);
								targetPlayerList.Add(character.Controller.GetOppositePlayerNo());
								break;
						}
						return new ActionCardTauntCondition(sourceId,conditionId,targetPlayerList);
					}
                case "YmirLeaderSkillCondition":
                    return new YmirLeaderSkillCondition(sourceId,conditionId, duration);
				case "SplitCondition":
					return new SplitCondition(sourceId, conditionId);
				case "PoisonCondition":
					return new PoisonCondition(sourceId, conditionId, duration);
				case "ExileAfterKnockoutCondition":
					return new ExileAfterKnockoutCondition(sourceId, conditionId);
				case "BlockAttackCondition":
					{
						var attackedType = Melvezo.EnumEx.Parse<AttackedType>(parameters[ParamType.AttackedType.ToString()]);
						var player = parameters[ParamType.TargetPlayer.ToString()];
						var value = int.Parse(parameters[ParamType.Percent.ToString()]);
						return new BlockAttackCondition(sourceId, conditionId, attackedType, player, value);
					}
				case "ImmortalWhileNotChargedCondition":
					return new ImmortalWhileNotChargedCondition(sourceId, conditionId);
                case "ArmadilloCondition":
                    return new ArmadilloCondition(sourceId, conditionId);
				case "ReflectionCondition":
					{
						var attackedType = Melvezo.EnumEx.Parse<AttackedType>(parameters[ParamType.AttackedType.ToString()]);
						var damageMagnification = int.Parse(parameters[ParamType.Magnification.ToString()]);
						var targetPlayer = parameters[ParamType.TargetPlayer.ToString()];
						var reflectTargetType = parameters[ParamType.ReflectTargetType.ToString()];
						var reflectionCondition = new ReflectionCondition(sourceId, conditionId, attackedType, damageMagnification, targetPlayer, reflectTargetType);
						return reflectionCondition;
					}
				case "MoveMarkCondition":
                    return new MoveMarkCondition(sourceId, conditionId, 0);
			}
			
			return null;
		}

		/// <summary>
		/// 컨디션 설정 이벤트를 만든다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> CreateSetConditionExecution(Duel duel, int targetCardId, Condition condition)
		{
			var executionList = new List<IExecution>();
			executionList.Add(new SetCondition(targetCardId, condition));
			executionList.AddRange(condition.ProcessAddCondition(duel, targetCardId));
			return executionList;
		}

		/// <summary>
		/// 컨디션 해제 실행을 만든다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> CreateRemoveConditionExecution(Duel duel, int targetCardId, Condition condition)
		{
			var executionList = new List<IExecution>();
			executionList.AddRange(condition.ProcessRemoveCondition(duel, targetCardId));
			executionList.Add(new RemoveCondition(targetCardId, condition.ConditionId));
			return executionList;
		}

        /// <summary>
        /// 컨디션 트리거를 만든다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ConditionTriggerExecution CreateConditionTriggerExecution(Duel duel, int sourceCardId, int conditionId, int targetCharacterId, ConditionStatus status)
        {
            return CreateConditionTriggerExecution(duel, sourceCardId, conditionId, status, () =>
            {
                List<TargetInfo> target = new List<TargetInfo>();
                Slot targetSlot = duel.Battlefield.FindSlot(targetCharacterId);
                if (targetSlot != null)
                    target.Add(TargetInfo.ConvertSlotToTargetInfo(targetSlot));
                return target;
            });
        }

		/// <summary>
		/// 리더스킬 컨디션 트리거를 만든다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ConditionTriggerExecution CreateConditionTriggerExecution(Duel duel, string sourceLeaderName, int conditionId, int targetCharacterId, ConditionStatus status)
		{
			return CreateConditionTriggerExecution(sourceLeaderName, conditionId, status, () =>
			{
				List<TargetInfo> target = new List<TargetInfo>();
				Slot targetSlot = duel.Battlefield.FindSlot(targetCharacterId);
				if (targetSlot != null)
					target.Add(TargetInfo.ConvertSlotToTargetInfo(targetSlot));
				return target;
			});
		}

        /// <summary>
        /// 컨디션 트리거를 만든다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ConditionTriggerExecution CreateConditionTriggerExecution(Duel duel, int sourceCardId, int conditionId, PlayerNo targetPlayer, ConditionStatus status)
        {
            return CreateConditionTriggerExecution(duel, sourceCardId, conditionId, status, () => {
                List<TargetInfo> target = new List<TargetInfo>();
                target.Add(new TargetInfo(targetPlayer, null, null, "Leader"));
                return target;
            });
		}

        /// <summary>
        /// 컨디션 트리거를 만낟.
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ConditionTriggerExecution CreateConditionTriggerExecution(Duel duel, int sourceCardId, int conditionId, SlotEnum slotEnum, ConditionStatus status)
		{
			return CreateConditionTriggerExecution(duel, sourceCardId, conditionId, status, () =>
			{
				var slot = duel.Battlefield.GetSlot(slotEnum);
				var target = new List<TargetInfo>();
				target.Add(new TargetInfo(TargetInfo.Type.Slot, slot.PlayerNo, slot.SlotEnum, null, null));
				return target;
			});
		}


        /// <summary>
        /// commonCode 영웅
        /// LEADERSKILL
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ConditionTriggerExecution CreateConditionTriggerExecution(Duel duel, int sourceCardId, int conditionId, ConditionStatus status, System.Func<List<TargetInfo>> targetFunc)
        {
            string sourceLeaderName = duel.FindCardDesc(sourceCardId)?.Name;
            var target = targetFunc();
            return new ConditionTriggerExecution(sourceCardId, conditionId, sourceLeaderName, target, status);
        }


        /// <summary>
        /// commonCode 영웅
        /// LEADERSKILL
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ConditionTriggerExecution CreateConditionTriggerExecution(string sourceLeaderName, int conditionId, ConditionStatus status, System.Func<List<TargetInfo>> targetFunc)
        {
            var target = targetFunc();
            return new ConditionTriggerExecution(-1, conditionId, sourceLeaderName, target, status);
        }
	}
}
