using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using static ZenviRen.Message;
using ZenviRen.Presentation;
using ZenviRen.UI;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UiParticles;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using static EvtaRel.PlayerNoExtMethod;

namespace ZenviRen.DuelScene
{
	using static ZenviRen.Data.DB;
	internal partial class TriggerShotModule : TriggerShotModuleBase
	{
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls HandlePresentation/Effect/GetThanosImages and msg.MyLeader, local steps whose bodies the code does not hold.
		[Handler]
		void OnHandle(ThanosLeaderSkillTriggerMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;

			var timing = msg.Trigger.TriggerTiming;

			DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {	HandlePresentation(null); });

			DOVirtualEx.DelayedCallFix(timing["AttackStartTime"], () => {	Effect(msg.MyLeader.PlayerNo); });

			DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () => {	HandlePresentation(GetThanosImages()); });
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls WebShotStart/HitEffect/WebReturnStart/WebShotEnd and msg.MyLeader, local steps whose bodies the code does not hold.
		[Handler]
		void OnHandle(SpiderManLeaderSkillTriggerMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;

			var timing = msg.Trigger.TriggerTiming;

			var easing = msg.Trigger.TriggerEasing;

			var web = EffectPrefabPool.Spawn(prefab["Web"].Prefab, FrontLayerCanvas.transform);

			var movePivot = web.transform.FindChildByName("MovePivot");

			var webHit = movePivot.transform.FindChildByName("Fx_Web");

			var dust = movePivot.transform.FindChildByName("Fx_TrailDust");

			// The web, the hit and the dust are spawned hidden and are switched on later by the
			// timed steps.
			webHit.SetActive(false);

			dust.SetActive(false);

			web.SetActive(false);

			var myCanvasRect = FrontLayerCanvas.GetComponent<RectTransform>();

			var camera = FrontLayerCanvas.worldCamera;

			var handPos = GetPivotPositionAt(msg.MyLeader.FigureImage.transform,prefab["Pivot"]);

			var webCanvasPos = camera.WorldToCanvasPosition(myCanvasRect,handPos);

			web.transform.localPosition = webCanvasPos;
				movePivot.transform.localPosition = Vector3.zero;

			var webPivotScale = web.transform.FindChildByName("Pivot");
				webPivotScale.transform.localPosition = Vector3.zero;

			var opponentBoard = GetBattlefieldBoard(msg.MyLeader.PlayerNo.GetOppositePlayerNo());

			var icon = opponentBoard.ResourcesIcon;
				 var iconPos = icon.transform.position;

			var targetCanvasPos = camera.WorldToCanvasPosition(myCanvasRect,iconPos);

			var targetPivot = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_Default_Pivot", FrontLayerCanvas.transform);

			// A pivot from the pool is used to turn the icon's canvas position back into a world
			// position. It is returned to the pool as soon as that position has been read.
			var targetRect = targetPivot.GetComponent<RectTransform>();

				  targetRect.anchoredPosition = targetCanvasPos;

				  var targetPos = targetRect.transform.position;

			var entityAIsMine = msg.MyLeader.PlayerNo == DuelSceneMainModule.MyPlayerNo;

			var webRenderer = webHit.FindChildByName<Renderer>("Web");
				// The web renders at sorting order 19 when the leader is on the local player's
				// side and at 21 when it is on the opponent's. This keeps its layering consistent
				// with each side's board.
				webRenderer.sortingOrder = entityAIsMine ? 19 : 21;

			EffectPrefabPool.Despawn(targetPivot);

			// Each step is scheduled from the TriggerTiming value under its key, so the order on
			// screen follows those times and not the order of these calls. A key that is missing
			// from the dictionary throws here before any step is scheduled.
			DOVirtualEx.DelayedCallFix(timing["WebStartTime"], () => { WebShotStart(); });

			var webScreen = EffectPrefabPool.Spawn(prefab["WebScreen"].Prefab, FrontLayerCanvas.transform);
			webScreen.GetOrAddComponent<RectTransform>().anchoredPosition = targetCanvasPos;

			webScreen.SetActive(false);

			DOVirtualEx.DelayedCallFix(timing["WebHitStartTime"], () => { HitEffect(); });

			DOVirtualEx.DelayedCallFix(timing["WebReturnStartTime"], () => { WebReturnStart(); });

			// The shot is closed at the trigger's total Duration, so Duration should not be
			// shorter than WebReturnStartTime.
			DOVirtualEx.DelayedCallFix(msg.Trigger.Duration, () => { WebShotEnd(); });
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls BlackPantherSkillCast/BlackPantherSkillFire, local steps whose bodies the code does not hold.
		[Handler]
		void OnHandle(BlackPantherLeaderSkillTriggerMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;

			var timing = msg.Trigger.TriggerTiming;

			DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { BlackPantherSkillCast(); });

			DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () => { BlackPantherSkillFire(); });
		}
