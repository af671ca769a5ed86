/*
 * Drives one player's leader panel in the duel: the name labels, the life gauge, the resource
 * counter and the turn trail effect. Awake caches child references by name and registers the
 * component with Presentation.Handlers, so the [Handler] methods receive messages; each handler
 * ignores messages for the other playerNo. Init must run after Awake and before any message
 * arrives. Show and hide calls slide panels vertically with tweens stored in ActiveTweenPool under
 * the target's hash, completing any earlier tween on that target first. Resource messages build
 * sequences stored under the board's own hash, so consecutive changes play in order: optional
 * projectile pieces fly from a slot to the icon, then the counter updates and a leader speech
 * bubble may appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.CommonTools;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using static ZenviRen.DuelScene.Leader;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	using static ZenviRen.Data.DB;
	public partial class BattlefieldBoard : MonoBehaviour
	{
		/// <summary>
		/// Looked up on each access rather than cached, so it always reflects the BattlefieldModule
		/// GameSystem holds at that moment.
		/// </summary>
		private BattlefieldModule battlefield => GameSystem.FindModule<BattlefieldModule>();
		/// <summary>
		/// Last maximum shown; SetResource and PlayResourcesVoice compare against it to detect a
		/// gain that lands at or past the cap.
		/// </summary>
		private int currentMaxResource;
		/// <summary>
		/// Count currently displayed; after Init it changes only inside the callback in
		/// ChangeResourcePresentation, so it lags a message until its sequence reaches that step.
		/// </summary>
		private int currentResources;
		private RectTransform effectTransform;
		[SerializeField] private Canvas frontLayerCanvas;
		private Text heroNameText;
		/// <summary>
		/// True until the first voiced resource gain plays the FirstShard speech, which clears it.
		/// </summary>
		private bool isFirstShard;
		[SerializeField] private bool isOpponent;
		[SerializeField] private CardData leaderCard;
		[SerializeField] private string playerName;
		private Text playerNameText;
		[SerializeField] private PlayerNo playerNo;
		private RectTransform rectTransform;
		private ProjectileBaseData resourceProjectileData;
		[SerializeField] private Transform resourcesIcon;
		private Tweener shakeTween;
		/// <summary>
		/// One flag shared by every target of InnerShow and InnerHide, not one per target: a show
		/// is ignored while an earlier show has not yet been followed by any hide.
		/// </summary>
		private bool somethingActive;
		private ParticleSystem turnEffect;
		public Transform ResourcesIcon => resourcesIcon;
		private BattlefieldLifeGauge lifeGauge;
		private Transform resource;
		private Text resourceText;
		private Text maxResourceText;

		/// <summary>
		/// Both paths are chosen per side in Init and used by ChangeResourcePresentation.
		/// </summary>
		private string resourcesDecreaseEffectPath;
		private string resourcesIncreaseEffectPath;

		public int CurrentResources
		{
			get { return currentResources; }
		}

		/// <summary>
		/// Init and every handler depend on these cached children, so Init must not run before
		/// Awake.
		/// </summary>
		private void Awake()
		{
			lifeGauge = transform.FindChildByName<BattlefieldLifeGauge>("LifeGauge");
			heroNameText = transform.FindChildByName<Text>("CharacterNameText");
			playerNameText = transform.FindChildByName<Text>("PlayerNameText");
			resource = transform.FindChildByName("Resource");
			maxResourceText = resource.transform.FindChildByName<Text>("ResourceText2");
			resourceText = resource.transform.FindChildByName<Text>("ResourceText");
			rectTransform = GetComponent<RectTransform>();
			Presentation.Handlers.Add(this);
		}

		[Handler]
		private void OnChangeLanguage(ChangeLanguageMessage changeLang)
		{
			// Repeats the naming rule from Init so the labels follow a language change; requires
			// Init to have set leaderCard.
			if (LeaderDataRepository.IsPlayerCharacterName(leaderCard.name) && !playerName.IsNullOrEmpty())
			{
				FontManager.CheckDefaultFont(heroNameText).text = playerName;
				playerNameText.SetActive(false);
			}
			else
			{
				FontManager.CheckDefaultFont(heroNameText).text = LocalizationDataRepository.TranslateText(leaderCard.currentAliasKey);
			}
		}

		/// <summary>
		/// Stores side, names and counts, spawns the side's trail effect and starts the looping
		/// glow on resourcesIcon. With resourceCount 3 and maxResourceCount 5 the counter reads "3"
		/// and "/5".
		/// </summary>
		public void Init(PlayerNo playerNo, string playerName, CardData leaderCard, int life, int maxResourceCount, int resourceCount, bool firstShard, bool isOpponent)
		{
			this.isOpponent = isOpponent;
			this.leaderCard = leaderCard;
			this.playerName = playerName;
			if (playerName.IsNullOrEmpty())
			{
				playerNameText.SetActive(false);
			}
			else
			{
				FontManager.CheckDefaultFont(playerNameText).text = playerName;
			}

			// A player-character leader with a known player name shows that name in the hero label
			// and hides the separate player label; otherwise the leader alias is translated.
			if (LeaderDataRepository.IsPlayerCharacterName(leaderCard.name) && !playerName.IsNullOrEmpty())
			{
				FontManager.CheckDefaultFont(heroNameText).text = playerName;
				playerNameText.SetActive(false);
			}
			else
			{
				FontManager.CheckDefaultFont(heroNameText).text = LocalizationDataRepository.TranslateText(leaderCard.currentAliasKey);
			}

			this.playerNo = playerNo;
			var presentationData = PresentationDataRepository.Data;
			resourceProjectileData = presentationData.ProjectileData.GetData(ProjectileType.OnScreen, false);
			currentResources = resourceCount;
			currentMaxResource = maxResourceCount;
			isFirstShard = firstShard;

			if (isOpponent)
			{
				var battlefieldTurnEffect = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_UI_TrailRed", transform);
				// Placing the trail one sibling before the life gauge draws it behind the gauge.
				battlefieldTurnEffect.transform.SetSiblingIndex(lifeGauge.transform.GetSiblingIndex() - 1);
				battlefieldTurnEffect.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -160);
				turnEffect = battlefieldTurnEffect.FindChildByName<ParticleSystem>("Fx_Duel_UI_TrailRed_Speed");
				// The trail starts hidden; SetTurnEffect switches it on.
				turnEffect.gameObject.SetActive(false);
			}
			else
			{
				var battlefieldTurnEffect = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_UI_TrailBlue", transform);
				battlefieldTurnEffect.transform.SetSiblingIndex(lifeGauge.transform.GetSiblingIndex() - 1);
				battlefieldTurnEffect.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 150);
				turnEffect = battlefieldTurnEffect.FindChildByName<ParticleSystem>("Fx_Duel_UI_TrailBlue_Speed");
				turnEffect.gameObject.SetActive(false);
			}

			FontManager.CheckDefaultFont(resourceText).text = resourceCount.ToString();
			FontManager.CheckDefaultFont(maxResourceText).text = string.Format("/{0}", maxResourceCount);

			lifeGauge.Init(life);

			if (resourcesIcon == null)
			{
				Debug.Log("null" + playerNo);
			}

			resourcesDecreaseEffectPath = isOpponent ? "Prefabs/FX/Fx_Duel_UIResource_Back_Use" : "Prefabs/FX/Fx_Duel_UIResource_Front_Use";
			resourcesIncreaseEffectPath = isOpponent ? "Prefabs/FX/Fx_Duel_UIResource_Back_In" : "Prefabs/FX/Fx_Duel_UIResource_Front_In";
			EffectTool.PlayLoop(isOpponent ? "Prefabs/FX/Fx_Duel_UIResource_Glow_Back" : "Prefabs/FX/Fx_Duel_UIResource_Glow_Front", resourcesIcon);
		}

		/// <summary>
		/// Simple variants animate over the HUD duration; Direct variants pass 0 so the move
		/// finishes at once. Both offset by 500 units.
		/// </summary>
		public void SimpleHide()
		{
			InnerHide(rectTransform, 500, PresentationTimingConstants.HudAppearDuration);
		}

		public void DirectHide()
		{
			InnerHide(rectTransform, 500, 0);
		}

		public void SimpleShow()
		{
			InnerShow(rectTransform, 500, PresentationTimingConstants.HudAppearDuration);
		}

		public void DirectShow()
		{
			InnerShow(rectTransform, 500, 0);
		}

		public void HideEffect()
		{
			if (effectTransform == null)
				return;

			InnerHide(effectTransform, 250, PresentationTimingConstants.HudAppearDuration);
		}

		/// <summary>
		/// The mask is spawned under the parent on the first call and reused afterwards; HideEffect
		/// does nothing until this has run once.
		/// </summary>
		public void ShowEffect()
		{
			if (effectTransform == null)
			{
				string path = "Prefabs/FX/" + (isOpponent ? "Fx_Duel_Mask_002" : "Fx_Duel_Mask_001");
				var make = EffectPrefabPool.Spawn(path, transform.parent);
				effectTransform = make.GetComponent<RectTransform>();
				effectTransform.anchoredPosition = Vector3.zero;
			}

			InnerShow(effectTransform, 100, PresentationTimingConstants.HudAppearDuration);
		}

		public void ShowLifeGauge()
		{
			InnerShow(lifeGauge.GetComponent<RectTransform>(), 500, PresentationTimingConstants.HudAppearDuration);
		}

		public void HideLifeGauge()
		{
			InnerHide(lifeGauge.GetComponent<RectTransform>(), 500, PresentationTimingConstants.HudAppearDuration);
		}

		public void ShowResourceHud()
		{
			InnerShow(resource.GetComponent<RectTransform>(), 500, PresentationTimingConstants.HudAppearDuration);
		}

		public void HideResourceHud(bool direct)
		{
			if (direct)
			{
				InnerHide(resource.GetComponent<RectTransform>(), 500, 0);
			}
			else
			{
				InnerHide(resource.GetComponent<RectTransform>(), 500, PresentationTimingConstants.HudAppearDuration);
			}
		}

		public Vector3 GetLifeGaugeCenterPosition()
		{
			var rectTransform = lifeGauge.GetComponent<RectTransform>();
			// rect.center is in the gauge's local space, so TransformPoint converts it to a world
			// position.
			return rectTransform.TransformPoint(rectTransform.rect.center);
		}
		
		/// <summary>
		/// Moves the target away by the offset (up for the opponent, down for the own side) and
		/// tweens it back with alpha 1. Own side, distance 500, origin (0,0): jumps to (0,-500),
		/// then returns to (0,0).
		/// </summary>
		private void InnerShow(RectTransform targetTransform, float distance, float duration)
		{
			// Completing first lets a pending hide snap the target back to its rest position
			// before originPos is read.
			CompleteActivatedTween(targetTransform);
			if (somethingActive)
				return;
			somethingActive = true;
            float direction = isOpponent ? 1 : -1;
            var offset = new Vector2(0, direction * distance);
			
            Vector2 originPos = targetTransform.anchoredPosition;
			targetTransform.anchoredPosition += offset;

			targetTransform.GetOrAddComponent<CanvasGroup>().alpha = 1;
			var tweener = targetTransform.DOAnchoredMove(originPos, duration);
			tweener.SetEase(PresentationTimingConstants.HudAppearEase);
			ActiveTweenPool.Instance.Add(targetTransform.GetHashCode(), tweener);
			Presentation.Holder.Add(tweener);
		}

		/// <summary>
		/// Moves the target by the offset from where it is now; on completion it sets alpha 0 and
		/// puts the target back at its start, so the panel rests invisibly at its layout position
		/// and the next InnerShow can slide from there.
		/// </summary>
		private void InnerHide(RectTransform targetTransform, float distance, float duration)
		{
			CompleteActivatedTween(targetTransform);
			// Clearing the shared flag here is what lets the next show proceed.
			somethingActive = false;
            float direction = isOpponent ? 1 : -1;
            var offset = new Vector2(0, direction * distance);
			var initPosition = targetTransform.anchoredPosition;
			var tweener = targetTransform.DOAnchoredMove(initPosition + offset, duration);
			tweener.SetEase(PresentationTimingConstants.HudAppearEase);
			tweener.OnComplete(() =>
			{
				targetTransform.GetOrAddComponent<CanvasGroup>().alpha = 0;
				targetTransform.anchoredPosition = initPosition;
			});
			// Registering under the target's hash lets a later show or hide on the same target
			// complete this tween first.
			ActiveTweenPool.Instance.Add(targetTransform.GetHashCode(), tweener);
			Presentation.Holder.Add(tweener);
		}

		/// <summary>
		/// Complete runs the tween to its end, including any OnComplete callback, before the pool
		/// entry is killed.
		/// </summary>
		private void CompleteActivatedTween(RectTransform targetTransform)
		{
			Tween lastTween = null;
			lastTween = ActiveTweenPool.Instance.FindTween(targetTransform.GetHashCode());
			if (lastTween == null)
				return;
			lastTween.Complete();
			ActiveTweenPool.Instance.Kill(targetTransform.GetHashCode());
		}

		/// <summary>
		/// The player label is replaced with leaderName only when isOpponent is true.
		/// </summary>
		public void ChangeNames(bool isOpponent, string leaderName)
		{
			var card = CardDataRepository.GetCardData(leaderName);
			FontManager.CheckDefaultFont(heroNameText).text = LocalizationDataRepository.TranslateText(card.currentAliasKey);
			if (isOpponent)
			{
				FontManager.CheckDefaultFont(playerNameText).text = leaderName;
			}
		}
		
		public void InitLifeGauge(int hpValue)
		{
			lifeGauge.Init(hpValue);
		}

		/// <summary>
		/// Rewinding a running shake to its start before killing it returns the board to its rest
		/// position rather than leaving the offset of a cut-off shake; the new shake lasts 0.6 s
		/// with strength 20 by 10 and vibrato 20.
		/// </summary>
		private void Shake()
		{
			if (shakeTween != null)
				shakeTween.Goto(0f);
			shakeTween?.Kill();
			shakeTween = transform.DOShakePosition(0.6f, new Vector3(20, 10, 0), 20);
		}

		[Handler]
		private void Handler(SetLeaderHpMessage msg)
		{
			if (msg.Player != playerNo)
				return;

			lifeGauge.SetValue(msg.Hp, msg.Damage);

			// Only a positive Damage shakes the board.
			if (msg.Damage > 0)
				Shake();
		}

		[Handler]
		private void Handler(SetLeaderMaxHpMessage msg)
		{
			if (msg.Player != playerNo)
				return;

			// With presentation the gauge animates towards the new maximum using AdditionalHp;
			// otherwise the maximum is set directly.
			if (msg.PlayPresentation)
			{
				lifeGauge.SetMaxTween(msg.MaxHp, msg.AdditionalHp);
			}
			else
			{
				lifeGauge.SetMax(msg.MaxHp);
			}
		}
		
		[Handler]
		private void OnHandle(SetLeaderHideHpMessage msg)
		{
			if (msg.Player != playerNo)
				return;

			// The message is also stored on DuelSceneParameter, outside this panel.
			lifeGauge.SetHideHp(msg.Active);
			var duel = GameSystem.FindModule<DuelSceneMainModule>().DuelSceneParameter;
			duel.SetLeaderHideHpMessage = msg;
		}
		
		[Handler]
		private void OnHandle(ChangeLeaderMessage msg)
		{
			if (msg.PlayerNo == playerNo)
				ChangeNames(msg.IsOpponent, msg.LeaderName);
		}
		
		/// <summary>
		/// Builds one sequence per message. With a source slot and a positive change, pieces launch
		/// at once while the sequence waits the projectile duration, so the counter changes about
		/// when they arrive; otherwise the counter changes directly.
		/// </summary>
		[Handler]
		private void Handler(SetLeaderResourceMessage msg)
		{
			if (msg.Player != playerNo)
				return;

			bool isBattleLineAttack;
			Slot slotCharacter;
			Sequence gatherResourceSeq;
			Tween originSeq;

			isBattleLineAttack = msg.IsBattleLineAttack;
			slotCharacter = battlefield.GetSlot((SlotEnum) msg.FromSlotEnum);
			gatherResourceSeq = DOTween.Sequence();
			// ownEntry holds what the pool should contain for this message, so the end callback
			// clears only its own entry.
			Tween ownEntry = gatherResourceSeq;

			if (msg.FromSlotEnum != -1 && msg.ChangeResourceCount > 0)
			{
				// isBattleLineAttack is passed as isMuted, so that kind of gain plays no speech.
				GatherResource(slotCharacter.transform.position, msg.ResultResourceCount, msg.ChangeResourceCount, isBattleLineAttack);
				gatherResourceSeq.AppendIntervalFix(resourceProjectileData.Duration);
				gatherResourceSeq.Append(SetResource(msg.ResultResourceCount, msg.ChangeResourceCount));
			}
			else
			{
				gatherResourceSeq.Append(SetResource(msg.ResultResourceCount, msg.ChangeResourceCount));
			}

			// This clears the pool entry once the sequence ends, if no later message has chained
			// onto it, so the next message starts straight away instead of chaining.
			gatherResourceSeq.AppendCallbackFix(() =>
			{
				if (ActiveTweenPool.Instance.FindTween(GetHashCode()) == ownEntry)
					ActiveTweenPool.Instance.Kill(GetHashCode());
			});

			// An earlier resource sequence still registered under this board's hash means this
			// message must wait until it finishes.
			originSeq = ActiveTweenPool.Instance.FindTween(GetHashCode());
			if (originSeq != null) // Is active tween
			{
				var wrapperSeq = DOTween.Sequence();
				wrapperSeq.Append(originSeq);
				wrapperSeq.Append(gatherResourceSeq);
				// The wrapper is registered at once, so later messages queue behind the wrapper.
				ownEntry = wrapperSeq;
				ActiveTweenPool.Instance.Add(this.GetHashCode(), wrapperSeq);
				return;
			}
			
			ActiveTweenPool.Instance.Add(GetHashCode(), gatherResourceSeq);
		}

		[Handler]
		private void Handler(SetLeaderMaxResourceMessage msg)
		{
			if (msg.Player != playerNo)
				return;
			SetMaxResource(msg.MaxResourceCount);
		}

		/// <summary>
		/// The speech compares resultResourceCount with currentResources before this message's
		/// sequence updates the counter.
		/// </summary>
		public void GatherResource(Vector3 resourcePosition, int resultResourceCount, int changeResourceCount, bool isMuted)
		{
			if (!isMuted)
				PlayResourcesVoice(resultResourceCount, changeResourceCount);
			
			FireProjectileToBoard(resourcePosition, changeResourceCount);
		}

		public void FireProjectileToBoard(Vector3 fromPosition, int changeResourceCount)
		{
			// Pieces equal max(change, 1) times the "Count" value, truncated to int. Change 2 with
			// Count 3 gives 6 pieces; a single piece fires at once with default side and
			// magnitude.
			int count = Mathf.Max(changeResourceCount, 1) * (int) resourceProjectileData.FloatData["Count"];
			if (count == 1)
			{
				FireResourceToBoard(fromPosition, null, null);
				return;
			}

			float halfCount = (float) count / 2;
			int leftCount = 0;
			int rightCount = 0;

			// Magnitudes for the first six pieces in index order; pieces at index 6 or later get a
			// null magnitude.
			var sample = new List<float> {1f, 0.5f, -0.5f, -1f, 1.5f, -1.5f};

			// Holds 0 to count-1; each iteration draws one index without replacement, so the
			// pieces get distinct delays of 0.1 times an index in shuffled order. Four pieces get
			// 0, 0.1, 0.2 and 0.3 s in random order.
			List<float> tempSample = new List<float>();
			for (int i = 0; i < count; i++)
			{
				tempSample.Add(i);
			}

			for (int i = 0; i < count; i++)
			{
				float delay = UnityEngine.Random.Range(0f, 0.4f);
				if (tempSample.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, tempSample.Count);
					delay = 0.1f * tempSample[index];
					tempSample.RemoveAt(index);
				}

				var indexInfo = new
				{
					index = i,
					isLeftSide = UnityEngine.Random.Range(0, 2) == 0,
				};
				
				// The side is forced right when half the left count exceeds halfCount and left in
				// the mirrored case; the right check runs last, so it wins if both hold.
				if (leftCount / 2d > halfCount)
				{
					indexInfo = new
					{
						index = i,
						isLeftSide = false,
					};
				}

				if (rightCount / 2d > halfCount)
				{
					indexInfo = new
					{
						index = i,
						isLeftSide = true,
					};
				}

				if (indexInfo.isLeftSide)
					leftCount++;
				else
					rightCount++;

				// indexInfo is declared inside the loop, so each delayed call captures its own
				// index and side.
				DOVirtualEx.DelayedCallFix(delay, () =>
				{
					var magnitude = sample.Count > indexInfo.index ? (float?) sample[indexInfo.index] : null;
					FireResourceToBoard(fromPosition, indexInfo.isLeftSide, magnitude);
				});
			}
		}

		public void FireResourceToBoard(Vector3 fromPosition, bool? isLeft, float? magnitude)
		{
			FireResourceOnScreen(fromPosition, resourcesIcon.position, isLeft, magnitude);
		}
		
		public void FireResourceOnScreen(Vector3 fromPosition, Vector3 toPosition, bool? isLeft, float? magnitude = null)
		{
			const string fxPath = "Prefabs/FX/Fx_Duel_SlotResource_Piece";
			FireOnScreenProjectile(fxPath, fromPosition, toPosition, isLeft, magnitude);
		}

		/// <summary>
		/// Creates a new projectile from the prefab path; the overload below fires an existing one
		/// and does nothing unless it is an OnScreenProjectile.
		/// </summary>
		public void FireOnScreenProjectile(string prefabPath, Vector3 fromPosition, Vector3 toPosition, bool? isLeft, float? magniture = null)
		{
			var projectile = (OnScreenProjectile) ProjectileFactory.CreateProjectile(ProjectileType.OnScreen, prefabPath);
			projectile.Fire(frontLayerCanvas, fromPosition, toPosition, onArrive: null, isLeftSide: isLeft, magnitude: magniture);
		}
		
		public void FireOnScreenProjectile(BaseProjectile projectile, Vector3 fromPosition, Vector3 toPosition, bool? isLeft, float? magniture = null)
		{
			var onScreenPjt = projectile as OnScreenProjectile;
			onScreenPjt?.Fire(frontLayerCanvas, fromPosition, toPosition, onArrive: null, isLeftSide: isLeft, magnitude: magniture);
		}

		/// <summary>
		/// A higher or lower target plays the increase or decrease effect. An equal count at or
		/// past the cap with a positive change still plays the increase effect: current 10, max 10,
		/// change 2, new 10 flashes the icon with no new number. Any other case returns an empty
		/// sequence.
		/// </summary>
		public Sequence SetResource(int newResourcesCount, int changeResourceCount)
		{
			Sequence seq;
			if (currentResources < newResourcesCount)
			{
				seq = ChangeResourcePresentation(newResourcesCount, true);
			}
			else if (currentResources > newResourcesCount)
			{
				seq = ChangeResourcePresentation(newResourcesCount, false);
			}
			else if (currentResources == newResourcesCount && newResourcesCount >= currentMaxResource && changeResourceCount > 0) // When maximum resources
			{
				seq = ChangeResourcePresentation(currentResources, true);
			}
			else
			{
				seq = DOTween.Sequence();
			}

			return seq;
		}

		private Sequence ChangeResourcePresentation(int resources, bool isIncrease)
		{
			var seq = DOTween.Sequence();
			// The effect and its 0.1 s pause play only while both the board and the resource HUD
			// have alpha above 0, so a hidden HUD just updates the number.
			if (IsShowHud() && IsShowResource())
			{
				seq.AppendCallbackFix(() =>
				{
					string path = isIncrease ? resourcesIncreaseEffectPath : resourcesDecreaseEffectPath;
					EffectTool.PlayOnce(path, resourcesIcon, true);
				});
				seq.AppendIntervalFix(0.1f);
			}
			
			seq.AppendCallbackFix(() =>
			{
				currentResources = resources;
				FontManager.CheckDefaultFont(resourceText).text = resources.ToString();
			});
			return seq;
		}

		public void SetMaxResource(int maxResource)
		{
			FontManager.CheckDefaultFont(maxResourceText).text = string.Format("/{0}", maxResource);
			currentMaxResource = maxResource;
		}

		public void PlayResourcesVoice(int resources, int changedResources)
		{
			// The difference uses the displayed count, before this change is applied.
			int difference = resources - currentResources;
			string leaderName = battlefield.MyPlayerNo != playerNo ? battlefield.OpponentLeader.Name : battlefield.MyLeader.Name;
			
			// The first voiced gain always plays FirstShard once and skips the other speeches.
			if (isFirstShard)
			{
				var shardBubble = new LeaderNormalSpeech();
				shardBubble.SpeechType = SpeechType.FirstShard;
				shardBubble.Duration = 2.5f;
				shardBubble.BubbleType = SpeechBubbleType.Talk;
				shardBubble.SpeechTarget = battlefield.MyPlayerNo == playerNo ? SpeechTarget.Me : SpeechTarget.Opponent;
				shardBubble.LeaderName = leaderName;
				shardBubble.Dispatch();

				isFirstShard = false;
				return;
			}
			
			if (resources >= currentMaxResource && changedResources > 0 && difference == 0)
			{
				PlayMaximumResources();
				return;
			}

			if (difference == 1)
			{
				// Range(0, 101) yields 0 to 100, so 41 of 101 values play ShardObtainA; the next
				// branch plays ShardObtainB for 71 of 101.
				int randValue = UnityEngine.Random.Range(0, 101);
				if (randValue > 40)
					return;
				
				var shardBubble = new LeaderNormalSpeech();
				shardBubble.SpeechType = SpeechType.ShardObtainA;
				shardBubble.Duration = 2.5f;
				shardBubble.BubbleType = SpeechBubbleType.Talk;
				shardBubble.SpeechTarget = battlefield.MyPlayerNo == playerNo ? SpeechTarget.Me : SpeechTarget.Opponent;
				shardBubble.LeaderName = leaderName;
				shardBubble.Dispatch();
			}
			else if (difference == 2)
			{
				int randValue = UnityEngine.Random.Range(0, 101);
				if (randValue > 70)
					return;
				
				var shardBubble = new LeaderNormalSpeech();
				shardBubble.SpeechType = SpeechType.ShardObtainB;
				shardBubble.Duration = 2.5f;
				shardBubble.BubbleType = SpeechBubbleType.Talk;
				shardBubble.SpeechTarget = battlefield.MyPlayerNo == playerNo ? SpeechTarget.Me : SpeechTarget.Opponent;
				shardBubble.LeaderName = leaderName;
				shardBubble.Dispatch();
			}
			else
			{
				// Any other difference, including 0 below the cap or a negative one, plays
				// ShardObtainC every time.
				var shardBubble = new LeaderNormalSpeech();
				shardBubble.SpeechType = SpeechType.ShardObtainC;
				shardBubble.Duration = 2.5f;
				shardBubble.BubbleType = SpeechBubbleType.Talk;
				shardBubble.SpeechTarget = battlefield.MyPlayerNo == playerNo ? SpeechTarget.Me : SpeechTarget.Opponent;
				shardBubble.LeaderName = leaderName;
				shardBubble.Dispatch();
			}
		}

		private void PlayMaximumResources()
		{
			string leaderName = battlefield.MyPlayerNo == playerNo ? battlefield.MyLeader.Name : battlefield.OpponentLeader.Name;
			var shardBubble = new LeaderNormalSpeech();
			shardBubble.SpeechType = SpeechType.MaximumShards;
			shardBubble.Duration = 2.5f;
			shardBubble.BubbleType = SpeechBubbleType.Talk;
			shardBubble.SpeechTarget = battlefield.MyPlayerNo == playerNo ? SpeechTarget.Me : SpeechTarget.Opponent;
			shardBubble.LeaderName = leaderName;
			shardBubble.Dispatch();
		}
		
		/// <summary>
		/// InnerHide sets alpha to 0 after a hide finishes, so this reads false once the board has
		/// slid away.
		/// </summary>
		public bool IsShowHud()
		{
			return !rectTransform.IsDestroyed() &&
			       rectTransform.GetOrAddComponent<CanvasGroup>().alpha > 0;
		}

		private bool IsShowResource()
		{
			return resource.GetOrAddComponent<CanvasGroup>().alpha > 0;
		}

		/// <summary>
		/// Play runs only when activating, so each turn start restarts the particles.
		/// </summary>
		public void SetTurnEffect(bool active)
		{
			turnEffect.SetActive(active);
			if (!active)
				return;
			turnEffect.Play();
		}

		/// <summary>
		/// Odin Inspector Button attributes expose these as inspector buttons for triggering the
		/// show and hide animations by hand.
		/// </summary>
		[Button]
		private void SimpleShowDebug()
		{
			SimpleShow();
		}

		[Button]
		private void SimpleHideDebug()
		{
			SimpleHide();
		}

		[Button]
		private void EffectShowDebug()
		{
			ShowEffect();
		}

		[Button]
		private void EffectHideDebug()
		{
			HideEffect();
		}
	}
}
