/*
 * Drives the on-screen presentation of an all-out attack in the duel scene by reacting to
 * presentation messages and queries. An initialize query comes first. It records which side
 * attacks and resolves the attacker and defender leaders. It prebuilds the optional group cut-in,
 * snapshots which HUDs and hands are visible, and fills the query with timeline durations so the
 * caller can schedule the later steps. The other handlers play leader moves, start and side
 * cut-ins, energy effects, camera moves and shakes, and the finishing effect. Each spawns timeline
 * or particle prefabs under the scene layers and picks a "_Red" variant when the opponent attacks.
 * The end message clears the presentation flag, eases the camera back and slides the debug button
 * home.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using ZenviRen.Sound;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace ZenviRen.DuelScene
{
	using static ZenviRen.Data.DB;
	public partial class AllOutAttackModule : Module
	{
		#region Scene Components
		/// <summary>
		/// Bound from the scene hierarchy by path. The character and slot layers slide toward the
		/// centre during the leader move and are then reset to the origin.
		/// </summary>
		[SceneObject("Root/CharacterLayer")]
		private Transform characterLayer;
		[SceneObject("Root/SlotLayer")]
		private Transform slotLayer;
		[SceneObject("Root")]
		private Transform root;
		/// <summary>
		/// Its local position and rotation are captured at registration and tweened back to at the
		/// end. The camera-move timeline also binds it to its first track.
		/// </summary>
		[SceneObject("Root/GameCamera")]
		private GameObject gameCamera;
		/// <summary>
		/// Parent for most cut-in timelines, the curtain and the shared speech bubble holder.
		/// </summary>
		[SceneObject("Root/Front Layers")]
		private Canvas frontLayers;

		#endregion

		#region Injection

		/// <summary>
		/// Supplies both leaders and the slots; attacker and defender are picked from it in each
		/// initialize query.
		/// </summary>
		[Injection] private BattlefieldModule battlefield;
		/// <summary>
		/// Its DisableGroupPanel option suppresses the group cut-in. The module is reset at the end
		/// unless it is locked.
		/// </summary>
		[Injection] private AllOutAttackOptionModule optionModule;
		[Injection] private DuelSceneMainModule duelSceneMainModule;
		[Injection] private MyPlayerHandModule myPlayerHandModule;
		[Injection] private OpponentPlayerHandModule opponentPlayerHandModule;

		#endregion

		#region Fields
		/// <summary>
		/// Set by each initialize query; true when the local player's leader attacks. It selects
		/// the non-red prefabs and the local-side offsets.
		/// </summary>
		private bool isMyLeader;
		/// <summary>
		/// Becomes true once a character cut-in plays. Later shakes then use the slowed, darkened
		/// variant until the next initialize query clears it.
		/// </summary>
		private bool lastCutIn = false;
		/// <summary>
		/// Gates HUD hiding and showing and camera shakes, so they only act between an initialize
		/// query and the end message.
		/// </summary>
		private bool onPresentation = false;
		private Leader attackerLeader;
		private Leader defenderLeader;
		/// <summary>
		/// Group cut-in built during initialization and kept inactive until CutInAll activates and
		/// plays it.
		/// </summary>
		private PlayableDirectorHelper allCutIn;
		private GameObject speechBubbleHolder;
		private SpeechBubble speechBubble;
		private Transform debugButton;

		/// <summary>
		/// How long the attack-start particles play before the figure lunges. The query reports
		/// this minus 0.096, which is 0.279 s, as the leader move duration.
		/// </summary>
		private float leaderMoveEffectDuration = 0.375F;
		/// <summary>
		/// Interval that follows the lunge. The figure is restored after this minus the 0.274 s
		/// lunge, so about 0.001 s after the scale tween ends.
		/// </summary>
		private float leaderMoveToCenterDuration = 0.275f;

		// Prefab Path
		private readonly string cameraMovePrefabPath = "Prefabs/CutScene/AllOutAttack/Fx_Duel_AlloutStart_Camera";
		private readonly string startSeqPath = "Prefabs/CutScene/AllOutAttack/Fx_AllOutStartSeq";
		/// <summary>
		/// The side, start and character cut-in paths get a "_Red" suffix for the opponent. Only
		/// the left path is measured, and its duration is reported for both sides.
		/// </summary>
		private readonly string leftCutInPath = "Prefabs/CutScene/AllOutAttack/Fx_Duel_AlloutLeftRight";
		private readonly string rightCutInPath = "Prefabs/CutScene/AllOutAttack/Fx_Duel_AlloutRightLeft";

		private readonly string characterCutInPath = "Prefabs/CutScene/AllOutAttack/Fx_Duel_AlloutCutIn";

		// OriginalData
		private float cameraMoveDuration = 0;
		/// <summary>
		/// Read from the base prefabs once at registration and copied into every initialize query,
		/// including for red variants.
		/// </summary>
		private float characterCutInDuration = 0;
		private float cutInDuration = 0;
		private float startSeqDuration = 0;

		/// <summary>
		/// Captured in each initialize query, so EndPresentation can slide the button back after
		/// HideHUDs pushed it up.
		/// </summary>
		private Vector2 debugButtonOriginalPosition;

		private Vector3 originalCameraPosition;
		private Vector3 originalCameraRotation;

		/// <summary>
		/// True while the camera-move timeline drives the camera; shakes are skipped meanwhile.
		/// </summary>
		private bool onCameraMove;
		/// <summary>
		/// True while a shake tween runs, so overlapping hit messages do not stack shakes.
		/// </summary>
		private bool onCameraShake;

		// Hud Setting
		private bool myHUDActivate;
		/// <summary>
		/// Visibility snapshot from InitializeQuery. HideHUDs and ShowHUDs only toggle elements
		/// that were visible then, so elements that were already hidden stay hidden.
		/// </summary>
		private bool opponentHUDActivate;
		private bool myHandActivate;
		private bool opponentHandActivate;

		// SpeechBallloon target position
		private static readonly List<string> SPEECH_BALLOON_TARGET = new List<string>
		{
			"Cut02",
			"Cut02",
			"Cut02",
			"Cut02",
			"Cut04",
			"Cut04",
			"Cut07",
			"Cut07",
			"Cut09",
			"Cut09",
			"Cut10",
			"Cut09",
		};
		/// <summary>
		/// Particle effect spawned with each group cut-in. It sorts at 1000, just above the cut-in
		/// at 999, and is left inactive when created.
		/// </summary>
		private ParticleSystem cutInEffect;
		#endregion

		#region Overrides

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnRegistered()
		{
			// Durations and the camera's resting transform are cached first; then the shared
			// bubble used by StartHandle is built.
			Initialize();
			InitializeSpeechBubble();
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Initialize()
		{
			// Each call measures a timeline prefab's length once; the values are reused for every
			// attack.
			cameraMoveDuration = DirectorTool.GetDuration(this.cameraMovePrefabPath);
			startSeqDuration = DirectorTool.GetDuration(this.startSeqPath);
			cutInDuration = DirectorTool.GetDuration(this.leftCutInPath);
			characterCutInDuration = DirectorTool.GetDuration(this.characterCutInPath);
			// Captured once at registration, not per attack; EndPresentation tweens the camera
			// back to these values.
			originalCameraPosition = gameCamera.transform.localPosition;
			originalCameraRotation = gameCamera.transform.localEulerAngles;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeSpeechBubble()
		{
			// A separate holder lets the bubble be reparented into a cut-in timeline and back
			// while keeping its 1.5 scale.
			speechBubbleHolder = new GameObject();
			speechBubbleHolder.name = "SpeechBubbleHolder";
			speechBubbleHolder.transform.SetParent(frontLayers.transform);

			SpeechBubble speechBubblePrefab =
				BundleResources.Load<SpeechBubble>("Prefabs/CutScene/SpeechBubble");
			speechBubbleHolder.transform.localScale = new Vector3(1.5f, 1.5f, 0);
			speechBubble = GameObject.Instantiate(speechBubblePrefab, speechBubbleHolder.transform);
			speechBubbleHolder.transform.localPosition = Vector3.zero;
			speechBubbleHolder.transform.localRotation = default;
			speechBubble.gameObject.SetActive(false);
			// Its own canvas with overrideSorting at 1500 draws the bubble above the group cut-in
			// (999) and its effect (1000).
			Canvas speechBubbleCanvas = speechBubble.GetOrAddComponent<Canvas>();
			speechBubbleCanvas.sortingOrder = 1500;
			speechBubbleCanvas.overrideSorting = true;
		}

		#region Set Handlers

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		bool InitializeQuery(ZenviRen.Presentation.AllOutAttackInitializeQuery query)
		{
			// The query is answered in place: the caller reads the durations and the attacker
			// leader back from its fields.
			isMyLeader = query.IsMyLeader;

			// Attacker and defender are always opposite leaders. For example, IsMyLeader false
			// makes the opponent attack and the local leader defend.
			attackerLeader = !isMyLeader ? battlefield.OpponentLeader : battlefield.MyLeader;
			defenderLeader = !isMyLeader ? battlefield.MyLeader : battlefield.OpponentLeader;

			// Cleared so shakes use the normal variant until this attack's character cut-in plays.
			lastCutIn = false;

			// The group cut-in needs at least one attacker name and the option not set. It is
			// created now but hidden so that its duration can be reported.
			if (
				query.AttackerNameList != null
				&& query.AttackerNameList.Count != 0
				&& !optionModule.GetOption(BattlelineAttackType.DisableGroupPanel)
				)
			{
				allCutIn = CreateCutIn(query.AttackerNameList);
				allCutIn.gameObject.SetActive(false);
			}
			query.CameraMoveDuration = cameraMoveDuration;
			query.StartSequenceDuration = this.startSeqDuration;
			query.LeftCutInDuration = cutInDuration;
			query.RightCutInDuration = cutInDuration;
			query.CharacterCutInDuration = characterCutInDuration;
			query.AttackerLeader = attackerLeader;
			// Only set when a group cut-in exists; otherwise the query keeps its own
			// AllCutInDuration.
			if (allCutIn != null)
			{
				query.AllCutInDuration = allCutIn.Duration;
			}
			query.LeaderMoveDuration = this.leaderMoveEffectDuration - 0.096f;

			onPresentation = true;

			// Optional debug button; when it is absent, the debug slide steps in HideHUDs and
			// EndPresentation are skipped.
			debugButton = root.FindChildByName("OpenDebugPanel");
			if (debugButton != null)
				debugButtonOriginalPosition = debugButton.GetComponent<RectTransform>().anchoredPosition;

			// Taken before the leader move calls HideHUDs, so it records the state before the
			// attack.
			myHUDActivate = duelSceneMainModule.MyPlayerHUD.IsShowHud();
			opponentHUDActivate = duelSceneMainModule.OpponentPlayerHUD.IsShowHud();
			myHandActivate = !myPlayerHandModule.IsHide();
			opponentHandActivate = !opponentPlayerHandModule.IsHide();

			return true;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void StartLeaderMove(ZenviRen.Presentation.AllOutAttackStartLeaderMessage msg)
		{
			// Requires the attacker leader to have a Billboard with a Figure child and a Canvas
			// component; there are no null checks.
			Transform attackerBillboard = this.attackerLeader.transform.FindChildByName("Billboard");
			Transform attackerFigure = attackerBillboard.transform.FindChildByName("Figure");
			Canvas attackerCanvas = this.attackerLeader.GetComponent<Canvas>();

			// Figure position, scale and sorting order are captured so the figure can be snapped
			// back after the lunge.
			Vector3 initPosition = attackerFigure.transform.localPosition;
			Vector3 initScale = attackerFigure.transform.localScale;
			int initOrder = attackerCanvas.sortingOrder;


			// Declared outside the callbacks so the last callback can despawn what the first one
			// spawned.
			GameObject backParticle = null;
			GameObject frontParticle = null;

			// Sequence order: spawn particles, wait 0.375 s, then lunge the figure, slide the
			// layers and hide the HUDs. After a 0.275 s wait it despawns the particles. The sound
			// below starts at once, outside the sequence.
			var seq = DOTween.Sequence();

			seq.AppendCallbackFix(() =>
			{
				if (isMyLeader)
				{
					backParticle = EffectPrefabPool.Spawn("Prefabs/CutScene/AllOutAttack/Fx_DuelLeader_MyLeader_AttackStart_Back",
					attackerBillboard.transform);
					// Only the local variant gets explicit offsets; the red variant keeps its
					// prefab position.
					backParticle.transform.localPosition = new Vector2(-0.397f, -0.323f);
					// The back particle becomes the first sibling so it draws behind the figure;
					// the front one becomes the last so it draws on top.
					backParticle.transform.SetAsFirstSibling();
					frontParticle = EffectPrefabPool.Spawn("Prefabs/CutScene/AllOutAttack/Fx_DuelLeader_MyLeader_AttackStart_Front",
						attackerBillboard.transform);
					frontParticle.transform.localPosition = new Vector2(-0.412f, -0.717f);
					frontParticle.transform.SetAsLastSibling();
				}
				else
				{
					backParticle = EffectPrefabPool.Spawn("Prefabs/CutScene/AllOutAttack/Fx_DuelLeader_MyLeader_AttackStart_Back_Red",
						attackerBillboard.transform);
					backParticle.transform.SetAsFirstSibling();
					frontParticle = EffectPrefabPool.Spawn("Prefabs/CutScene/AllOutAttack/Fx_DuelLeader_MyLeader_AttackStart_Front_Red",
						attackerBillboard.transform);
					frontParticle.transform.SetAsLastSibling();
				}
			});

			seq.AppendIntervalFix(this.leaderMoveEffectDuration);

			seq.AppendCallbackFix(() =>
			{
				// The lunge lasts 0.274 s, just under the 0.275 s interval that follows it.
				float totalDuration = 0.274f;
				// Lowered during the lunge and restored to the captured order afterwards.
				attackerCanvas.sortingOrder = 10;

				Vector3 moveFigure;
				if (this.isMyLeader)
				{
					moveFigure = new Vector3(0.93f, 2.15f);
				}
				else
				{
					moveFigure = new Vector3(-1.30f, -3.76f);
				}
				// The target is doubled. The local figure goes to (1.86, 4.30) at scale 1.56; the
				// opponent's goes to (-2.60, -7.52) at scale 5.
				moveFigure *= 2f;
				Vector3 scale = Vector3.one * (!this.isMyLeader ? 5: 1.56f);

				Tweener moveTweener = attackerFigure.DOLocalMove(moveFigure, totalDuration);
				Tweener effectTweener = attackerFigure.DOScale(scale, totalDuration);
				moveTweener.SetEase(Ease.InQuad);
				effectTweener.SetEase(Ease.InQuad);

				// After the scale completes, the restore waits 0.275 − 0.274 = 0.001 s, then snaps
				// position, order and scale back.
				effectTweener.OnComplete(() =>
				{
					DOVirtualEx.DelayedCallFix(this.leaderMoveToCenterDuration - totalDuration, () =>
					{
						attackerFigure.transform.localPosition = initPosition;
						attackerCanvas.sortingOrder = initOrder;
						attackerFigure.transform.localScale = initScale;

					});
				});

				// The same offset moves the slot layer, the character layer and the defender
				// together, and each snaps back on completion.
				Vector3 attackedToCenter = new Vector3(-1.59f, -0.17f, 4.37f);

				Tweener moveFigureTweener = slotLayer.transform.DOLocalMove(attackedToCenter, totalDuration);
				Tweener moveCharacterLayer = characterLayer.transform.DOLocalMove(attackedToCenter, totalDuration);

				moveFigureTweener.OnComplete(
					() =>
					{
						// Reset to zero rather than to a captured value, so these layers are
						// expected to rest at the origin.
						slotLayer.transform.localPosition = Vector3.zero;
					});
				moveCharacterLayer.OnComplete(
					() =>
					{
						characterLayer.transform.localPosition = Vector3.zero;
					});

				// Captured so the defender's move is relative to where it stood and can be undone
				// exactly.
				Vector3 origPosition = defenderLeader.transform.localPosition;

				var moveDefender = defenderLeader.transform.DOLocalMove(origPosition + attackedToCenter, totalDuration);
				moveDefender.OnComplete(
					() =>
					{
						defenderLeader.transform.localPosition = origPosition;
					});

				// HUDs hide at the start of the lunge, after the particle interval.
				HideHUDs();
			});

			seq.AppendIntervalFix(this.leaderMoveToCenterDuration);

			// The null checks let cleanup run even when a particle reference was never set.
			seq.AppendCallbackFix(() =>
			{
				if (backParticle != null)
				{
					EffectPrefabPool.Despawn(backParticle);
				}

				if (frontParticle != null)
				{
					EffectPrefabPool.Despawn(frontParticle);
				}
			});

			// More than three attacking characters selects the larger sound group; 4 plays _02 and
			// 3 plays _01.
			if (msg.AttackCharacterCount > 3)
			{
				SoundModule.PlaySoundGroup("Bf_Stage_AllOutAttack_02");
			}
			else
			{
				SoundModule.PlaySoundGroup("Bf_Stage_AllOutAttack_01");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void StartHandle(ZenviRen.Presentation.AllOutAttackStartCutMessage msg)
		{
			// The timeline calls ShowSpeechBubble by key. That action pauses it for msg.Duration
			// while the leader speaks, then resumes it.
			string presentationPath = this.startSeqPath + this.AddRedIfOpponent();
			CardViewFaceData facePosition = CardDataRepository.FindCardViewFaceData(msg.LeaderName);
			var helper = DirectorTool.PlayOnce(presentationPath, this.frontLayers.transform);

			Transform leaderFacePivot = helper.transform.FindChildByName("LeaderFacePivot");
			Transform leaderImageGameObject = helper.transform.FindChildByName("LeaderImage");
			Sprite leaderSprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.LeaderName, "character");
			Image leaderImage = leaderImageGameObject.GetComponent<Image>();

			// glow
			Image glowImage = helper.transform.FindChildByName<Image>("LeaderImageGlow");
			Transform backgroundBox = helper.transform.FindChildByName("BackgroudBox");
			Transform rearEffectLayer = helper.transform.FindChildByName("RearEffectLayer");

			// Any speech still running from the attacker leader is cut before the start sequence
			// plays.
			if (attackerLeader.IsSpeaking)
			{
				attackerLeader.ForceSpeakEnd();
			}

			// Per-leader scale from presentation data. It is applied to the portrait and glow
			// below, and multiplied by 1.055 when a speech plays.
			float customScale = this.GetCustomScale(msg.LeaderName);

			// The box starts at 1 and its speech tween also targets 1, so it keeps its size.
			backgroundBox.transform.localScale = Vector3.one;

			// Called by the timeline; its duration argument is not used here.
			helper.ActionPool["ShowSpeechBubble"] = (duration) =>
			{
				bool activeSpeech = !StringExtMethod.IsNullOrEmpty(msg.Speech);

				// A SoundIndex of -1 or lower plays no voice. A dead leader uses the Cutscene
				// voice type instead of Eject0.
				if (msg.SoundIndex > -1)
				{
					VoiceHelper.PlayVoice(msg.LeaderName, (msg.IsLeaderDead ? VoiceHelper.VoiceType.Cutscene : VoiceHelper.VoiceType.Eject0), msg.SoundIndex);
				}

				// The face position from card data is scaled by OLDTOCARD_RATIO. The pivot is
				// passed to the bubble as its target object.
				leaderFacePivot.transform.localPosition = new Vector3(facePosition.FacePositionX, facePosition.FacePositionY, 0f)
					* MagicNumbers.OLDTOCARD_RATIO;

				// The pause comes first even with no speech, so the timeline always holds for
				// msg.Duration before resuming.
				Sequence sequenceShow = DOTween.Sequence();
				sequenceShow.AppendCallbackFix(() =>
				{
					helper.Pause();
				});
				if (activeSpeech)
				{
					sequenceShow.AppendCallbackFix(() =>
					{
						// The zoom lasts msg.Duration plus the configured bubble scale duration,
						// so it can outlast the pause.
						float scaleDuration = msg.Duration + CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration;

						leaderImage.transform.DOScale(customScale * 1.055f, scaleDuration);
						rearEffectLayer.transform.DOScale(1.055f, scaleDuration);
						backgroundBox.transform.DOScale(1f, scaleDuration);
						glowImage.transform.DOScale(customScale * 1.055f, scaleDuration);
						this.speechBubble.SetActive(true);
						this.speechBubble.GetOrAddComponent<Canvas>().overrideSorting = true;

						// The holder moves into the timeline with its local layout kept, and
						// returns to frontLayers once the disappearance finishes.
						this.speechBubbleHolder.transform.SetParent(helper.transform, false);
						this.speechBubbleHolder.transform.localPosition = this.GetSpeechBubblePosition(msg.LeaderName);
						this.speechBubble.Initialize(SpeechBubbleType.Shout, msg.LeaderName, msg.Speech, leaderFacePivot.gameObject, msg.DurationPerLetter);
						this.speechBubble.PlayAppearance();
					});
				}
				sequenceShow.AppendIntervalFix(msg.Duration);

				sequenceShow.AppendCallbackFix(() =>
				{
					helper.Play();
				});

				if (activeSpeech)
				{
					sequenceShow.AppendCallbackFix(() =>
					{
						this.speechBubble.PlayDisappearance(false, () =>
						{
							this.speechBubble.gameObject.SetActive(false);
							this.speechBubbleHolder.transform.SetParent(this.frontLayers.transform, false);
						});
					});
				}
			};

			// Searched from the timeline's parent. Its position is restored on completion because
			// the tall-screen shift below may move it.
			var leaderAnchorRect = helper.transform.parent.FindChildByName<RectTransform>("LeaderAnchor");
			var originalAnchorPos = leaderAnchorRect.anchoredPosition;
			helper.AddOnComplete(() =>
			{
				leaderAnchorRect.anchoredPosition = originalAnchorPos;
			});

			// Above a height-to-width ratio of 1.8, the anchor rises by 421.4 × (ratio − 1.78).
			// For example, 2160 by 1080 gives a ratio of 2.0 and a rise of about 92.7.
			var deviceRatio = (float)ResolutionModule.DeviceHeight / ResolutionModule.DeviceWidth;
			if (deviceRatio > 1.8f)
			{
				var imageContainerInCharacterCutIn = helper.transform.parent.FindChildByName("LeaderAnchor");
				float posY = 421.4f * (deviceRatio - 1.78f);

				var rectTransform = imageContainerInCharacterCutIn.GetComponent<RectTransform>();
				var origPosition = rectTransform.anchoredPosition;
				float originY = origPosition.y;
				rectTransform.anchoredPosition = rectTransform.anchoredPosition.OverrideY(originY + posY);
			}

			// Extra leader effects are removed when the start sequence completes. Timelines are
			// destroyed through DirectorTool and other objects through EffectTool.
			var leaderEffects = this.GetLeaderEffects(msg.LeaderName, helper.transform.parent, msg.Duration);
			if (leaderEffects != null)
			{
				foreach (var effect in leaderEffects)
				{
					var timeline = effect.GetComponent<PlayableDirectorHelper>();
					if (timeline != null)
					{
						helper.AddOnComplete(() =>
						{
							DirectorTool.Destroy(timeline.gameObject);
						});
					}
					else
					{
						var effectGo = effect;
						helper.AddOnComplete(() =>
						{
							EffectTool.Destroy(effectGo);
						});
					}
				}
			}

			// Both images are sized to the fixed card image height first, then scaled by the
			// leader's custom scale.
			leaderImage.sprite = leaderSprite;
			leaderImage.ResizeImageWithHeight(ZenviRen.Data.MagicNumbers.OLD_CARDIMAGE_HEIGHT);
			leaderImage.transform.localScale = Vector3.one * customScale;
			glowImage.sprite = leaderSprite;
			glowImage.ResizeImageWithHeight(ZenviRen.Data.MagicNumbers.OLD_CARDIMAGE_HEIGHT);
			glowImage.transform.localScale = Vector3.one * customScale;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private float GetCustomScale(string leaderName)
		{
			// Unknown leaders fall back to 1. Otherwise the BattleLineLeaderScale timing is used,
			// defaulting to 1.0.
			var leaderData = ZenviRen.Data.DB.LeaderDataRepository.Find(leaderName);
			if (leaderData == null)
				return 1f;

			var cardPresentationData = CardDataRepository.GetCardPresentationData(leaderName);
			var leaderPresentationData = cardPresentationData.LeaderPresentationData;

			return leaderPresentationData.TryGetEffectTiming("BattleLineLeaderScale", 1.0f);

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<GameObject> GetLeaderEffects(string leaderName, Transform parent, float duration)
		{
			// Returns null for unknown leaders or those whose leader skill is not usable.
			// Otherwise it returns the spawned effect objects, which may be an empty list.
			List<GameObject> helpers = new List<GameObject>();

			var leaderData = ZenviRen.Data.DB.LeaderDataRepository.Find(leaderName);
			if (leaderData == null)
			{
				return null;
			}

			if (!leaderData.LeaderSkillUsable)
			{
				return null;
			}

			Transform leaderImageTransform = parent.FindChildByName("LeaderImagePivot");
			Transform leaderAnchorTransform = parent.FindChildByName("LeaderAnchorPivot");
			Transform rearEffectLayerTransform = parent.FindChildByName("RearEffectLayer");


			var cardPresentationData = CardDataRepository.GetCardPresentationData(leaderName);
			var leaderPresentationData = cardPresentationData.LeaderPresentationData;

			// Checks three keys, LeaderGetEffect0 to LeaderGetEffect2. Each is delayed by its
			// BattleLineEffect timing, which defaults to 0.
			for (int i = 0; i < 3; i++)
			{
				float effectTiming = leaderPresentationData.TryGetEffectTiming($"BattleLineEffect{i}", 0);
				string effectName = $"LeaderGetEffect{i}";

				if (leaderPresentationData.EffectPrefab.ContainsKey(effectName))
				{
					TriggerPrefab effectData = leaderPresentationData.EffectPrefab[effectName];
					Transform parentTransform = parent;
					// Locations not listed keep the passed parent.
					switch (effectData.EffectLocation)
					{
						case EffectPosition.BattlelineLeaderImage:
							parentTransform = leaderImageTransform;
							break;
						case EffectPosition.BattlelineLeaderAnchor:
							parentTransform = leaderAnchorTransform;
							break;
						case EffectPosition.BattlelineLeaderRearEffect:
							parentTransform = rearEffectLayerTransform;
							break;
					}

					// Effect types other than these two spawn nothing.
					switch (effectData.EffectType)
					{
						case EffectType.ParticleSystem:
							var effectGo = EffectTool.PlayOnceDelayed(effectData.Prefab, effectTiming, parentTransform);
							// Opacity is reset to 1 so each spawn starts fully visible before any
							// fade below.
							RestoreMaterialOpacity(effectGo);
							helpers.Add(effectGo);
							break;
						case EffectType.Timeline:
							var helper = DirectorTool.PlayOnceDelayed(
								effectData.Prefab,
								parentTransform,
								effectTiming);

							RestoreMaterialOpacity(helper.gameObject);
							helpers.Add(helper.gameObject);
							break;
					}
				}
			}

			// The fade starts duration + BattleLineFade after this call and runs for
			// BattleLineFadeDuration, default 0.8 s. For example, 2 + 0.5 starts it at 2.5 s.
			// Alpha goes from 1 to 0, then is set back to 1.
			if (leaderPresentationData.EffectTiming.ContainsKey("BattleLineFade"))
			{
				var fadeDuration = leaderPresentationData.TryGetEffectTiming("BattleLineFade", 0f);
				var fadeStartDelay = duration + fadeDuration;
				var fadeTime = leaderPresentationData.TryGetEffectTiming("BattleLineFadeDuration", 0.8f);

				DOVirtualEx.DelayedCallFix(fadeStartDelay, () =>
				{
					foreach (var helper in helpers)
					{
						var particles = helper.transform.GetComponentsInChildren<ParticleSystem>();
						foreach (var particle in particles)
						{
							// UI particles are faded through a graphic property modifier; other
							// particles through a property block on their renderer.
							var uiParticle = particle.transform.GetComponent<UiParticles.UiParticles>();
							if (uiParticle != null)
							{
								var modifier = particle.transform.GetOrAddComponent<SetPropertyGraphic>();
								DOTweenEx.ToFloat(1.0f, 0f, fadeTime, (alpha) =>
								{
									modifier.SetFloat("_MainTex_OP", alpha);
								}).OnComplete(() =>
								{
									modifier.SetFloat("_MainTex_OP", 1f);
								});
							}
							else
							{
								var renderer = particle.GetComponent<ParticleSystemRenderer>();
								var materialBlock = new MaterialPropertyBlock();
								if (renderer != null)
								{
									DOTweenEx.ToFloat(1.0f, 0f, fadeTime, (alpha) =>
									{
										materialBlock.SetFloat("_MainTex_OP", alpha);
										renderer.SetPropertyBlock(materialBlock);
									}).OnComplete(() =>
									{

										materialBlock.SetFloat("_MainTex_OP", 1f);
										renderer.SetPropertyBlock(materialBlock);
									});
								}
							}
						}
					}
				});
			}

			return helpers;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RestoreMaterialOpacity(GameObject go)
		{
			// Sets _MainTex_OP to 1 on every particle system under the object, using the same two
			// paths as the fade.
			var particles = go.transform.GetComponentsInChildren<ParticleSystem>();
			foreach (var particle in particles)
			{
				var uiParticle = particle.transform.GetComponent<UiParticles.UiParticles>();
				if (uiParticle != null)
				{
					var modifier = particle.transform.GetOrAddComponent<SetPropertyGraphic>();
					modifier.SetFloat("_MainTex_OP", 1f);
				}
				else
				{
					var renderer = particle.GetComponent<ParticleSystemRenderer>();
					var materialBlock = new MaterialPropertyBlock();
					materialBlock.SetFloat("_MainTex_OP", 1f);

					if (renderer != null)
					{
						renderer.SetPropertyBlock(materialBlock);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Vector3 GetSpeechBubblePosition(string name)
		{
			// Per-leader bubble offsets inside the start sequence. Names not listed get (100,
			// 410), the same as the first case.
			switch (name)
			{
				case "SpiderManPeterParker":
					return (new Vector3(100f, 410f, 0));
				case "CaptainGalleniaCarolDanvers":
					return (new Vector3(208f, 410f, 0));
				case "Thanos":
					return (new Vector3(230f, 320f, 0));
				case "StarLordPeterQuill":
					return (new Vector3(0f, 470f, 0));
				case "WaspJanetVanDyne":
					return (new Vector3(210f, 250f, 0));
				case "BlackPantherTChalla":
					return (new Vector3(-193f, 419f, 0));
				case "IronManModel38TonyStark":
					return (new Vector3(-189f, 78f, 0));
				case "BlackWidowNatashaAlianovaRomanova":
					return (new Vector3(-178f, 409.0f, 0f));
				case "ThorThorOdinson":
					return (new Vector3(-150f, 0, 0));
				case "VenomEdwardBrock":
					return new Vector3(200f, 350f, 0f);
				case "SpiderManBlackSuitPeterParker":
					return (new Vector3(-200f, 260f, 0));
				case "IronManBlackAndGoldArmorTonyStark":
					return (new Vector3(200, 425f, 0));
				case "BlackPantherModernTChalla":
					return new Vector3(-130, 340f, 0);
			}

			return new Vector3(100f, 410f, 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void CameraHandle(ZenviRen.Presentation.AllOutAttackCameraMoveMessage msg)
		{
			// Blocks camera shakes until the camera-move timeline completes.
			this.onCameraMove = true;
			// The timeline drives the game camera through binding 0 and may call ShowHUDs by key.
			// The binding is cleared on completion so the camera is released.
			var helper = DirectorTool.PlayOnce(this.cameraMovePrefabPath, this.frontLayers.transform);
			helper.SetGenericBinding(0, this.gameCamera);
			helper.ActionPool["ShowHUDs"] = new Action<float>(this.ShowHUDs);

			helper.AddOnComplete(() =>
			{
				helper.SetGenericBinding(0, null);
				this.onCameraMove = false;
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void HideHUDs()
		{
			var msg = new ZenviRen.Presentation.HideHUDMessage();

			// Outside a presentation nothing happens. Each element is hidden only if it was
			// visible at the initialize query.
			if (this.onPresentation)
			{
				if (this.opponentHUDActivate)
				{
					msg = new ZenviRen.Presentation.HideHUDMessage();
					msg.IsOpponent = true;
					msg.Dispatch();
				}

				if (this.myHUDActivate)
				{
					msg = new ZenviRen.Presentation.HideHUDMessage();
					msg.IsOpponent = false;
					msg.Dispatch();
				}

				if (this.myHandActivate)
				{
					new HideMyHand().Dispatch();
				}

				if (this.opponentHandActivate)
				{
					new OpponentPlayerHandModule.HideHandMessage().Dispatch();
				}

				if (this.debugButton != null)
				{
					var debugRect = this.debugButton.GetComponent<RectTransform>();
					var debugPos = debugRect.anchoredPosition;

					// Slides the button 500 units up over 0.6 s from wherever it currently is.
					debugRect.DOAnchoredMove(debugPos + new Vector2(0, 500), 0.6f);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void ShowHUDs(float duration)
		{
			// Mirrors HideHUDs without moving the debug button. The duration parameter only fits
			// the timeline action signature and is ignored.
			if (this.onPresentation)
			{
				if (this.opponentHUDActivate)
				{
					var msg = new ZenviRen.Presentation.ShowHUDMessage();
					msg.IsOpponent = true;
					msg.Dispatch();
				}

				if (this.myHUDActivate)
				{
					var msg = new ZenviRen.Presentation.ShowHUDMessage();
					msg.IsOpponent = false;
					msg.Dispatch();
				}

				if (this.myHandActivate)
				{
					new ShowMyHand().Dispatch();
				}

				if (this.opponentHandActivate)
				{
					new OpponentPlayerHandModule.ShowHandMessage().Dispatch();
				}
			}
		}

		#endregion

		#region Normal Camera 

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void HideScreenHandle(ZenviRen.Presentation.AllOutAttackHideScreen msg)
		{
			this.HideScreen();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void HideScreen()
		{
			string path = "Prefabs/FX/Fx_SimpleFadeOut";

			// The fade is made the last sibling of root so it draws over the rest of the scene.
			var fadeHelper = DirectorTool.PlayOnce(path, this.root.transform, (obj) =>
			{
				obj.transform.SetAsLastSibling();
			});
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void EnergyUp(ZenviRen.Presentation.AllOutAttackEnergyUpMessage msg)
		{
			Transform origin;
			origin = this.attackerLeader.transform.FindChildByName("Billboard");

			string effectPath;

			// Plays on the attacker leader's billboard as the last sibling; the opponent gets the
			// red variant.
			effectPath = "Prefabs/CutScene/AllOutAttack/Fx_DuelLeader_MyLeader_AttackEnergyUp_Front" + this.AddRedIfOpponent();

			DirectorTool.PlayOnce(effectPath, origin, (obj) =>
			{
				obj.transform.SetAsLastSibling();
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void EnergyDown(ZenviRen.Presentation.AllOutAttackEnergyDownMessage msg)
		{
			Character character;
			foreach (var slotEnum in msg.AttackerSlotEnumList)
			{
				// Skips missing slots and empty slots. Each effect spawns on the character, then
				// moves to the character layer, keeping its world position, as the last sibling.
				Slot slot = this.battlefield.GetSlot(slotEnum);
				if (slot == null)
					continue;

				character = slot.Character;
				if (character == null)
					continue;

				string effectPath = "Prefabs/CutScene/AllOutAttack/Fx_DuelLeader_Billboard_AttackEnergyDown" + this.AddRedIfOpponent();
				var helper = DirectorTool.PlayOnce(effectPath, character.transform);
				if (helper == null) continue;
				helper.transform.SetParent(this.characterLayer);
				helper.transform.SetAsLastSibling();
			}
		}

		#region Vari Cut In
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void CutInAll(ZenviRen.Presentation.AllOutAttackShowCutIn msg)
		{
			if (this.attackerLeader.IsSpeaking)
			{
				this.attackerLeader.ForceSpeakEnd();
			}

			// Needs the group cut-in built by InitializeQuery; it is destroyed once it completes.
			this.allCutIn.gameObject.SetActive(true);

			this.allCutIn.Reset();
			this.allCutIn.SetOnComplete(() =>
			{
				DirectorTool.Destroy(allCutIn.gameObject);
			});
			this.allCutIn.Play();

			// The transition sound starts 0.2 s late.
			SoundModule.PlaySoundGroup("Bf_Stage_AllOutAttack_Transition", delaySoundTime: 0.2f);

			float delay = .3f;
			float fadeOutTime = 0.2f;
			float fadeInTime = 0.7f;

			// Curtain: wait 0.3 s, fade to alpha 0.7 over 0.2 s, hold for Duration − 0.8, then
			// fade out over 0.2 s. With a 3 s cut-in it holds 2.2 s and ends at 2.9 s.
			var curtain = this.CreateCurtain();
			var sequence = DOTween.Sequence();
			sequence.AppendIntervalFix(delay);
			sequence.Append(curtain.DOFade(fadeInTime, fadeOutTime));
			sequence.AppendIntervalFix(this.allCutIn.Duration - 0.5f - delay);
			sequence.Append(curtain.DOFade(0f, fadeOutTime));

			sequence.AppendCallbackFix(() =>
			{
				UnityEngine.Object.Destroy(curtain);
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Image CreateCurtain()
		{
			// A black image that starts fully transparent, stretched across frontLayers by anchors
			// from 0 to 1.
			GameObject obj = new GameObject("Curtain");
			Image image = obj.AddComponent<Image>();
			image.color = Color.black.OverrideAlpha(0);

			RectTransform rt = image.GetComponent<RectTransform>();
			rt.SetParent(this.frontLayers.transform, false);
			rt.anchorMax = new Vector2(1, 1);
			rt.anchorMin = new Vector2(0, 0);

			return image;
		}

		/// <summary>
		/// Returns a fresh value in [0.5, 1] on every read, so each use gets its own random factor.
		/// </summary>
		private static float Factor => UnityEngine.Random.Range(0.5f, 1f);

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void SideCutIn(ZenviRen.Presentation.AllOutAttackSideCutInMessage msg)
		{
			// The side picks the right-to-left or left-to-right prefab, then the red suffix is
			// added.
			string effectPath = (msg.IsRightSide ? this.rightCutInPath : this.leftCutInPath) + this.AddRedIfOpponent();

			var helper = DirectorTool.PlayOnce(effectPath, this.frontLayers.transform, (obj) =>
			{
				Image attackerBg = obj.FindChildByName<Image>("Character_add");
				Vector2 facePivot = obj.FindChildByName("FacePivot").GetComponent<RectTransform>().anchoredPosition;
				// The face offset in card space. Placing the image at FacePivot minus this offset
				// puts the character's face on the pivot.
				var faceVector = CardDataRepository.FindCardViewFaceData(msg.CardName).FacePosition.ToVector2() * MagicNumbers.OLDTOCARD_RATIO;

				Image backImage = obj.FindChildByName<Image>("Background");
				backImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.CardName, "bg", out CardDataImageResolution resolution);
				backImage.SetNativeSize();
				// The background is shown at native size and scaled by one over its resolution
				// scale.
				backImage.transform.localScale = Vector3.one / resolution.ResolutionScale();

				var characterSprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.CardName, "character");

				Action<Image> setImageForAttacker = (image) =>
				{
					image.sprite = characterSprite;
					image.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
					image.GetComponent<RectTransform>().anchoredPosition = (facePivot - faceVector);
					image.transform.localScale = Vector3.one;

					// These cases override the default scale or position for specific cards.
					switch(msg.CardName)
					{
						case "CarnageCletusKasady":
							image.transform.localScale = new Vector3(0.8f,0.8f, 1.0f);
							break;
						case "HulkbusterArmor":
							image.GetComponent<RectTransform>().anchoredPosition = new UnityEngine.Vector2(9.67f, -176.76f);
							image.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
							break;
					}
				};

				Image character = obj.FindChildByName<Image>("Character");
				setImageForAttacker(character);
				setImageForAttacker(attackerBg);
			});
			// Finishes any shake still registered for this helper, then starts a 0.099 s shake of
			// strength 60 and registers it under the helper's hash, so repeated triggers don't
			// overlap.
			helper.ActionPool["Shake"] = (duration) =>
			{
				Tween t = ActiveTweenPool.Instance.FindTween(helper.GetHashCode());
				if (t != null)
					t.Complete();

				var tweener = helper.transform.DOShakePosition(0.099f, 60f, 150, 90, false);
				ActiveTweenPool.Instance.Add(helper.GetHashCode(), tweener);
			};
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void SetFinishShotEffect(ZenviRen.Presentation.AllOutAttackSetFinishEffect msg)
		{
			// Expects the slot for CardId to exist and hold a character; none are null-checked.
			Slot slot = this.battlefield.GetSlot(msg.CardId);
			Character character = slot.Character;
			CardData cardData = CardDataRepository.GetCardData(character.Card.Name);

			Sequence seq = DOTween.Sequence();
			seq.AppendCallbackFix(() =>
			{
				string effect = "Prefabs/CutScene/AllOutAttack/Fx_Duel_AlloutFinish" + this.AddRedIfOpponent();

				EffectTool.PlayOnce(effect, character.BillboardTransform);
			});

			// The speedline starts 0.08 s after the backstep duration.
			seq.AppendIntervalFix(msg.BackstepDuration + 0.080000006f);

			seq.AppendCallbackFix(() =>
			{
				// Only character cards get the speedline; the finish effect above plays for any
				// card.
				if (!cardData.cardType.IsCharacterCard())
					return;

				string effect = "Prefabs/CutScene/AllOutAttack/Fx_Duel_AlloutFinish_Speedline" + this.AddRedIfOpponent();

				var fxHelper = DirectorTool.PlayOnce(effect, this.root.transform);
				// Runs at 0.3 speed. It is placed on the attacker, faced toward the defender
				// leader, then pitched a further 90 degrees on x.
				fxHelper.SetTimeScale(0.3f);
				fxHelper.transform.position = character.transform.position;

				fxHelper.transform.LookAt(this.defenderLeader.transform);
				Vector3 euler = fxHelper.transform.localEulerAngles;
				fxHelper.transform.localEulerAngles = new Vector3(euler.x + 90F, euler.y, euler.z);
			});
		}
		#region Shake Camera 

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void ShakeCamera(ZenviRen.Presentation.CombatAdvanceComplete msg)
		{
			this.ShakeCameraInner();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void ShakeCamera(ZenviRen.Presentation.ProjectileHit msg)
		{
			this.ShakeCameraInner();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShakeCameraInner()
		{
			// Skipped while another shake runs, during the camera move, or outside a presentation.
			if (this.onCameraShake || this.onCameraMove || !this.onPresentation)
			{
				return;
			}
			this.onCameraShake = true;

			Tweener tweener;
			// After a character cut-in, a dark overlay plays at half speed and is despawned after
			// its duration. The shake runs at time scale 0.1, so its 0.1 s stretches to about 1 s.
			if (this.lastCutIn)
			{
				GameObject fade = EffectPrefabPool.Spawn("Prefabs/CutScene/AllOutAttack/Fx_AllOutSimpleBlack", this.root.transform);
				Canvas canvas = fade.GetOrAddComponent<Canvas>();
				canvas.worldCamera = this.gameCamera.GetComponent<Camera>();
				PlayableDirectorHelper timeline = fade.GetComponent<PlayableDirectorHelper>();
				timeline.SetTimeScale(0.5f);
				DOVirtualEx.DelayedCallFix(timeline.Duration, () =>
				{
					EffectPrefabPool.Despawn(fade);
				});

				tweener = ShortcutExtensions.DOShakePosition(this.gameCamera.transform, 0.1f, 0.25f, 150, 90, false);
				tweener.timeScale = 0.1f;

			}
			else
			{
				// Normal shake: 0.3 s, strength 0.3, vibrato 60.
				tweener = ShortcutExtensions.DOShakePosition(this.gameCamera.transform, 0.3f, 0.3f, 60, 90, false);
			}
			// The flag clears only when the tween completes, which allows the next shake.
			tweener.OnComplete(() => { this.onCameraShake = false; });
		}

		#endregion
		#region Character Cut In

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void CharacterCutIn(ZenviRen.Presentation.AllOutAttackCharacterCutInMessage msg)
		{
			// Marks that a character cut-in played, so later shakes use the darkened slow variant.
			this.lastCutIn = true;

			string effect = this.characterCutInPath + this.AddRedIfOpponent();

			DirectorTool.PlayOnce(effect, this.frontLayers.transform, (obj) =>
			{
				Image backImage = obj.FindChildByName<Image>("BackImage");

				backImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.CardName, "bg");

				GameObject characterObj = obj.FindChildByName("Character");

				Sprite characterSprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.CardName, "character");

				// Every Image under Character gets the same sprite and the fixed card height.
				Image[] images = characterObj.GetComponentsInChildren<Image>();
				for (int i = 0; i < images.Length; i++)
				{
					Image image = images[i];
					image.sprite = characterSprite;
					image.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
				}
			});
		}

		#endregion
		#region Handlers

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		void EndPresentation(ZenviRen.Presentation.AllOutAttackEndMessage msg)
		{
			// Cleared, which also stops further shakes and HUD toggles from acting.
			this.onPresentation = false;

			if (this.optionModule.LockOption == false)
				this.optionModule.Reset();

			// The camera eases back over 0.5 s to the transform captured at registration.
			this.gameCamera.transform.DOLocalMove(originalCameraPosition, 0.5f);
			this.gameCamera.transform.DORotate(originalCameraRotation, 0.5f);

			if (this.debugButton != null)
			{
				RectTransform debugRect = this.debugButton.GetComponent<RectTransform>();
				debugRect.DOAnchoredMove(this.debugButtonOriginalPosition, 0.6f);
			}
			ShowHUDs(0);
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string AddRedIfOpponent()
		{
			// Suffix that selects the opponent's variant of a prefab path.
			return isMyLeader ? string.Empty : "_Red";
		}

		#region Group Cut In

		[MethodImpl(MethodImplOptions.NoInlining)]
		private PlayableDirectorHelper CreateCutIn(List<string> characterNames)
		{
			// The layout is chosen by count: 1 name gives TypeA, 3 give TypeC. More than 12 names
			// overrun the SPEECH_BALLOON_TARGET table and indexing throws.
			char typeLetter = (char)('A' + characterNames.Count - 1);
			string prefabPath = "Prefabs/CutScene/AllOutAttackType" + typeLetter;
			GameObject cutInObject = EffectPrefabPool.Spawn(prefabPath, this.frontLayers.transform);
			PlayableDirectorHelper cutInHelper = cutInObject.GetOrAddComponent<PlayableDirectorHelper>();
			Holder.Add(cutInHelper);

			// Names the child that hosts the speaker; with 5 names the last character goes into
			// AllOutAttackCut04.
			string speechTarget = SPEECH_BALLOON_TARGET[characterNames.Count - 1];
			string speakerName = null;
			GameObject speakerObject = null;

			string cutInEffectPath = "Prefabs/FX/Fx_allout_attack_cut_bg_01";
			GameObject cutInEffectObject = EffectPrefabPool.Spawn(cutInEffectPath, this.frontLayers.transform);
			this.cutInEffect = cutInEffectObject.GetComponent<ParticleSystem>();
			this.cutInEffect.gameObject.SetActive(false);

			// Non-speaker names fill children in order. The offset rises by one once the speaker's
			// child is passed, so that child is skipped. The last name takes the speaker's child
			// directly.
			int childOffset = 0;
			for (int i = 0; i < characterNames.Count; i++)
			{
				string characterName = characterNames[i];
				Transform container;
				if (i == characterNames.Count - 1)
				{
					container = cutInObject.transform.FindChildByName("AllOutAttack" + speechTarget);
					speakerName = characterName;
					speakerObject = container.gameObject;
					childOffset--;
				}
				else
				{
					container = cutInObject.transform.GetChild(i + childOffset);
					if (container.name.Contains(speechTarget))
					{
						childOffset++;
						container = cutInObject.transform.GetChild(i + childOffset);
					}
				}

				// The cut number is parsed from the container name after AllOutAttackCut;
				// AllOutAttackCut07 gives 7. A name that can't be parsed throws.
				int cutNumber = StringExtMethod.ToInt(container.name.Substring("AllOutAttackCut".Length), -1);
				if (cutNumber < 0)
				{
					throw new Exception("AllOutAttackModule - Cannot get currentCutNumber from container's name");
				}

				InitCut(container, characterName, characterNames.Count, cutNumber);
			}

			// The speaker is the last name. Its finish word shows in the cut-in's own bubble only
			// when both the key and its translation are non-empty.
			CardData speakerData = CardDataRepository.GetCardData(speakerName);
			if (speakerData != null)
			{
				string finishWord = LocalizationDataRepository.TranslateText(speakerData.finishWordKey);
				if (!StringExtMethod.IsNullOrEmpty(speakerData.finishWordKey) && !StringExtMethod.IsNullOrEmpty(finishWord))
				{
					Transform speech = cutInObject.transform.FindChildByName("Speech");
					speech.gameObject.SetActive(true);
					Transform speechBubbleTransform = speech.transform.FindChildByName("SpeechBubble");
					SpeechBubble cutInSpeechBubble = speechBubbleTransform.GetComponent<SpeechBubble>();
					cutInSpeechBubble.Initialize(SpeechBubbleType.Shout, speakerData.name, finishWord, speakerObject, 0.02f);
					cutInSpeechBubble.PlayAppearance();
				}
			}

			// The cut-in sorts at 999 and its particle effect at 1000, both under the shared
			// speech bubble at 1500.
			Canvas cutInCanvas = cutInHelper.GetOrAddComponent<Canvas>();
			cutInCanvas.overrideSorting = true;
			cutInCanvas.sortingOrder = 999;

			Canvas cutInEffectCanvas = this.cutInEffect.GetOrAddComponent<Canvas>();
			cutInEffectCanvas.overrideSorting = true;
			cutInEffectCanvas.sortingOrder = 1000;

			return cutInHelper;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitCut(Transform container, string characterName, int cutInCharacterCount, int cutNumber)
		{
			// Each cut gets its images, an offset looked up by name, character count and cut
			// number, and a looping shake.
			Image characterImage = container.FindChildByName<Image>("Character");
			Image bgImage = container.FindChildByName<Image>("Background");
			Vector2 facePosition = CardDataRepository.FindCardViewFaceData(characterName).FacePosition.ToVector2();
			BattleLineAttackCutOffset cutOffset = CardDataRepository.FindBattleLineAttackCutOffset(characterName, cutInCharacterCount, cutNumber);

			SetCutImage(characterImage, bgImage, characterName);
			SetCutOffset(characterImage, facePosition, cutOffset);
			SetCutShakeTween(characterImage, bgImage);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetCutImage(Image characterImage, Image bgImage, string characterName)
		{
			Sprite characterSprite = AssetBundleManager.LoadCardAsset<Sprite>(characterName, "character");
			Sprite bgSprite = AssetBundleManager.LoadCardAsset<Sprite>(characterName, "bg");

			characterImage.sprite = characterSprite;
			bgImage.sprite = bgSprite;
			characterImage.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetCutOffset(Image characterImage, Vector2 facePosition, BattleLineAttackCutOffset cutOffset)
		{
			// Moves the image so the face sits at the container origin, then adds the configured
			// offset. With face (10, 20), ratio r and offset (5, 0), it lands at (5 − 10r, −20r).
			characterImage.transform.localPosition = -facePosition * MagicNumbers.OLDTOCARD_RATIO + (Vector2)cutOffset.Position;
			characterImage.transform.localScale = cutOffset.Scale;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetCutShakeTween(Image characterImage, Image bgImage)
		{
			// Existing tweens on both images are killed so repeated setup does not stack shakes.
			characterImage.transform.DOKill();
			bgImage.transform.DOKill();

			float strength = 500f;
			int vibrato = 50;
			float shakeDuration = 15f;

			// Each shake draws separate factors for duration (7.5–15 s) and strength (2.5–5) and
			// loops without end.
			Tweener characterShake = characterImage.transform.DOShakePosition(shakeDuration * Factor, strength / 100f * Factor, vibrato, 90, false).SetLoops(-1);
			Tweener bgShake = bgImage.transform.DOShakePosition(shakeDuration * Factor, strength / 100f * Factor, vibrato, 90, false).SetLoops(-1);

			Holder.Add(characterShake);
			Holder.Add(bgShake);
		}

		#endregion
	}
}
