/*
 * Runs the world-map cutscene's dialogue layer. Initialize builds a lookup of character-box
 * templates from a loaded prefab and creates a ribbon banner under this object. It must run before
 * ShowRibbon or HideRibbon, which use that ribbon. GetBoxTemplate picks a layout for each slot
 * based on which other slots hold a box. Each animated action calls
 * CutsceneController.IncreasePlayingShotCount before it starts, decrements it when its tween
 * completes, and registers the tween with the tween keeper.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using IxmeZa;
using ZenviRen.CommonTools;
using static ZenviRen.Data.DB;

namespace ZenviRen.Cutscene
{
	public partial class WorldmapDialogue : DialogueBase
	{
		public WorldmapDialogue()
		{
			// Filled once by Initialize with one entry per CharacterBoxWorldType value.
			templates = new Dictionary<CharacterBoxWorldType, CharacterBoxTemplate>();
		}

		public void Initialize()
		{
			base.Initialize();

			var resource = BundleResources.Load<GameObject>("Prefabs/Cutscene/CharacterBox Templates");

			var boxes = resource.FindChildByName("CharacterBox World");
			// Each enum value needs a child with the same name under "CharacterBox World".
			// Dictionary.Add throws on a duplicate key, so a second Initialize call on the same
			// instance fails here.
			foreach (CharacterBoxWorldType boxType in System.Enum.GetValues(typeof(CharacterBoxWorldType)))
			{
				CharacterBoxTemplate template = boxes.FindChildByName<CharacterBoxTemplate>(boxType.ToString());
				templates.Add(boxType, template);
			}


			ribbon = new GameObject("Ribbon");
			Image image = ribbon.AddComponent<Image>();
			RectTransform ribbonRect = ribbon.GetOrAddComponent<RectTransform>();

			ribbonRect.SetParent(transform);
			ribbonRect.localPosition = Vector3.zero;
			ribbonRect.localRotation = Quaternion.identity;
			ribbonRect.localScale = Vector3.one;

			// Stretches the ribbon across the parent's full width at its vertical centre; the
			// zeroed x offsets make the width exactly the parent's, and the y offsets are kept.
			ribbonRect.anchorMin = new Vector2(0, 0.5f);
			ribbonRect.anchorMax = new Vector2(1, 0.5f);
			ribbonRect.offsetMin = new Vector2(0, ribbonRect.offsetMin.y);
			ribbonRect.offsetMax = new Vector2(0, ribbonRect.offsetMax.y);

			GameObject text = new GameObject("Text");
			text.transform.SetParent(ribbonRect);
			text.transform.localPosition = Vector3.zero;
			text.transform.localRotation = Quaternion.identity;
			text.transform.localScale = Vector3.one;
			ribbonText = text.AddComponent<Text>();
			// Zero anchors and offsets make the text fill the ribbon's rect.
			ribbonText.rectTransform.anchorMin = Vector2.zero;
			ribbonText.rectTransform.anchorMax = Vector2.one;
			ribbonText.rectTransform.offsetMin = Vector2.zero;
			ribbonText.rectTransform.offsetMax = Vector2.zero;

			ribbonText.font = Localization.FontManager.FindFont("AnimeAce2_reg");
			ribbonText.fontSize = 20;
			ribbonText.color = Color.black;
			ribbonText.alignment = TextAnchor.MiddleCenter;
			ribbonText.horizontalOverflow = HorizontalWrapMode.Wrap;

			CanvasGroup cg = ribbon.AddComponent<CanvasGroup>();
			// The ribbon starts fully transparent until ShowRibbon fades it in.
			cg.alpha = 0;
		}

		/// <summary>
		/// The layout for a slot depends on which other slots are filled. For slot 0, box 2 present
		/// gives TrioLeftWeighted, even if box 3 is also present; box 3 alone gives
		/// TrioRightWeighted; neither gives Duo. Any index other than 0 to 3 logs an error and
		/// returns null.
		/// </summary>
		public override CharacterBoxTemplate GetBoxTemplate(int index)
		{
			switch (index)
			{
				case 0:
					if (GetBox(2) != null)
						return templates[CharacterBoxWorldType.World1TrioLeftWeighted];
					if (GetBox(3) != null)
						return templates[CharacterBoxWorldType.World1TrioRightWeighted];
					return templates[CharacterBoxWorldType.World1Duo];
				case 1:
					if (GetBox(3) == null)
						return templates[CharacterBoxWorldType.World2Duo];
					return templates[CharacterBoxWorldType.World2Trio];
				case 2:
					return templates[CharacterBoxWorldType.World3];
				case 3:
					return templates[CharacterBoxWorldType.World4];
				default:
					Debug.LogError("잘못된 인덱스 접근입니다.");
					return null;
			}
		}

		public override void OpenSpeechBubble(string key, string text)
		{
			CharacterBox owner = GetBox(key);
			// The bubble is placed at the speaker's local position plus its own offset and is tied
			// to the speaker's FacePivot.
			base.OpenSpeechBubble(key, owner.transform.localPosition + owner.GetSpeechBubbleOffset(), text, owner.FacePivot.gameObject);
		}

		public void FireProjectile(string from, string to, string projectilePath, string hitEffectPath)
		{
			// This shot counts as playing until the OnComplete callback below decrements it.
			CutsceneController.IncreasePlayingShotCount();

			CharacterBox fromBox = GetBox(from);
			CharacterBox toBox = GetBox(to);

			ParticleSystem bullet = BundleResources.Load<ParticleSystem>(projectilePath);
			ParticleSystem projectile = Instantiate<ParticleSystem>(bullet);
			projectile.transform.SetParent(transform);

			projectile.transform.position = fromBox.FacePivot.position;
			projectile.transform.localRotation = Quaternion.identity;
			projectile.transform.localScale = Vector3.one;
			projectile.Play();

			float projectileTime = 0.3f;

			float startTime = 0;
			Sequence mySequence = DOTween.Sequence();
			// A zero-length step keeps the projectile at its start point, then it travels for 0.3
			// s with OutQuad easing to the target's face pivot.
			mySequence.Append(projectile.transform.DOMove(projectile.transform.position, startTime));
			mySequence.Append(projectile.transform.DOMove(toBox.FacePivot.position, projectileTime).SetEase(Ease.OutQuad));
			mySequence.OnComplete(() =>
			{
				// The hit effect is spawned at the projectile's transform and reparented to this
				// dialogue before the projectile is destroyed.
				EffectTool.PlayOnce(hitEffectPath, projectile.transform, true, effect => effect.transform.SetParent(transform), null, false);
				CutsceneController.DecreasePlayingShotCount();
				Object.Destroy(projectile.gameObject);
			});
			CutsceneController.EasyAddToTweenKeeper(mySequence);
		}

		public void HitCharacter(string key)
		{
			CharacterBox owner = GetBox(key);
			owner.PlayDamaged();
		}

		public void ShowRibbon(string text)
		{
			float time = CutsceneDataRepository.PresentationData.ShowRibbonDuration;

			CutsceneController.IncreasePlayingShotCount();
			// The text is set on the object that CheckDefaultFont returns.
			Localization.FontManager.CheckDefaultFont(ribbonText).text = text;

			RectTransform ribbonRect = ribbon.GetComponent<RectTransform>();
			// Moves the ribbon to the end of the sibling order, so it draws above the other
			// children.
			ribbonRect.SetAsLastSibling();
			// Scale Y grows from 0 to 1 while alpha rises from 0 to 1 over the same time. Only the
			// alpha tween ends the shot and is added to the keeper.
			ribbonRect.localScale = new Vector3(1, 0, 1);
			ribbonRect.DOScaleY(1, time);

			CanvasGroup ribbonCanvasGroup = ribbon.GetComponent<CanvasGroup>();
			float alpha = 0;

			// The local alpha variable holds the tween's current value, and the setter copies each
			// step to the CanvasGroup.
			var tween = DOTween.To(() => alpha, alpha_ => { alpha = alpha_; ribbonCanvasGroup.alpha = alpha_; }, 1, time);
			tween.OnComplete(CutsceneController.DecreasePlayingShotCount);
			CutsceneController.EasyAddToTweenKeeper(tween);
		}

		public void HideRibbon()
		{
			float time = CutsceneDataRepository.PresentationData.HideRibbonDuration;

			CutsceneController.IncreasePlayingShotCount();

			RectTransform ribbonRect = ribbon.GetComponent<RectTransform>();
			// Hiding always starts from full scale and full alpha, whatever the ribbon's current
			// state.
			ribbonRect.localScale = Vector3.one;
			ribbonRect.DOScaleY(0, time);

			CanvasGroup ribbonCanvasGroup = ribbon.GetComponent<CanvasGroup>();
			float alpha = 1;

			var tween = DOTween.To(() => alpha, alpha_ => { alpha = alpha_; ribbonCanvasGroup.alpha = alpha_; }, 0, time);
			tween.OnComplete(CutsceneController.DecreasePlayingShotCount);
			CutsceneController.EasyAddToTweenKeeper(tween);
		}

		public void ShakeBoxAll()
		{
			float shakeDuration = CutsceneDataRepository.PresentationData.ShakeDuration;
			float strength = CutsceneDataRepository.PresentationData.ShakeStrength;
			int vibrato = CutsceneDataRepository.PresentationData.ShakeVibrato;

			CutsceneController.IncreasePlayingShotCount();

			Sequence mySequence = DOTween.Sequence();
			// Empty slots are skipped. Join starts every shake at the same moment, so the shakes
			// run in parallel.
			for (int i = 0; i < NUM_CHARACTER_BOXES; ++i)
			{
				CharacterBox cb = GetBox(i);
				if (cb == null) continue;

				mySequence.Join(cb.transform.DOShakePosition(shakeDuration, new Vector3(strength, strength, 0), vibrato));
			}
			mySequence.OnComplete(CutsceneController.DecreasePlayingShotCount);
			CutsceneController.EasyAddToTweenKeeper(mySequence);
		}
	}
}
