/*
 * Builds the duel visuals for several trigger-shot effects: leader taunts, token summons, clone
 * merges, a health drain, a drone bomb and a shared leader effect. Each public method passes
 * msg.TriggerMessage and an ordered list of delegates to TriggerTimingEvent and returns the
 * promise it gives back; a null in that list leaves that position without visuals. The delegates
 * spawn prefabs from the shared prefab dictionary, tween transforms with DOTween using durations
 * and eases looked up by string key, and swap in sprites loaded from card asset bundles. All
 * lookup tables and cardName are captured from PrefabData when the object is created.
 */
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using RSG;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
	internal partial class TriggerShotModule : TriggerShotModuleBase
	{
		public IPromise OdinBattleLineTaunt(OdinBattleLineTauntTriggerMessage msg)
		{
			return TriggerTimingEvent<OdinBattleLineTauntTriggerMessage>(msg.TriggerMessage, delegate
			{
				// The leader is pushed toward the outer side by 1.7 anchored units, to +1.7 x for
				// an opponent and -1.7 x otherwise. Both tweens are created together, but
				// appending them to one Sequence makes them play back to back: out first, then
				// back to the anchored origin.
				Vector3 outVector3 = (!msg.LeaderTarget.IsOpponent) ? new Vector3(-1.7f, 0f, 0f) : new Vector3(1.7f, 0f, 0f);
				Image figureImage = msg.LeaderTarget.FigureImage;
				RectTransform figureRect = figureImage.GetComponent<RectTransform>();
				Tweener outTween = figureRect.DOAnchoredMove(outVector3, this.timing["LeaderOutDuration"], false).SetEase(this.easing["LeaderOutEasing"]);
				Tweener returnTween = figureRect.DOAnchoredMove(new Vector3(0f, 0f, 0f), this.timing["LeaderInDuration"], false).SetEase(this.easing["LeaderInEasing"]);
				Sequence sequence = DOTween.Sequence();
				sequence.Append(outTween);
				sequence.Append(returnTween);
			}, delegate
			{
				// Replaces the leader's image using cardName; the resolve method later calls this
				// again with the leader's own Name to restore it.
				msg.LeaderTarget.InitializeImage(this.cardName);
			}, delegate
			{
				GameObject gameObject = base.PlayTriggerPrefab(msg.LeaderTarget, this.prefab["NoiseLeader"], null);
				MainTextureTargetContainer textureTarget = gameObject.GetComponent<MainTextureTargetContainer>();
				// GetComponent returns null when the spawned prefab lacks the container, so the
				// sprite swap is skipped rather than throwing.
				if (textureTarget != null)
				{
					textureTarget.Apply(AssetBundleManager.LoadCardAsset<Sprite>(cardName, "character"));
				}
			});
		}

		public IPromise OdinBattleLineTauntResolve(OdinBattleLineTauntResolveTriggerMessage msg)
		{
			return this.TriggerTimingEvent<OdinBattleLineTauntResolveTriggerMessage>(msg.TriggerMessage, delegate
			{
				// Same outward-and-back leader nudge as in OdinBattleLineTaunt, but here it comes
				// late in the list, after the leader image has been restored.
				base.PlayTriggerPrefab(msg.From, this.prefab["Start"], null);
			}, delegate
			{
				GameObject gameObject = base.PlayTriggerPrefab(msg.From, this.prefab["NoiseCharacter"], null);
				MainTextureTargetContainer textureTarget = gameObject.GetComponent<MainTextureTargetContainer>();
				if (textureTarget != null)
				{
					textureTarget.Apply(AssetBundleManager.LoadCardAsset<Sprite>(this.cardName, "billboard"));
				}
				base.PlayTriggerPrefab(msg.From, this.prefab["Dust"], null);
			}, delegate
			{
				// Reads the character member rather than anything carried on msg, re-enabling its
				// figure and gauge transforms.
				character.FigureImageTransform.SetActive(true);
				character.GaugeTransform.SetActive(true);
			}, delegate
			{
				msg.LeaderTarget.InitializeImage(msg.LeaderTarget.Name);
			}, delegate
			{
				GameObject gameObject = base.PlayTriggerPrefab(msg.LeaderTarget, this.prefab["NoiseLeader"], null);
				MainTextureTargetContainer textureTarget = gameObject.GetComponent<MainTextureTargetContainer>();
				if (textureTarget != null)
				{
					textureTarget.Apply(AssetBundleManager.LoadCardAsset<Sprite>(msg.LeaderTarget.Name, "character"));
				}
			}, delegate
			{
				Vector3 outVector3 = (!msg.LeaderTarget.IsOpponent) ? new Vector3(-1.7f, 0f, 0f) : new Vector3(1.7f, 0f, 0f);
				Image figureImage = msg.LeaderTarget.FigureImage;
				RectTransform figureRect = figureImage.GetComponent<RectTransform>();
				Tweener outTween = figureRect.DOAnchoredMove(outVector3, this.timing["LeaderOutDuration"], false).SetEase(this.easing["LeaderOutEasing"]);
				Tweener returnTween = figureRect.DOAnchoredMove(new Vector3(0f, 0f, 0f), this.timing["LeaderInDuration"], false).SetEase(this.easing["LeaderInEasing"]);
				Sequence sequence = DOTween.Sequence();
				sequence.Append(outTween);
				sequence.Append(returnTween);
			}, delegate
			{
				// Damage is played on the character member using the hit data carried by the
				// trigger.
				this.CharacterPlayDamaged(character, msg.Trigger.HitData, null);
			});
		}

		public IPromise AgamottoSummonToken(AgamottoSummonTokenTriggerMessage msg)
		{
			return TriggerTimingEvent<AgamottoSummonTokenTriggerMessage>(msg.TriggerMessage, delegate
			{
				// Spawns one Start prefab per target slot at msg.From and slides it across the XZ
				// plane to that slot, leaving its height unchanged; three targets give three
				// moving effects.
				foreach (Slot slot in msg.Targets)
				{
					Vector3 position = slot.transform.position;
					GameObject gameObject = base.PlayTriggerPrefab(msg.From, this.prefab["Start"], null);
					Tweener tweener = gameObject.transform.DOMoveXZ(new Vector2(position.x, position.z), this.timing["MoveDuration"], false);
					tweener.SetEase(this.easing["MoveEasing"]);
				}
			}, delegate
			{
				foreach (Slot slot in msg.Targets)
				{
					base.PlayTriggerPrefab(slot, this.prefab["Glow"], null);
					// Empty slots still get the Glow prefab, but only an occupied slot has its
					// character reactivated.
					if (slot.Character != null)
					{
						((Component)slot.Character).transform.SetActive(true);
					}
				}
			}, delegate
			{
				base.PlayTriggerPrefab(msg.From, this.prefab["Debuff"], null);
			});
		}

		public IPromise AgamottoCloneCombine(AgamottoCloneCombineTriggerMessage msg)
		{
			return TriggerTimingEvent<AgamottoCloneCombineTriggerMessage>(msg.TriggerMessage, delegate
			{
				foreach (Slot slot in msg.Targets)
				{
					Vector3 position = slot.transform.position;
					GameObject gameObject = base.PlayTriggerPrefab(msg.From, this.prefab["Start"], null);
					// SetParent with one argument keeps the world position, so the effect starts
					// where it spawned and then follows the target's figure transform.
					gameObject.transform.SetParent(slot.Character.FigureImageTransform);
					Tweener tweener = gameObject.transform.DOMoveXZ(new Vector2(position.x, position.z), this.timing["MoveDuration"], false);
					tweener.SetEase(this.easing["MoveEasing"]);
				}
			}, delegate
			{
				// Dispatching the removal message sits between the move and the glow delegates, so
				// removal is ordered after the converging effects are launched.
				msg.RemoveCharacterMessage.Dispatch(null);
			}, delegate
			{
				foreach (Slot slot in msg.Targets)
				{
					base.PlayTriggerPrefab(slot, this.prefab["Glow"], null);
				}
			}, delegate
			{
				foreach (Slot slot in msg.Targets)
				{
					base.PlayTriggerPrefab(slot, this.prefab["DebuffRecover"], null);
				}
			});
		}

		public IPromise CarnageDrainHps(CarnageDrainHpsTriggerMessage msg)
		{
			return TriggerTimingEvent<CarnageDrainHpsTriggerMessage>(msg.TriggerMessage, delegate
			{
				// Vibrato is stored as a float and truncated to int; randomness is fixed at 90
				// with snapping off and fade-out on.
				character.FigureImageTransform.transform.DOShakePosition(this.timing["ShakeDuration"], this.timing["ShakeStrength"], (int)this.timing["ShakeVibrato"], 90f, false, true);
			}, delegate
			{
				GameObject gameObject = base.PlayTriggerPrefab(msg.From, this.prefab["Front"], null);
				MainTextureTargetContainer textureTarget = gameObject.GetComponent<MainTextureTargetContainer>();
				if (textureTarget != null)
				{
					textureTarget.Apply(AssetBundleManager.LoadCardAsset<Sprite>(character.Card.Name, "billboard"));
				}
				GameObject backEffect = base.PlayTriggerPrefab(msg.From, this.prefab["Back"], null);
				// Moves the Back effect to the first sibling index under its parent, ahead of the
				// Front effect spawned just before it.
				backEffect.transform.SetAsFirstSibling();
				base.PlayTriggerPrefab(msg.From, this.prefab["Slot"], null);
			}, delegate
			{
				// Projectile data is fetched once and shared by every piece fired below.
				ProjectileBaseData data = msg.Trigger.ProjectileData.GetData(ProjectileType.EnergyPiece, false);
				foreach (Slot slot in msg.Targets)
				{
					Character target = slot.Character;
					// Slots with no character are skipped entirely: no pieces fly from them and no
					// damage is played.
					if (target == null)
					{
						continue;
					}
					Transform slotCenterTransform = slot.Character.CharacterCenterTransform;
					// PieceCount is truncated to int, and each piece flies from the target's
					// center to the character member's center. With two occupied targets and a
					// PieceCount of 3, six pieces are fired and damage plays twice.
					for (int i = 0; i < (int)timing["PieceCount"]; i++)
					{
						BaseProjectile baseProjectile = ProjectileFactory.CreateProjectile(ProjectileType.EnergyPiece, prefab["Piece"].Prefab, data);
						this.ProcessColorVariation(baseProjectile.GameObject, prefab["Piece"]);
						baseProjectile.Fire(slotCenterTransform.position, character.CharacterCenterTransform.position, null);
					}
					this.CharacterPlayDamaged(target, msg.Trigger.HitData, null);
				}
			});
		}

		public IPromise ThorLeaderPumblogTriggerShot(ThorLeaderSkillTriggerMessage msg)
		{
			return TriggerTimingEvent<ThorLeaderSkillTriggerMessage>(msg.TriggerMessage, delegate
			{
				// Only the first delegate position is filled; the other three are passed as null.
				base.PlayTriggerPrefab(msg.Leader, this.prefab["Start"], null);
			}, null, null, null);
		}

		public IPromise DailyStageDroneSuicideBombing(DailyStageDroneSuicideBombingTriggerMessage msg)
		{
			return base.TriggerTimingEvent<DailyStageDroneSuicideBombingTriggerMessage>(msg.TriggerMessage, delegate
			{
				// The bomb effect is played at the source's transform, its local scale reset to
				// one, and then reparented under Root.
				GameObject gameObject = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_HydraBomb", msg.From.transform, true, null, null, false);
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.SetParent(this.Root);
			}, null, delegate
			{
				// Every leader in LeaderTargets plays damaged with an empty string; the second
				// position in the list is null, so nothing runs there.
				foreach (Leader leader in msg.LeaderTargets)
				{
					leader.PlayDamaged(string.Empty, false, false);
				}
			}, null, null);
		}

		public IPromise LeaderCommonEffect(LeaderCommonEffectTriggerMessage msg)
		{
			return base.TriggerTimingEvent<LeaderCommonEffectTriggerMessage>(msg.TriggerMessage, delegate
			{
				// Falls back to the LeaderSkillConfirm prefab when the trigger-shot set has no
				// LeaderCommonEffect entry, instead of failing on a missing key.
				GameObject gameObject = base.PlayTriggerPrefab(msg.Leader, (!this.prefab.ContainsKey("LeaderCommonEffect")) ? this.originPrefab["LeaderCommonEffect"] : this.prefab["LeaderCommonEffect"], null);
				MainTextureTargetContainer textureTarget = gameObject.GetComponent<MainTextureTargetContainer>();
				if (textureTarget != null)
				{
					Image figureImage = msg.Leader.FigureImage;
					textureTarget.Apply(figureImage.sprite);
					// Each particle system's start size is matched to the leader figure's rect: a
					// 200 by 300 rect gives start sizes of 200, 300 and 1.
					foreach (UiParticles.UiParticles particlesProxy in textureTarget.UiParticleTargets)
					{
						Rect rect = figureImage.rectTransform.rect;
						ParticleSystem.MainModule main = particlesProxy.ParticleSystem.main;
						main.startSize3D = true;
						Rect rect2 = figureImage.rectTransform.rect;
						main.startSizeX = new ParticleSystem.MinMaxCurve(rect2.width);
						main.startSizeY = new ParticleSystem.MinMaxCurve(rect.height);
						main.startSizeZ = new ParticleSystem.MinMaxCurve(1f);
					}
				}
				// The shake reads its values from originTiming, not timing, so it is tuned by the
				// LeaderSkillConfirm data.
				msg.Leader.FigureImage.transform.DOShakePosition(this.originTiming["LeaderShakeDuration"], this.originTiming["LeaderShakeStrength"], (int)this.originTiming["LeaderShakeVibrato"], 90f, false, true);
			});
		}

		/// <summary>
		/// The Dictionary indexer throws KeyNotFoundException for any key that is absent, so every
		/// key used above must exist here.
		/// </summary>
		private Dictionary<string, ZenviRen.Data.TriggerPrefab> prefab = PrefabData.TriggerShot.Prefabs;

		private Dictionary<string, ZenviRen.Data.TriggerPrefab> originPrefab = PrefabData.LeaderSkillConfirm.Prefabs;

		private Dictionary<string, float> timing = PrefabData.TriggerShot.Timing;

		private Dictionary<string, float> originTiming = PrefabData.LeaderSkillConfirm.Timing;

		private Dictionary<string, Ease> easing = PrefabData.TriggerShot.Easing;

		/// <summary>
		/// Names the card whose character and billboard sprites the Odin taunt methods load.
		/// </summary>
		private string cardName = PrefabData.AdditionalEffect.ContentName;
	}
}