#endif

		[Handler]
		void OnHandle(VenomLeaderSkillTriggerMessage msg)
		{
			var triggerPrefab = msg.Trigger.TriggerPrefab;

			GameObject presentation = PlayTriggerPrefab(msg.Leader, triggerPrefab["Venom"]);

			var textureTarget = presentation.GetComponent<MainTextureTargetContainer>();

			// The presentation prefab may have no MainTextureTargetContainer, and in that case no
			// texture or size is applied.
			if (textureTarget != null)
			{
				var leaderImage = msg.Leader.FigureImage;

				textureTarget.Apply(leaderImage.sprite);

				foreach (var particle in textureTarget.UiParticleTargets)
				{
					var particleMain = particle.ParticleSystem.main;

					// With 3D start size on, each particle is sized to the leader image's rect
					// width and height in X and Y. Z stays at 1 so the quad keeps unit depth.
					particleMain.startSize3D = true;

					particleMain.startSizeX = new ParticleSystem.MinMaxCurve(leaderImage.rectTransform.rect.width);

					particleMain.startSizeY = new ParticleSystem.MinMaxCurve(leaderImage.rectTransform.rect.height);
					particleMain.startSizeZ = new ParticleSystem.MinMaxCurve(1f);
				}
			}
		}

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls IronManStart, a local step whose body the code does not hold.
		[Handler]
		void OnHandle(IronManLeaderSkillTriggerMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;

			var timing = msg.Trigger.TriggerTiming;

			DOVirtualEx.DelayedCallFix(timing["ResourceEffectStartTime"], () => { IronManStart(); });
		}
