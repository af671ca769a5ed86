/*
 * Runs scripted dialogue scenes laid over the live duel battlefield: it picks character-box
 * templates, aims a spotlight, speech bubbles and a targeting arrow at named targets, and shows or
 * hides parts of the duel UI on cue. String keys are turned into positions by the private
 * GetLocalPosition overloads, which every placement method relies on. Most show/hide methods call
 * IncreasePlayingShotCount, trigger the duel scene change, then schedule DecreasePlayingShotCount
 * after a fixed duration, so the cutscene controller counts the shot as playing until that time
 * has passed. Initialize must run before GetBoxTemplate or ShowSpotlight, because it fills the
 * template table and creates the spotlight. ShowSpotlight and HideSpotlight share highlightedSlot.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.Cutscene
{
	using static ZenviRen.Data.DB;
	public partial class BattlefieldDialogue : DialogueBase
	{
		/// <summary>
		/// Only creates the empty template table; Initialize fills it with one entry per
		/// CharacterBoxBattlefieldType.
		/// </summary>
		public BattlefieldDialogue()
		{
			templates = new Dictionary<CharacterBoxBattlefieldType, CharacterBoxTemplate>();
		}

		/// <summary>
		/// Loads the template prefab and looks up one child per enum value by its exact ToString
		/// name, so each enum value needs a matching child. Dictionary.Add throws on a repeated
		/// key, so a second call on the same instance fails partway through.
		/// </summary>
		public void Initialize()
		{
			base.Initialize();
			GameObject templatePrefab = BundleResources.Load<GameObject>("Prefabs/Cutscene/CharacterBox Templates");
			GameObject battlefieldTemplates = GameObjectExtMethod.FindChildByName(templatePrefab, "CharacterBox Battlefield");
			foreach (CharacterBoxBattlefieldType type in Enum.GetValues(typeof(CharacterBoxBattlefieldType)))
			{
				CharacterBoxTemplate template = GameObjectExtMethod.FindChildByName<CharacterBoxTemplate>(battlefieldTemplates, type.ToString());
				templates.Add(type, template);
			}
			// The base class's dimmed background is destroyed here, so later code must not use
			// dimmedBackgroundImage on this instance.
			Destroy(dimmedBackgroundImage);
			InitializeSpotlight();
		}

		/// <summary>
		/// Boxes 0 and 1 switch between duo and trio layouts depending on whether a later box
		/// exists. Example: with boxes 0, 1 and 2 present, box 0 gets Battlefield1Trio because box
		/// 2 exists. Box 1 gets Battlefield2Duo because there is no box 3. Any index outside 0 to 3
		/// logs an error and returns null.
		/// </summary>
		public override CharacterBoxTemplate GetBoxTemplate(int index)
		{
			switch (index)
			{
			case 0:
				if (GetBox(2) != null)
				{
					return templates[CharacterBoxBattlefieldType.Battlefield1Trio];
				}
				return templates[CharacterBoxBattlefieldType.Battlefield1Duo];
			case 1:
				if (GetBox(3) != null)
				{
					return templates[CharacterBoxBattlefieldType.Battlefield2Trio];
				}
				return templates[CharacterBoxBattlefieldType.Battlefield2Duo];
			case 2:
				return templates[CharacterBoxBattlefieldType.Battlefield3];
			case 3:
				return templates[CharacterBoxBattlefieldType.Battlefield4];
			default:
				Debug.LogError("잘못된 인덱스 접근입니다.");
				return null;
			}
		}

		/// <summary>
		/// Picks a spotlight size from the key. The order of the checks matters: "HandCardDown…"
		/// keys also start with "HandCard" and get 2.75. Keys that match nothing get 3, including
		/// leaders and character boxes.
		/// </summary>
		public void ShowSpotlight(string key)
		{
			float size;
			if (key.StartsWith("HandCard"))
			{
				size = 2.75f;
			}
			else if (key.StartsWith("Slot"))
			{
				size = 2.5f;
				// Enum.Parse throws ArgumentException when the text after a "Slot" prefix check is
				// not a SlotEnum name. The slot is kept so that HideSpotlight can clear its
				// MoveTarget glow.
				SlotEnum slotEnum = (SlotEnum)Enum.Parse(typeof(SlotEnum), key);
				highlightedSlot = duelScene.Battlefield.GetSlot(slotEnum);
				highlightedSlot.SetGlowState(Slot.GlowState.MoveTarget, false);
			}
			else if (key == "EndTurnButton")
			{
				size = 2f;
				// Blocks the end-turn button while it is spotlit; HideSpotlight releases the
				// block.
				duelScene.EndTurnButton.SetInputBlock(true);
			}
			else if (key == "MyHand")
			{
				size = 5f;
			}
			else if (key == "DiscardButton")
			{
				size = 2f;
			}
			else if (key == "MyLibrary" || key == "OpponentLibrary")
			{
				size = 1.5f;
			}
			else if (key == "MyLifeGauge" || key == "OpponentLifeGauge")
			{
				size = 2.5f;
			}
			else
			{
				size = 3f;
			}
			// Uses the same key as above, so the key must also resolve in GetLocalPosition.
			// Otherwise it falls through to that method's SlotEnum parse.
			Vector3 position = GetLocalPosition(key);
			spotlight.Focus(position, size, null);
		}

		/// <summary>
		/// Releases the end-turn input block whether or not ShowSpotlight set it. A slot's glow is
		/// reset only when one was stored.
		/// </summary>
		public void HideSpotlight()
		{
			spotlight.QuickHide();
			duelScene.EndTurnButton.SetInputBlock(false);
			if (highlightedSlot != null)
			{
				highlightedSlot.SetGlowState(Slot.GlowState.NoGlow, false);
				highlightedSlot = null;
			}
		}

		/// <summary>
		/// Resolves the speaker in a fixed order: the two leaders, then an existing character box,
		/// then a "My"/"Opponent" prefix naming a character on the field. Because the leader checks
		/// come first, "MyLeader" never reaches the prefix branch. An unknown key only logs an
		/// error.
		/// </summary>
		public override void OpenSpeechBubble(string key, string text)
		{
			if (key == "MyLeader")
			{
				OpenSpeechBubble(key, GetLocalPosition("MyLeaderSpeechBubble"), text, battlefield.MyLeader.FacePivot.gameObject);
				return;
			}
			if (key == "OpponentLeader")
			{
				OpenSpeechBubble(key, GetLocalPosition("OpponentLeaderSpeechBubble"), text, battlefield.OpponentLeader.FacePivot.gameObject);
				return;
			}
			if (IsBoxExist(key))
			{
				CharacterBox box = GetBox(key);
				OpenSpeechBubble(key, box.transform.localPosition + box.GetSpeechBubbleOffset(), text, box.FacePivot.gameObject);
				return;
			}
			if (key.StartsWith("My"))
			{
				// Strips the two-letter "My" prefix. For example, "MyKnight" searches for "Knight"
				// with the opponent flag false.
				string characterName = key.Substring(2);
				Character character = battlefield.FindCharacter(characterName, false);
				Vector3 position = GetLocalPosition(character.CharacterCenterTransform.position);
				// Moves the bubble 200 units toward the horizontal centre and 100 units up.
				// Example: a character at x = 350 gets a bubble at x = 150, and one at x = -350
				// gets a bubble at x = -150.
				Vector3 offset = position.x > 0f ? new Vector3(-200f, 100f) : new Vector3(200f, 100f);
				OpenSpeechBubble(key, position + offset, text, character.CharacterCenterTransform.gameObject);
				return;
			}
			if (key.StartsWith("Opponent"))
			{
				// Strips the eight-letter "Opponent" prefix and searches the opponent's side.
				string characterName = key.Substring(8);
				Character character = battlefield.FindCharacter(characterName, true);
				Vector3 position = GetLocalPosition(character.CharacterCenterTransform.position);
				Vector3 offset = position.x > 0f ? new Vector3(-200f, 100f) : new Vector3(200f, 100f);
				OpenSpeechBubble(key, position + offset, text, character.CharacterCenterTransform.gameObject);
				return;
			}
			Debug.LogError("알 수 없는 key: " + key);
		}

		/// <summary>
		/// A direct show happens at once and does not touch the shot count. The animated path holds
		/// the count for LeaderAppearDuration.
		/// </summary>
		public void ShowLeader(bool isOpponent, bool isDirect)
		{
			if (isDirect)
			{
				battlefield.ShowLeader(isOpponent, true);
				return;
			}
			float duration = PresentationTimingConstants.LeaderAppearDuration;
			// The count is raised before the change starts and lowered by a delayed call after the
			// duration. The sequence goes to the controller's tween keeper.
			CutsceneController.IncreasePlayingShotCount();
			battlefield.ShowLeader(isOpponent, false);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void HideLeader(bool isOpponent)
		{
			float duration = PresentationTimingConstants.LeaderDisappearDuration;
			CutsceneController.IncreasePlayingShotCount();
			battlefield.HideLeader(isOpponent);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void ShowRibbon(string text)
		{
			float duration = PresentationTimingConstants.RibbonDefaultDuration;
			CutsceneController.IncreasePlayingShotCount();
			duelScene.ShowRibbonMessage(text, RibbonMessage.Type.RibbonC_1);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		/// <summary>
		/// In the animated branch, isDirect is always false when it is passed on to
		/// duelScene.ShowHUD.
		/// </summary>
		public void ShowHUD(bool isOpponent, bool isEffect, bool isDirect)
		{
			if (isDirect)
			{
				duelScene.ShowHUD(isOpponent, isEffect, isDirect);
				return;
			}
			float duration = PresentationTimingConstants.HudAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			duelScene.ShowHUD(isOpponent, isEffect, isDirect);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		/// <summary>
		/// The hide uses HudAppearDuration as its wait, like the show.
		/// </summary>
		public void HideHUD(bool isOpponent, bool isEffect)
		{
			float duration = PresentationTimingConstants.HudAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			duelScene.HideHUD(isOpponent, isEffect);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void ShowLifeGauge(bool isOpponent)
		{
			float duration = PresentationTimingConstants.HudAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			duelScene.ShowLifeGauge(isOpponent);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void HideLifeGauge(bool isOpponent)
		{
			float duration = PresentationTimingConstants.HudAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			duelScene.HideLifeGauge(isOpponent);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void ShowHand()
		{
			float duration = PresentationTimingConstants.HudAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			// The player's own hand is shown through a dispatched ShowMyHand message, while the
			// opponent's hand is a direct duel scene call.
			new ShowMyHand().Dispatch(null);
			duelScene.ShowOpponentHand();
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void HideHand()
		{
			float duration = PresentationTimingConstants.HudAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			new HideMyHand().Dispatch(null);
			duelScene.HideOpponentHand();
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void ShowBattlefield(bool isEffect)
		{
			float duration = PresentationTimingConstants.BattlefieldAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			// The `as` cast gives null when the duel parameter is not a
			// CampaignDuelSceneParameter, and that null is passed on unchanged.
			CampaignDuelSceneParameter parameter = duelScene.DuelSceneParameter as CampaignDuelSceneParameter;
			duelScene.ShowBattlefield(parameter);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		/// <summary>
		/// Unlike ShowLeader's direct path, a direct hide still holds the shot count for the full
		/// BattlefieldAppearDuration.
		/// </summary>
		public void HideBattlefield(bool direct)
		{
			float duration = PresentationTimingConstants.BattlefieldAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			duelScene.HideBattlefield(direct);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void ShowLibrary()
		{
			float duration = PresentationTimingConstants.BattlefieldAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			duelScene.ShowLibrary();
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void HideLibrary(bool direct)
		{
			float duration = PresentationTimingConstants.BattlefieldAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			duelScene.HideLibrary(direct);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void HideDetailCard()
		{
			float duration = PresentationTimingConstants.HudAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			duelScene.HideDetailCard();
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void ShowResourceHud(bool isOpponent)
		{
			float duration = PresentationTimingConstants.HudAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			duelScene.ShowResourceHud(isOpponent);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void HideResourceHud(bool isOpponent, bool direct)
		{
			float duration = PresentationTimingConstants.HudAppearDuration;
			CutsceneController.IncreasePlayingShotCount();
			duelScene.HideResourceHud(isOpponent, direct);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		/// <summary>
		/// With no source key, the arrow starts originalArrowLength straight above the target.
		/// Example: a target at (0, 0) with a length of 150 starts at (0, 150).
		/// </summary>
		public void ShowTargetingArrow(string fromKey, string toKey, bool overrideSorting)
		{
			Vector3 toPosition = GetLocalPosition(toKey);
			Vector3 fromPosition;
			if (StringExtMethod.IsNullOrEmpty(fromKey))
			{
				fromPosition = toPosition + Vector3.up * arrowUI.originalArrowLength;
			}
			else
			{
				fromPosition = GetLocalPosition(fromKey);
			}
			arrowUI.ShowTargetingArrow(fromPosition, toPosition, overrideSorting);
		}

		public void HideTargetingArrow()
		{
			arrowUI.HideTargetingArrow();
		}

		/// <summary>
		/// Uses a fixed 0.3-second hold. It updates the leader, reveals that side's leader info
		/// button and renames that side's HUD board.
		/// </summary>
		public void ChangeBattlefieldLeader(bool isOpponent, string leaderName, string leaderDesc)
		{
			float duration = 0.3f;
			CutsceneController.IncreasePlayingShotCount();
			battlefield.ChangeBattlefieldLeader(isOpponent, leaderName, leaderDesc);
			duelScene.ShowLeaderInfoButton(isOpponent);
			BattlefieldBoard board = isOpponent ? duelScene.OpponentPlayerHUD : duelScene.MyPlayerHUD;
			board.ChangeNames(isOpponent, leaderName);
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		public void FinalBlowLeader(bool isOpponent)
		{
			// When isOpponent is true, the query and the message carry the local player's number;
			// otherwise they carry the opposite number. The query runs before the message is
			// dispatched. No shot count is held.
			PlayerNo player = isOpponent ? duelScene.MyPlayerNo : PlayerNoExtMethod.GetOppositePlayerNo(duelScene.MyPlayerNo);
			FinalBlowQuery query = new FinalBlowQuery();
			query.Player = player;
			query.Query(null);
			ShowFinalBlowMessage message = new ShowFinalBlowMessage();
			message.Player = player;
			message.IsSpeech = false;
			message.Dispatch(null);
		}

		public void ShowCenterCard(bool isOppenent, string cardName, int level = 1)
		{
			// The side is fixed to Player1 or Player2 from the flag, independent of
			// duelScene.MyPlayerNo.
			PlayerNo player = isOppenent ? PlayerNo.Player2 : PlayerNo.Player1;
			CardDesc cardDesc = new CardDesc(cardName, -1, level, player, 0, false, false, false);
			// Opponent cards go through the from-hand message, which also carries the player; the
			// player's own cards use the plain center-card message.
			if (isOppenent)
			{
				ShowCenterCardFromHandMessage fromHandMessage = new ShowCenterCardFromHandMessage();
				fromHandMessage.Player = player;
				fromHandMessage.CardToShow = cardDesc;
				fromHandMessage.Dispatch(null);
			}
			else
			{
				ShowCenterCardMessage message = new ShowCenterCardMessage();
				message.CardToShow = cardDesc;
				message.Dispatch(null);
			}
			CutsceneController.IncreasePlayingShotCount();
			// The hold covers fade-in, wait and fade-out. Example: 0.3 + 1.0 + 0.3 gives a count
			// held for 1.6 seconds. The count is raised after dispatch here, unlike the other
			// methods.
			float duration = 0f;
			duration += PresentationDataRepository.Data.Common.ShowCenterCardFadeInDuration;
			duration += PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration;
			duration += PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration;
			Sequence sequence = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount, false);
			CutsceneController.EasyAddToTweenKeeper(sequence);
		}

		private void InitializeSpotlight()
		{
			Spotlight spotlightPrefab = BundleResources.Load<Spotlight>("Prefabs/Cutscene/Spotlight");
			// Parented to this transform, the same space that the InverseTransformPoint branches
			// of GetLocalPosition return positions in.
			spotlight = Instantiate(spotlightPrefab, transform);
			spotlight.Initialize();
		}

		/// <summary>
		/// Converts world objects (leaders, libraries, slots, the discard button, the opponent
		/// gauge) with GetCanvasPosition. UI elements (end-turn button, hand cards, own gauge) use
		/// transform.InverseTransformPoint. Boxes add their centre offset to their local position.
		/// The canvas is looked up again on every call.
		/// </summary>
		private Vector3 GetLocalPosition(string key)
		{
			Canvas canvas = gameObject.GetComponentInParent<Canvas>();
			if (key == "MyLeader")
			{
				return CanvasExtMethod.GetCanvasPosition(canvas, battlefield.MyLeader.transform.position);
			}
			if (key == "OpponentLeader")
			{
				return CanvasExtMethod.GetCanvasPosition(canvas, battlefield.OpponentLeader.transform.position);
			}
			if (IsBoxExist(key))
			{
				CharacterBox box = GetBox(key);
				return box.transform.localPosition + box.LocalCenterPosition;
			}
			if (key == "EndTurnButton")
			{
				// Uses the centre of the button's rect, not its pivot, so the target stays centred
				// whatever the pivot is.
				RectTransform buttonTransform = duelScene.EndTurnButton.Button.GetComponent<RectTransform>();
				Vector3 buttonCenter = buttonTransform.TransformPoint(buttonTransform.rect.center);
				return transform.InverseTransformPoint(buttonCenter);
			}
			if (key == "MyHand")
			{
				return transform.InverseTransformPoint(myPlayerHand.GetHandCardPosition(0, 1));
			}
			// Must come before the "HandCard" check, which would also match. Example:
			// "HandCardDown3" reads "3", gives index 2, then drops 300 units below that card.
			if (key.StartsWith("HandCardDown"))
			{
				int handIndex = StringExtMethod.ToInt(key.Substring(12), 1) - 1;
				Vector3 position = transform.InverseTransformPoint(myPlayerHand.GetHandCardPosition(handIndex, null));
				position.y -= 300f;
				return position;
			}
			if (key.StartsWith("HandCard"))
			{
				// One-based card number after the prefix. Example: "HandCard2" gives index 1.
				int handIndex = StringExtMethod.ToInt(key.Substring(8), 1) - 1;
				return transform.InverseTransformPoint(myPlayerHand.GetHandCardPosition(handIndex, null));
			}
			if (key == "MyLeaderSpeechBubble")
			{
				Vector3 distance = CutsceneDataRepository.PresentationData.LeaderSpeechBubbleDistance;
				Vector3 facePosition = battlefield.MyLeader.FacePivot.position;
				// The own leader's bubble adds the configured distance, while the opponent's
				// subtracts it, mirroring the offset.
				return CanvasExtMethod.GetCanvasPosition(canvas, facePosition) + distance;
			}
			if (key == "OpponentLeaderSpeechBubble")
			{
				Vector3 distance = CutsceneDataRepository.PresentationData.LeaderSpeechBubbleDistance;
				Vector3 facePosition = battlefield.OpponentLeader.FacePivot.position;
				return CanvasExtMethod.GetCanvasPosition(canvas, facePosition) - distance;
			}
			if (key == "DiscardButton")
			{
				DetailCardModule detailCardModule = GameSystem.FindModule<DetailCardModule>();
				Vector3 discardPosition = detailCardModule.GetDiscardButtonPosition();
				return CanvasExtMethod.GetCanvasPosition(canvas, discardPosition);
			}
			if (key == "MyLibrary")
			{
				return CanvasExtMethod.GetCanvasPosition(canvas, battlefield.MyLibrary.transform.position);
			}
			if (key == "OpponentLibrary")
			{
				return CanvasExtMethod.GetCanvasPosition(canvas, battlefield.OpponentLibrary.transform.position);
			}
			if (key == "MyLifeGauge")
			{
				Vector3 gaugeCenter = duelScene.MyPlayerHUD.GetLifeGaugeCenterPosition();
				return transform.InverseTransformPoint(gaugeCenter);
			}
			if (key == "OpponentLifeGauge")
			{
				Vector3 gaugeCenter = duelScene.OpponentPlayerHUD.GetLifeGaugeCenterPosition();
				return CanvasExtMethod.GetCanvasPosition(canvas, gaugeCenter);
			}
			// Every key not matched above is parsed as a SlotEnum name. An unknown key throws
			// ArgumentException here.
			SlotEnum slotEnum = (SlotEnum)Enum.Parse(typeof(SlotEnum), key);
			Slot slot = duelScene.Battlefield.GetSlot(slotEnum);
			return CanvasExtMethod.GetCanvasPosition(canvas, slot.transform.position);
		}

		/// <summary>
		/// Used for characters found by name, whose centre transforms are given in world space.
		/// </summary>
		private Vector3 GetLocalPosition(Vector3 worldPosition)
		{
			Canvas canvas = gameObject.GetComponentInParent<Canvas>();
			return CanvasExtMethod.GetCanvasPosition(canvas, worldPosition);
		}
	}
}
