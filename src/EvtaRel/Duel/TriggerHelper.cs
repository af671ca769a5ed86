/*
 * Static helpers that turn card effects into lists of IExecution objects. The effects covered are
 * damage, HP loss, recruiting, tokens, moves, resource gain, cosmic cubes, transforms and stat
 * boosts. Most methods only read the Duel they receive and return executions for the caller to
 * apply. ProcessDamageTrigger is an exception: it applies each target's executions to a cloned
 * duel, so later targets are computed against earlier results. Where a token id or condition id is
 * reserved, the list puts its RegisterTokenCard or RegisterConditionId ahead of the executions
 * that refer to that id. One static Random is shared; it seeds per-call generators and makes some
 * picks directly.
 */
namespace EvtaRel.Duel {
	using System;
	using System.Collections.Generic;
	using EvtaRel.Duel.Execution;

	public static class TriggerHelper {

		/// <summary>
		/// Shared generator. It seeds the per-call Random objects in the damage helpers and makes
		/// direct picks for hand discards, same-distance shuffling and random attack boosts.
		/// </summary>
		private static readonly Random RANDOM = new Random();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessDamage(Duel duel, int sourceId, List<TargetInfo> targets, int damage) {
			// The lambda ignores its arguments, so every target that survives blocking gets the
			// same value.
			return ProcessDamageTrigger(duel, sourceId, targets, (targetDuel, targetInfo) => damage);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessRandomDamage(Duel duel, int sourceId, List<TargetInfo> targets, int minDamage, int maxDamage) {
			// A fresh seed is drawn per call, so each call gets its own sequence. Successive
			// targets in one call still draw from that single sequence.
			var randomSeed = RANDOM.Next(0, 10000);
			var random = new Random(randomSeed);
			// Random.Next excludes its upper bound, hence the +1. For example, min 2 and max 4
			// become Next(2, 5), which yields 2, 3 or 4. Rolls happen inside ProcessDamageTrigger,
			// one per target remaining after area blocks, in list order.
			return ProcessDamageTrigger(duel, sourceId, targets, (targetDuel, targetInfo) => random.Next(minDamage, maxDamage + 1));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessDamageTrigger(Duel duel, int sourceId, List<TargetInfo> targets, Func<Duel, TargetInfo, int> damageFunc) {
			var executions = new List<IExecution>();

			// The attack type is resolved once from the live duel and reused for every block check
			// and damage execution below.
			var attackedType = DuelCalculator.FindAttackedType(duel, sourceId);

			// Only the clone is mutated in this method, by the Execute calls further down.
			var simulated = duel.Clone() as Duel;

			// セットされているアドバンテージカードの効果で、攻撃の結果が変わる場合の処理
			var attackTargets = CopyCollection.Clone(targets) as List<TargetInfo>;
			// Area conditions are enumerated on the clone, but ProcessBlock receives the live
			// duel.
			simulated.Battlefield.ForeachAreaCondition(areaCondition => {
				var returnicase = areaCondition as IronManBlackGoldAreaCondition;
				if (returnicase != null) {
					List<TargetInfo> blockTargets;
					// The area condition reports which targets it blocked through blockTargets,
					// alongside its own executions.
					executions.AddRange(returnicase.ProcessBlock(duel, sourceId, attackedType, attackTargets, out blockTargets));
					// ブロックされたキャラクターは攻撃の結果から削除する
					foreach (var blockTarget in blockTargets) {
						// List.Remove drops only the first equal entry, so a target listed twice
						// loses one copy per block report.
						attackTargets.Remove(blockTarget);
					}
				}
			});

			foreach (var attackTarget in attackTargets) {
				var executionsPerTarget = new List<IExecution>();
				// Damage is computed after blocking, so a target removed by an area block never
				// triggers a random roll.
				var damage = damageFunc(simulated, attackTarget);
				if (attackTarget.TargetType == TargetInfo.Type.Character) {
					var isBlocked = false;
					// The cast from the nullable id throws if a Character target carries no
					// CharacterId.
					var characterId = (int)attackTarget.CharacterId;

					var character = simulated.Battlefield.FindCharacter(characterId);
					// Conditions are visited newest-first, judging by the reverse walk. Once one
					// reports a block, the isBlocked check makes the rest return without acting.
					character.ReverseForeachCondition(condition => {
						if (isBlocked) {
							// 一度ブロックされたらそれ以上もうブロックはされない
							return;
						}
						BlockAttackCondition blockAttackCondition = condition as BlockAttackCondition;
						if (blockAttackCondition != null) {
							executionsPerTarget.AddRange(blockAttackCondition.ProcessBlockAttack(
								simulated, sourceId, characterId, attackedType, out isBlocked));
						}
					});
					if (isBlocked) {
						// A blocked attack still goes through CreateDamageExecutions with zero,
						// rather than being skipped.
						damage = 0;
					}
					executionsPerTarget.AddRange(DuelCalculator.CreateDamageExecutions(simulated, sourceId, characterId, damage, true, attackedType, true));
				} else if (attackTarget.TargetType == TargetInfo.Type.Leader) {
					var player = simulated.GetPlayer(attackTarget.PlayerNo);
					// Leader HP here is not clamped, unlike the HP-loss path below. For example, 3
					// HP and 5 damage sets HP to -2.
					executionsPerTarget.Add(new SetLeaderHp(attackTarget.PlayerNo, player.HP - damage, damage));
				} else if (attackTarget.TargetType == TargetInfo.Type.Slot) {
					executionsPerTarget.AddRange(DuelCalculator.CreateSlotDamageExecutions(simulated, sourceId, (SlotEnum)attackTarget.SlotEnum, damage, true, attackedType));
				}

				foreach (var executionPerTarget in executionsPerTarget) {
					// Applying to the clone is what lets the next target's damageFunc and block
					// checks see this target's outcome.
					executionPerTarget.Execute(simulated);
				}

				executions.AddRange(executionsPerTarget);
			}
			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessDecreaseHp(Duel duel, List<TargetInfo> targets, int decreaseValue) {
			return ProcessDecreaseHpTrigger(duel, targets, decreaseValue, decreaseValue);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessDecreaseRandomHp(Duel duel, List<TargetInfo> targets, int decreaseMinValue, int decreaseMaxValue) {
			return ProcessDecreaseHpTrigger(duel, targets, decreaseMinValue, decreaseMaxValue);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static List<IExecution> ProcessDecreaseHpTrigger(Duel duel, List<TargetInfo> targets, int minDamage, int maxDamage) {
			var executions = new List<IExecution>();

			var randomSeed = RANDOM.Next(0, 10000);
			var random = new Random(randomSeed);
			// The random branch is chosen by comparing the bounds, not by a flag from the caller.
			var isRandom = minDamage != maxDamage;
			var damage = minDamage;

			foreach (TargetInfo attackTarget in targets) {
				var calcDamage = damage;
				if (isRandom) {
					calcDamage = random.Next(minDamage, maxDamage + 1);
				}
				// キャラへの攻撃
				if (attackTarget.TargetType == TargetInfo.Type.Character) {

					// Character HP loss is expressed as a negative HP enhancement flagged as a
					// trigger.
					executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, (int)attackTarget.CharacterId, -calcDamage, true));

					// リーダーへの攻撃
				} else if (attackTarget.TargetType == TargetInfo.Type.Leader) {
					// Clamp example: leader HP 5 with 7 damage gives calcDamage 4 and new HP 1. HP
					// 5 with exactly 5 damage also gives 4, so the leader keeps at least 1 HP.
					Player player = duel.GetPlayer(attackTarget.PlayerNo);
					// リーダーは0以下にはならないので最大減少量が超える可能性あり
					calcDamage = (player.HP > calcDamage) ? calcDamage : player.HP - 1;
					executions.Add(new SetLeaderHp(attackTarget.PlayerNo, player.HP - calcDamage, calcDamage));
				}
			}
			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessSplashDamage(Duel duel, int sourceId, List<TargetInfo> targets, int damage, int splashDamage) {
			return ProcessRandomSplashDamage(duel, sourceId, targets, damage, damage, splashDamage, splashDamage);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessRandomSplashDamage(Duel duel, int sourceId, List<TargetInfo> targets, int mainTargetMinDamage, int mainTargetMaxDamage, int splashTargetMinDamage, int splashTargetMaxDamage) {
			var executions = new List<IExecution>();

			// 最初の一体にはメインのダメージを与える
			var targetMain = targets.GetRange(0, 1);
			// GetRange(0, 1) throws ArgumentException when targets is empty, so at least one
			// target is required.
			executions.AddRange(TriggerHelper.ProcessRandomDamage(duel, sourceId, targetMain, mainTargetMinDamage, mainTargetMaxDamage));

			// 二体目以降にはスプラッシュダメージを与える
			if (targets.Count > 1) {
				// For example, four targets give one main hit and a splash range of three,
				// starting at index 1.
				var targetSplash = targets.GetRange(1, targets.Count - 1);
				executions.AddRange(TriggerHelper.ProcessRandomDamage(duel, sourceId, targetSplash, splashTargetMinDamage, splashTargetMaxDamage));
			}

			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> RecruitHandCard(Duel duel, PlayerNo playerNo, TargetInfo target, int cardId, bool disableEtb = false) {
			var executions = new List<IExecution>();
			// ハンドにカードがなくて墓地にカードがある可能性もありえるので存在チェック
			var hand = duel.GetPlayer(playerNo).GetHand();
			if (!hand.CardIdList.Contains(cardId)) {
				// ハンドに無い時は召喚しない
				return executions;
			}
			var cardDesc = duel.FindCardDesc(cardId);
			if (cardDesc == null) {
				// カードが存在していない
				return executions;
			}

			// キャラカードを召喚する
			var slot = duel.Battlefield.GetSlot((SlotEnum)target.SlotEnum);
			// The slot's current resource is passed along with the recruit.
			executions.Add(new RecruitCharacter((SlotEnum)target.SlotEnum, cardDesc.CardId, slot.GetResource()));
			// Clearing JustEntered comes after the recruit execution, so it acts on the character
			// that execution creates.
			if (disableEtb) {
				// ETBを無効にする
				executions.Add(new UnsetCharacterFlag(cardDesc.CardId, CharacterFlag.JustEntered));
			}
            var sourceCardIdText = new List<string>{
                "Recruit", cardDesc.Name
            };
			executions.Add(new ActionRecord(playerNo, sourceCardIdText));
			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> RecruitTokenCharacters(Duel duel, PlayerNo playerNo, TargetInfo target, string tokenName, int? baseAttack, int? baseHp, int? baseLevel, bool disableEtb = false) {
			var executions = new List<IExecution>();

			var nextCharacterId = duel.GetNextTokenId(playerNo);
			// A missing level defaults to 1. The cost comes from the card data for the token name.
			var level = (!baseLevel.HasValue) ? 1 : baseLevel.Value;
			var cardData = duel.CardFactory.GetCardData(tokenName);
			var cardDesc = new CardDesc(tokenName, nextCharacterId, level, playerNo, cardData.cost, isToken: true);
			// The registration must precede the recruit execution, which refers to the new id.
			executions.Add(new RegisterTokenCard(playerNo, cardDesc));

			executions.Add(new RecruitCharacterScript((SlotEnum)target.SlotEnum, cardDesc.CardId, false));
            var sourceCardIdText = new List<string>{
                "Recruit", tokenName
            };
			executions.Add(new ActionRecord(playerNo, sourceCardIdText));
			// Overrides follow the recruit, so they apply to the character it creates.
			if (baseAttack.HasValue) {
				executions.Add(new SetCharacterBaseAtk(nextCharacterId, baseAttack.Value));
			}
			if (baseHp.HasValue) {
				executions.Add(new SetCharacterBaseHp(nextCharacterId, baseHp.Value));
			}
			if (disableEtb) {
				executions.Add(new UnsetCharacterFlag(nextCharacterId, CharacterFlag.JustEntered));
			}

			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> RemoveHandCard(Duel duel, PlayerNo playerNo, int count) {
			var executions = new List<IExecution>();

			var player = duel.GetPlayer(playerNo);
			var hand = player.GetHand();

			// ハンドにあるカードとランダムに被らないよう指定するためにlistを作成
			var handNoList = new List<int>();
			// Positions, not cards, are pooled. Removing a picked position guarantees no card is
			// chosen twice.
			for (int i = 0; i < hand.Count; i++) {
				handNoList.Add(i);
			}

			// 指定された枚数文のリストをつくる
			var removeList = new List<int>();
			// For example, a 3-card hand with count 5 stops after 3 picks, once the pool is empty.
			while (handNoList.Count > 0 && count > 0) {
				var noIndex = RANDOM.Next(handNoList.Count);
				var no = handNoList[noIndex];
				removeList.Add(hand[no]);
				handNoList.RemoveAt(noIndex);
				count--;
			}

			// No execution is created when nothing was picked.
			if (removeList.Count > 0) {
				executions.Add(new DiscardCard(playerNo, removeList, false));
			}

			return executions;
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessMoveCharacterLine(
			Duel duel,
			SlotEnum fromSlotEnum,
			int targetLine) {
			var executions = new List<IExecution>();

			// 指定されたLineが有効でなければ処理しない
			if (Battlefield.IsValidLine(targetLine)) {
				// 移動先のスロット
				var toSlotEnum = Slot.GetSlotEnum(targetLine, fromSlotEnum.GetLane());
				// The destination keeps the source's lane and changes only its line.
				var moveToSlot = duel.Battlefield.GetSlot(toSlotEnum);
				if (moveToSlot.GetCharacter() == null) {
					// 移動先にキャラがいない場合のみ移動
					executions.AddRange(DuelCalculator.CreateMoveExecutions(duel, fromSlotEnum, toSlotEnum, isTrigger: false));
				}
			}

			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessAbsorbHp(Duel duel, List<TargetInfo> targets, int absorbValue, ref int absorbResult) {
			var executions = new List<IExecution>();
			foreach (var attackTarget in targets) {
				var characterId = (int)attackTarget.CharacterId;
				var character = duel.Battlefield.FindCharacter(characterId);
				// Clamp example: HP 3 with absorbValue 5 drains 2, leaving 1. HP 1 drains 0. HP is
				// read from the unchanged duel, so a target listed twice is clamped against its
				// original HP both times.
				var decreaseHp = (character.GetHp() - absorbValue > 0) ? absorbValue : character.GetHp() - 1;
				absorbResult += decreaseHp;

				executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, characterId, -decreaseHp, isTrigger: true));
			}
			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool CanMoveTo(List<SlotDistancePair> charSlotList, Slot moveSlot) {
			// 移動不可能なスロットに設定されている
			if (moveSlot.Flags.Contains(SlotFlag.DisableMoveTo)) {
				return false;
			}

			// すでにキャラクタが存在してるスロットの場合は移動不可
			foreach (var charSlot in charSlotList) {
				var slot = charSlot.Slot;
				// Occupancy is checked by comparing Slot objects with ==, not by slot enum.
				if (slot == moveSlot) {
					return false;
				}
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void RandomShuffleSameDistance(List<SlotDistancePair> charSlotList) {
			// 同じ距離のキャラがいた時にランダムに選択するために、
			// 順番をランダムにしてスロットを探索する
			var charDistanceStartRange = 0; // 同じ距離のスロットの開始地点のインデックス
			var charDistanceEndRange = charDistanceStartRange + 1; // 同じ距離のスロットの終端地点のインデックス
			var range = charSlotList.Count;
			var distanceInCheck = charSlotList[0].Distance;
			while (charDistanceStartRange < range) {
				// 異なる距離のスロットが出てくるか終端地点に来るまで終端地点を探す
				if (charDistanceEndRange < range && charSlotList[charDistanceEndRange].IsSameDistance(distanceInCheck)) {
					// The run end grows while the next entry matches the distance of the run
					// start.
					charDistanceEndRange++;
				} else {
					// 配列を並び替え
					int distanceRange = charDistanceEndRange - charDistanceStartRange;
					// Fisher–Yates within the run: each pass swaps a random entry into the last
					// unfixed position. For example, distances [1,1,2,3,3,3] give runs at indices
					// 0–1, 2 and 3–5. The single entry at index 2 is left untouched.
					while (distanceRange > 1) {
						// 範囲内の乱数の値を出す
						var randomIndex = RANDOM.Next(0, distanceRange);
						distanceRange--;
						// 乱数の値の場所のスロットの値を終端の値に移す
						var changeValue = charSlotList[charDistanceStartRange + randomIndex];
						charSlotList[charDistanceStartRange + randomIndex] = charSlotList[charDistanceStartRange + distanceRange];
						charSlotList[charDistanceStartRange + distanceRange] = changeValue;
					}

					// 次が最終地点の場合繰り返しを終わる
					charDistanceStartRange = charDistanceEndRange;
					charDistanceEndRange = charDistanceStartRange + 1;
					// The guard avoids indexing past the end after the final run.
					if (charDistanceStartRange < range) {
						distanceInCheck = charSlotList[charDistanceStartRange].Distance;
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> SetCharacterCurrentHpByRatio(Duel duel, int targetId, int ratio) {
			List<IExecution> executions = new List<IExecution>();

			Character target = duel.Battlefield.FindCharacter(targetId);
			int oldHp = target.GetHp();
			int newHp = DuelCalculator.MultiplyDecimal(oldHp, (decimal)ratio / 100);

			// If the new HP would exceed MaxHP, max HP is raised first so the following set is not
			// capped below it.
			if (newHp > target.MaxHP) {
				executions.Add(new SetCharacterMaxHp(targetId, newHp, false));
			}

			// The third argument is the signed change. In the 10 to 15 example it is +5.
			executions.Add(new SetCharacterHp(targetId, newHp, newHp - oldHp, true, true));

			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> CreateMirrorImage(
			Duel duel,
			List<TargetInfo> targets,
			int sourceId,
			Dictionary<string, string> parameters,
			bool isCopyStatus) {
			var executions = new List<IExecution>();

			var sourceCharacter = duel.Battlefield.FindCharacter(sourceId);
			var playerNo = sourceCharacter.Controller;
			var mirrorImageCharacterName = sourceCharacter.Name;

			foreach (var target in targets) {
				var targetId = (int)target.CharacterId;

				var cardData = duel.CardFactory.GetCardData(mirrorImageCharacterName);
				// The descriptor reuses the target's existing id with level 1, taking its cost
				// from the source character's card data.
				var cardDesc = new CardDesc(mirrorImageCharacterName, targetId, 1, playerNo, cardData.cost, isToken: true);

				if (isCopyStatus) {
					// ターゲットと同じ Atk, Hp にする
					var sourceChar_attack = sourceCharacter.GetAttack();
					var sourceChar_hp = sourceCharacter.GetHp();
					executions.Add(new SetCharacterAtk(targetId, sourceChar_attack));
					executions.Add(new SetCharacterBaseHp(targetId, sourceChar_hp));

					// The differences are computed from the target's stats in the unchanged duel,
					// before the set executions above take effect. The enhance execution records
					// the change from old to copied values.
					var targetChar = duel.Battlefield.FindCharacter(targetId);
					var targetChar_atkDiff = sourceChar_attack - targetChar.GetAttack();
					var targetChar_hpDiff = sourceChar_hp - targetChar.GetHp();
					executions.Add(new EnhanceAttackAndHpExecution(targetId, targetChar_atkDiff, targetChar_hpDiff)); // 二重追加になるのでtrigger削除
				}

				var conditionId = duel.GetNextConditionId();
				var targetInfo = new TargetInfo(target.PlayerNo, target.SlotEnum, cardDesc.CardId, cardDesc.Name);
				// The id is registered even when the factory returns null and no condition is
				// attached.
				executions.Add(new RegisterConditionId(conditionId));
				var condition = ConditionFactory.Create(duel, sourceId, conditionId, targetInfo, parameters);
				if (condition != null) {
					executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, (int)targetInfo.CharacterId, condition));
				}
			}
			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessDistanceDecrementDamage(Duel duel, int id, TargetInfo target, int line, int lane, int targetLine, int targetLane, int damage, int decrement) {
			var executions = new List<IExecution>();

			var distance = Math.Abs(lane - targetLane) + Math.Abs(line - targetLine);
			// The result is passed on as is, with no lower bound.
			var calclatedDamage = damage - decrement * distance;
			executions.AddRange(ProcessDamage(duel, id, new List<TargetInfo> { target }, calclatedDamage));

			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> AddTokenCardToLibrary(Duel duel, PlayerNo playerNo, string cardName) {
			var executions = new List<IExecution>();

			var nextCardId = duel.GetNextTokenId(playerNo);
			var cardData = duel.CardFactory.GetCardData(cardName);
			var cardDesc = new CardDesc(cardName, nextCardId, 1, playerNo, cardData.cost, isToken: true);
			executions.Add(new RegisterTokenCard(playerNo, cardDesc));
			executions.Add(new AddCardToLibrary(playerNo, nextCardId));

			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessGetSlotResource(Duel duel, PlayerNo playerNo, SlotEnum slotEnum) {
			var executions = new List<IExecution>();
			var slot = duel.Battlefield.GetSlot(slotEnum);
			if (slot.HasResource()) {
				slot.ForeachSlotCondition(slotCondition => {
					var cosmicCubeCondition = slotCondition as CosmicCubeCondition;
					if (cosmicCubeCondition != null) {
						var player = duel.GetPlayer(playerNo);
						// Example: 3 of max 5 with 4 shards gives 5. A count already at or above
						// the max stays where it is rather than being lowered. Each cube reads the
						// same unchanged ResourceCount.
						var resourceCount = (player.ResourceCount < player.MaxResourceCount) ?
											Math.Min(player.ResourceCount + cosmicCubeCondition.ShardCount, player.MaxResourceCount) :
											player.ResourceCount;
						// The shard count, not the capped gain, is passed as the change amount.
						executions.Add(new SetPlayerResourceCount(playerNo, resourceCount, cosmicCubeCondition.ShardCount));
						executions.Add(new RemoveSlotCondition(slotEnum, cosmicCubeCondition.ConditionId));
						executions.Add(new DropCosmicCube(
							slotEnum,
							cosmicCubeCondition.ShardCount,
							DropCosmicCube.CubeState.Consumed));
					}
				});
			}
			return executions;
		}

		// 指定したルーンの効果を削除する
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessDestroySlotResource(Duel duel, SlotEnum slotEnum) {
			var executions = new List<IExecution>();
			var slot = duel.Battlefield.GetSlot(slotEnum);
			if (slot.HasResource()) {
				slot.ForeachSlotCondition(slotCondition => {
					var cosmicCubeCondition = slotCondition as CosmicCubeCondition;
					if (cosmicCubeCondition != null) {
						executions.Add(new RemoveSlotCondition(slotEnum, cosmicCubeCondition.ConditionId));
						executions.Add(new DropCosmicCube(
							slotEnum,
							cosmicCubeCondition.ShardCount,
							DropCosmicCube.CubeState.Destroyed));
					}
				});
			}
			return executions;
		}

		// リーダーのリソース加算処理（Trigger経由で加算する）
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessAddPlayerResource(Duel duel, PlayerNo playerNo, int addCount, int sourceId) {
			var executions = new List<IExecution>();
			var player = duel.GetPlayer(playerNo);
			// A player who ignores resource costs cannot lose resource: negative changes become
			// zero.
			if (player.IgnoreConsumeResource) {
				// リソースによるコストを無視する能力持ちなら、リソース減少効果は発動させない
				addCount = Math.Max(addCount, 0);
			}

			int resourceCount = 0;
			// 回復の時はMAXリソース対応させる
			if (addCount <= 0) {
				// Losses are not capped at the maximum; the floor below stops them going under
				// zero. For example, 2 with -5 gives 0.
				resourceCount = player.ResourceCount + addCount;
			} else {
				// Gains follow the same cap as cosmic cubes: up to MaxResourceCount, and never
				// lowering a count already above it.
				resourceCount = (player.ResourceCount < player.MaxResourceCount) ?
									Math.Min(player.ResourceCount + addCount, player.MaxResourceCount) :
									player.ResourceCount;
			}
			resourceCount = Math.Max(resourceCount, 0);
			var isOpponentTurn = DuelCalculator.IsBattleLineAttackContainsTargetCharacter(duel,
				playerNo,
				sourceId,
				true,
				true,
				true);
			// The signed addCount is passed, with the turn override taken from the battle-line
			// check above.
			executions.Add(new SetPlayerResourceCount(playerNo, resourceCount, addCount, isTurnOverride: isOpponentTurn));
			return executions;
		}

		// コスミックキューブのドロップ処理
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessDropCosmicCube(Duel duel, int sourceId, SlotEnum slotEnum, int shardCount) {
			var executions = new List<IExecution>();
			var conditionId = duel.GetNextConditionId();
			executions.Add(new RegisterConditionId(conditionId));
			var cosmicCubeCondition = new CosmicCubeCondition(sourceId, conditionId, shardCount, isRemoveWhenDestoryed: true, cubeState: DropCosmicCube.CubeState.Dropped);
			executions.Add(new SetSlotCondition(slotEnum, cosmicCubeCondition));
			executions.AddRange(cosmicCubeCondition.ProcessAddCondition(duel, slotEnum));
			return executions;
		}

		// キャラクター変身処理
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessTransformCharacter(Duel duel, PlayerNo pno, int sourceId, int targetId, string targetName) {
			var executions = new List<IExecution>();

			var foundSlot = duel.Battlefield.FindSlot(targetId);
			if (foundSlot == null) {
				return executions;
			}
			var sourceCharacter = foundSlot.GetCharacter();
			int originalId = targetId;

			// キャラクタに紐づく <CharacterCondtion> を削除する
			sourceCharacter.ForeachCondition(condition => {
				// A TransformCondition is not removed here; its OriginalId is inherited. That way,
				// transforming an already transformed character still points back to the first
				// one.
				var transformCondition = condition as TransformCondition;
				if (transformCondition != null) {
					// 変身してるなら本来のIDを受け継ぐ
					originalId = transformCondition.OriginalId;
				} else {
					executions.AddRange(condition.ProcessRemoveCondition(duel, sourceCharacter.CardId));
				}
			});
			// キャラクタに紐づく <AreaCondtion> を削除する
			executions.AddRange(duel.Battlefield.CreateRemoveAreaConditionExecution(sourceCharacter.CardId));
			// Areas sourced from this character are removed outright. Areas that merely affect it
			// only have the character unregistered.
			duel.Battlefield.ForeachAreaCondition(areaCondition => {
				if (areaCondition.SourceCardId == sourceCharacter.CardId) {
					// エリアの元がこのキャラなら、エリア効果自体削除
					executions.AddRange(areaCondition.ProcessRemoveCondition(duel));
				} else if (areaCondition.EffectCardList.Contains(sourceCharacter.CardId)) {
					// エリアの元がこのキャラじゃないなら、エリア効果キャラ情報をクリアだけする
					executions.Add(new SetAreaConditionEffectCharacter(areaCondition.ConditionId, sourceCharacter.CardId, isRegist: false));
				}
			});

			// 変身先のトークンキャラクターを作成
			var nextCharacterId = duel.GetNextTokenId(pno);
			var sourceCard = duel.FindCardDesc(sourceId);
			var cardData = duel.CardFactory.GetCardData(targetName);
			CardDesc transformCardDesc = new CardDesc(targetName, nextCharacterId, sourceCard.Level, sourceCard.Owner, sourceCard.CardCost, isToken: true);

			executions.Add(new RegisterTokenCard(pno, transformCardDesc));

			// 補正後のステータスを加算する
			int transformBaseAttack = Character.CalculateBaseAttack(transformCardDesc, cardData, duel.CardEnhanceTable.EnhanceTable);
			// Differences are measured against current attack and HP. For example, current attack
			// 3 and token base 5 give atkDiff 2.
			int atkDiff = transformBaseAttack - sourceCharacter.GetAttack();
			int transformBaseHp = Character.CalculateBaseHp(transformCardDesc, cardData, duel.CardEnhanceTable.EnhanceTable);
			int hpDiff = transformBaseHp - sourceCharacter.GetHp();
			executions.Add(new TransformCharacter(sourceCharacter.CardId, transformCardDesc.CardId, transformBaseAttack, atkDiff, transformBaseHp, hpDiff));

			// Both leader-ability flags are cleared on the new token id.
			executions.Add(new UnsetCharacterFlag(transformCardDesc.CardId, CharacterFlag.ProcessMyLeaderAbility));
			executions.Add(new UnsetCharacterFlag(transformCardDesc.CardId, CharacterFlag.ProcessOpponentLeaderAbility));

			// 変身用のTransform Conditionを設定
			var conditionId = duel.GetNextConditionId();
			executions.Add(new RegisterConditionId(conditionId));
			// The new condition is attached to the token, so a later transform of it finds
			// originalId.
			var condition = new TransformCondition(sourceId, conditionId, originalId);
			executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, transformCardDesc.CardId, condition));

			return executions;
		}

		// 攻撃力、HPを同時に強化する処理
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessEnhanceAttackAndHp(
			Duel duel,
			TargetInfo target,
			int attackEnhance,
			int hpEnhance) {

			var executions = new List<IExecution>();
			// Nothing is produced for targets without a character id.
			if (target.CharacterId != null) {
				int targetId = (int)target.CharacterId;
				// HP is enhanced before attack, and a zero amount skips its execution. The
				// combined execution below is added even when both are zero.
				if (hpEnhance != 0) {
					executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, targetId, hpEnhance, false));
				}
				if (attackEnhance != 0) {
					executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, targetId, attackEnhance, false));
				}
				executions.Add(new EnhanceAttackAndHpExecution(targetId, attackEnhance, hpEnhance));
			}

			return executions;
		}

		// 攻撃力を強化する処理
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessEnhanceAttack(
			Duel duel,
			TargetInfo target,
			int sourceId,
			int attackEnhance,
			int? duration) {
			var executions = new List<IExecution>();
			// The boost is added as a condition with a freshly registered id, not as a direct stat
			// change.
			if (target.CharacterId != null) {
				var conditionId = duel.GetNextConditionId();
				executions.Add(new RegisterConditionId(conditionId));
				// The boost is a condition with a duration.
				// It ends when the duration runs out.
				var attackEnhanceCondition = new AttackEnhanceCondition(sourceId, conditionId, duration, attackEnhance);
				executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, (int)target.CharacterId, attackEnhanceCondition));
			}
			return executions;
		}

		// ランダムの値で攻撃力を強化する処理
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessEnhanceRandomAttack(
			Duel duel,
			TargetInfo target,
			int sourceId,
			int minAttackEnhance,
			int maxAttackEnhance,
			int? duration) {
			// The roll is inclusive. For example, 1 and 3 give Next(1, 4), which yields 1, 2 or 3.
			int attackEnhance = RANDOM.Next(minAttackEnhance, maxAttackEnhance + 1);
			return ProcessEnhanceAttack(duel, target, sourceId, attackEnhance, duration);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> ProcessCharacterDisappear(
			Duel duel,
			int sourceCardId,
			TargetInfo target) {
			var executions = new List<IExecution>();
			// エンチャントカードは再発動されて正しい情報にならないため、エグゼキューション生成時に取得できる情報をここに記す
			var sourceCard = duel.FindCardDesc(sourceCardId);

			// Nothing is produced if the target has no id or is no longer on the battlefield. The
			// removal is credited to the source card's controller.
			if (target.CharacterId != null) {
				var targetCharacter = duel.Battlefield.FindCharacter((int)target.CharacterId);
				if (targetCharacter != null) {
					executions.AddRange(DuelCalculator.CreateRemoveCharacterExecutions(
						duel,
						targetCharacter,
						sourceCard.Controller,
						AttackedType.Trigger));
				}
			}

			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> RecruitCharacterFromLibrary(Duel duel, PlayerNo pno, int targetId, TargetInfo target) {
			var executions = new List<IExecution>();

			// リストに対象のカードがすでに存在しなければ召喚できないので終了
			var library = duel.GetPlayer(pno).GetLibrary();
			if (library.FindCardById(targetId) == null) {
				return executions;
			}
			// リストからカードを削除
			executions.Add(new RemoveLibraryCard(pno, targetId, true));

			// キャラを召喚
			var slot = duel.Battlefield.GetSlot((SlotEnum)target.SlotEnum);
			// As with hand recruits, the slot's current resource accompanies the recruit.
			executions.Add(new RecruitCharacter((SlotEnum)target.SlotEnum, targetId, slot.GetResource()));

			// 召喚のログ
			var cardDesc = duel.FindCardDesc(targetId);
            var sourceCardIdText = new List<string>{
                "Recruit", cardDesc.Name
            };
			executions.Add(new ActionRecord(pno, sourceCardIdText));

			return executions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<IExecution> RegisterTokenEventCard(
			Duel duel,
			PlayerNo pno,
			CardDesc sourceCard,
			string triggerEventCardName,
			List<TargetInfo> targets) {
			var executions = new List<IExecution>();

			var nextCardId = duel.GetNextTokenId(pno);
			// The token copies level, owner and cost from sourceCard.
			var triggerCard = new CardDesc(triggerEventCardName, nextCardId, sourceCard.Level, sourceCard.Owner, sourceCard.CardCost, isToken: true);
			executions.Add(new RegisterTokenCard(pno, triggerCard));

			// The record links the source card id, player, targets and the new token id.
			var usedTriggerEventCard = new UsedTriggerEventCardInfo(sourceCard.CardId, pno, targets, nextCardId);
			executions.Add(new EnqueueUsedTriggerEventCardInfo(usedTriggerEventCard));
			return executions;
		}
	}
}