#endif

		[Handler]
		void OnHandle(WaspLeaderSkillTriggerMessage msg)
		{
			// Starts the coroutine through Chore. The coroutine only waits one frame and then
			// ends.
			Chore.Execute(WaitPresentationMessage, msg.Trigger);
		}

		IEnumerator WaitPresentationMessage(TriggerPresentationData trigger)
		{
			yield return null;
		}

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls LeaderShot/Silence, local steps whose bodies the code does not hold.
		[Handler]
		void OnHandle(EbonyMawSlienceTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;

			var prefab = msg.Trigger.TriggerPrefab;

			DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { LeaderShot(); });

			DOVirtualEx.DelayedCallFix(timing["TargetDebuffStartTime"], () => { Silence(msg.Targets); });
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls CorvusFire/Shake/Swipe/CorvusHit, local steps whose bodies the code does not hold.
		[Handler]
		void OnHandle(CorvusTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;

			var fromCharater = msg.From.Character;

			var prefab = msg.Trigger.TriggerPrefab;

			DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { CorvusFire(); });

			DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () => { Shake(); });

			DOVirtualEx.DelayedCallFix(timing["SwipeStartTime"], () => { Swipe(); });

			DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () => { CorvusHit(); });
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls LeiKungChargeStart/LeiKungFire, local steps whose bodies the code does not hold.
		[Handler]
		void OnHadle(LeiKungTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;

			var prefab = msg.Trigger.TriggerPrefab;

			var startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

			DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { LeiKungChargeStart(); });

			DOVirtualEx.DelayedCallFix(timing["FireStartTime"], () => { LeiKungFire(); });
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls BlackDwarf, a local step whose body the code does not hold.
		[Handler]
		void OnHandle(BlackDwarfTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;

			var prefab = msg.Trigger.TriggerPrefab;

			DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { BlackDwarf(); });
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls ThornPlant/MultiHitTask/OnHit/Disable/Enable, local steps whose bodies the code does not hold.
		[Handler]
		void OnHandle(BlackMambaTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;

			var prefab = msg.Trigger.TriggerPrefab;

			var character = msg.From.Character;

			var pivotPos = GetPivotPositionAt(character.BillboardTransform, prefab["Pivot"]);

			DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { ThornPlant(msg.From); });

			DOVirtualEx.DelayedCallFix(timing["ShootStartTime"], () => { new MultiHitTask(OnHit, msg).Run(); });

			DOVirtualEx.DelayedCallFix(timing["DebuffStartTime"], () => { Disable(msg.Targets); });

			// Enable runs at Duration to undo the Disable from DebuffStartTime. The targets stay
			// disabled for the time between those two points.
			DOVirtualEx.DelayedCallFix(msg.Trigger.Duration, () => { Enable(msg.Targets); });
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls ShlouHit/Damage, local steps whose bodies the code does not hold.
		[Handler]
		void OnHandle(ShouLaoTriggerMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;

			var hitData = msg.Trigger.HitData;

			var timing = msg.Trigger.TriggerTiming;

			DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>{ ShlouHit(); });

			DOVirtualEx.DelayedCallFix(timing["FireStartTime"],()=>{ Damage(hitData,msg); });
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls ThunderBallFire, a local step whose body the code does not hold.
		[Handler]
		void OnHandle(ThunderBallTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;

			var prefab = msg.Trigger.TriggerPrefab;

			DOVirtualEx.DelayedCallFix(timing["HitStartTime"],()=>{ ThunderBallFire(); });
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls LeaderShot and CardImage.Instance/ShaderPropertyID, a local step and a card-image model the code does not hold.
		[Handler]
		void OnHandle(BlackoutTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;

			var prefab = msg.Trigger.TriggerPrefab;

			var easing = msg.Trigger.TriggerEasing;
			var character = msg.From.Character;
			var myImage = character.FigureImageTransform.GetComponent<Image>();

			// Only the first target is used, so Targets must hold at least one entry or indexing
			// throws.
			var target = msg.Targets[0];
			var targetCharacter = target.Character;
			var targetImage = targetCharacter.FigureImageTransform.GetComponent<Image>();

			var material = BundleResources.Load<Material>("Materials/Ch_slot_Invert");
			// Builds a tween that animates the lerp value, from 0 to 1 when enabled is true and
			// from 1 to 0 otherwise. materialTarget is given the material, and each step writes
			// the value to its lerp property.
			Func<bool, Image, float, Tween> createMaterialControlTween = delegate(bool enabled, Image materialTarget, float duration)
			{
				var lerp = enabled ? 0f : 1f;
				var lerpTO = enabled ? 1f : 0f;
				materialTarget.material = material;

				return DOTween.To(delegate{ return lerp; }, delegate (float x)
				{
					lerp = x;
					materialTarget.material.SetFloat(ShaderPropertyID._Lerp, x);
				}, lerpTO, duration)
				.SetEase(Ease.OutSine)
				;
			};

			// Reparents the object under the CardImage root and then restores the sibling index it
			// had under its old parent. SetAsLastSibling runs before SetSiblingIndex, so the
			// object ends at the old index when the new parent has enough children, and last
			// otherwise.
			Action<GameObject> setToRootPosition = (actionObject)=>{var index  = actionObject.transform.GetSiblingIndex();
				  						   actionObject.transform.SetParent(CardImage.Instance.transform);
				  						   actionObject.transform.SetAsLastSibling();
				  						   actionObject.transform.SetSiblingIndex(index);};

			DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { LeaderShot(); });

			DOVirtualEx.DelayedCallFix(timing["FirstDisappearStartTime"], () => {

				setToRootPosition(myImage.gameObject);
				createMaterialControlTween(true, myImage, 1).Play();

				setToRootPosition(targetImage.gameObject);
				createMaterialControlTween(true, targetImage, 1).Play();
			});

			DOVirtualEx.DelayedCallFix(timing["AppearBehindStartTime"], () =>
			{
				setToRootPosition(targetImage.gameObject);
				// The target image's lerp is set straight to 1 on the shared material rather than
				// tweened. Anything else that renders with this material sees the same value.
				material.SetFloat(ShaderPropertyID._Lerp, 1);

				setToRootPosition(myImage.gameObject);
				createMaterialControlTween(false, myImage, 1).Play();
			});

			DOVirtualEx.DelayedCallFix(timing["SecondDisappearStartTime"], () =>
			{
				createMaterialControlTween(false, myImage, 1).Play();
				createMaterialControlTween(false, targetImage, 1).Play();
			});

			// Runs 0.01 seconds before Duration, so the images drop their material just before the
			// sequence ends. If Duration is under 0.01 the delay is negative.
			DOVirtualEx.DelayedCallFix(msg.Trigger.Duration - 0.01f, () =>
			{
				targetImage.material = null;
				myImage.material = null;
			});
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls ProximaScanStart, a local step whose body the code does not hold.
		[Handler]
		void OnHandle(ProximaTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;

			var prefab = msg.Trigger.TriggerPrefab;

			DOVirtualEx.DelayedCallFix(timing["ScanStartTime"], () => { ProximaScanStart(); });
		}
#endif

		void InitializeCutIn(GameObject obj, string cardName)
		{
			var backgroundImageRenderer = obj.FindChildByName<Image>("Background");
			var characterImageRenderer = obj.FindChildByName<Image>("Character");
			var characterAddImageRenderer = obj.FindChildByName<Image>("Character_add");
			var facePivotPosition = obj.FindChildByName("FacePivot").GetComponent<RectTransform>().anchoredPosition;
			var imageData = CardDataRepository.FindCardViewFaceData(cardName);
			// The face offset is scaled by OLDTOCARD_RATIO so it matches images resized to
			// OLD_CARDIMAGE_HEIGHT. The character's anchored position is then moved by the face
			// pivot minus that offset.
			var facePosition = imageData.FacePosition.ToVector2() * MagicNumbers.OLDTOCARD_RATIO;

			backgroundImageRenderer.sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "bg");
			backgroundImageRenderer.SetNativeSize();
			backgroundImageRenderer.transform.localScale = Vector3.one;
			var characterSprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "character");
			characterImageRenderer.sprite = characterSprite;
			characterImageRenderer.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
			characterImageRenderer.transform.localScale = Vector3.one;
			characterImageRenderer.GetComponent<RectTransform>().anchoredPosition = facePivotPosition - facePosition;

			// The additive character layer is optional in the cut-in prefab. When it is present it
			// shares the sprite, size and position of the main character image.
			if (characterAddImageRenderer != null)
			{
				characterAddImageRenderer.sprite = characterSprite;
				characterAddImageRenderer.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
				characterAddImageRenderer.transform.localScale = Vector3.one;
				characterAddImageRenderer.GetComponent<RectTransform>().anchoredPosition = facePivotPosition - facePosition;
			}
		}
	}
}
