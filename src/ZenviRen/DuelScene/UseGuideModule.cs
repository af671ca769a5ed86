/*
 * Shows a separate preview battlefield that mirrors the current duel and plays out a chosen card
 * on it. A Show message turns on the guide camera and root, clears the old preview, clones the
 * live Duel, and places a character for every occupied slot. It then picks a random valid target
 * and makes the slots in the card's effect range glow. Finally it submits a use-card action on the
 * clone. Hide clears the preview and turns it off. The slots list is built in OnRegistered, so
 * GetSlot, Reset and the handlers depend on registration happening first.
 */
using System;
using System.Collections.Generic;
using Melvezo;
using IxmeZa;
using ZenviRen.Data;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using ZenviRen.Presentation;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ZenviRen.DuelScene
{
	using static ZenviRen.Data.DB;
	public partial class UseGuideModule : Module
	{
		#region Messages

		public class Show : MessageBase
		{
			public CardDesc CardDesc;
		}

		public class Hide : MessageBase
		{
		}
		#endregion

		[SceneObject("UseGuideRoot/Slots")]
		private Transform slotRoot;

		[SceneObject("UseGuideRoot/UseGuideCamera")]
		private GameObject useGuideCameraObj;

		[SceneObject("UseGuideRoot")]
		private GameObject useGuideBattlefieldObj;

		private List<Slot> slots;
		private Character characterPrefab;

		[SceneObject("UseGuideRoot/CharacterLayer")]
		private Transform characterLayer;

		[SceneObject("Front UI Layer/BattlefieldDetailCardPopup")]
		private StatusSelector statusSelector;

		[Injection]
		private DuelSceneMainModule duelScene;
		
		/// <summary>
		/// The dummy description uses this card name with a neutral controller; the slot-only
		/// CreateCharacter overload places it.
		/// </summary>
		private static readonly string DUMMY_CHARACTER_NAME = "SHIELDTrainingDrone";
		private CardDesc dummyCardDesc;

		public override void OnRegistered()
		{
			InitializeSlots();
			
			InitializeFields();
		}
		public override void Update()
		{
		}

		/// <summary>
		/// Slots are numbered in the order GetComponentsInChildren returns them, which is
		/// depth-first hierarchy order. By default that call skips inactive slots, so an inactive
		/// slot gets no index and GetSlot cannot find it.
		/// </summary>
		private void InitializeSlots()
		{
			slots = new List<Slot>();
			var index = 0;
			var slotArr = slotRoot.GetComponentsInChildren<Slot>();
			foreach (var slot in slotArr)
			{
				slot.Initialize(index, duelScene.MyPlayerNo);
				slots.Add(slot);
				++index;
			}
		}
		
		private void InitializeFields()
		{
			characterPrefab = BundleResources.Load<Character>("Prefabs/UI/Character");
			dummyCardDesc = new CardDesc(DUMMY_CHARACTER_NAME, 0, 1, PlayerNo.Neutral, 0, false, false, false);
		}

		/// <summary>
		/// When showAppear is true, the card's Common.Appear presentation plays. Otherwise the
		/// character appears at once. A slot enum that is not in the list is silently ignored.
		/// </summary>
		private void CreateCharacter(SlotEnum slotEnum, CardDesc cardDesc, bool showAppear = true)
		{
			var slot = GetSlot(slotEnum);
			if (slot == null)
				return;

			var appear = showAppear ? CardDataRepository.GetCardPresentationData(cardDesc.Name).Common.Appear : null;
			CreateCharacterInternal(slot, cardDesc, appear);
		}
		
		/// <summary>
		/// Only names that CardDataRepository contains are placed; an unknown name does nothing.
		/// The description is built as neutral, with the same defaults as the dummy.
		/// </summary>
		private void CreateCharacter(SlotEnum slotEnum, string cardName, bool showAppear = true)
		{
			var slot = GetSlot(slotEnum);
			if (slot == null)
				return;

			if (CardDataRepository.Contains(cardName))
			{
				var cardDesc = new CardDesc(cardName, 0, 1, PlayerNo.Neutral, 0, false, false, false);
				var appear = showAppear ? CardDataRepository.GetCardPresentationData(cardName).Common.Appear : null;
				CreateCharacterInternal(slot, cardDesc, appear);
			}
		}

		private void CreateCharacter(SlotEnum slotEnum)
		{
			var slot = GetSlot(slotEnum);
			if (slot == null)
				return;
			
			CreateCharacterInternal(slot, dummyCardDesc);
		}
		
		/// <summary>
		/// The character is parented to characterLayer so that Reset's ClearChildren removes it.
		/// The slot's back state depends on whether the local player controls the card, and its
		/// rarity state comes from the repository's card data.
		/// </summary>
		private void CreateCharacterInternal(Slot slot,  CardDesc cardDesc, CharacterAppear appear = null)
		{
			Character character = Object.Instantiate(characterPrefab, characterLayer);
			
			character.Initialize(cardDesc, false);
			character.transform.localRotation = Quaternion.identity;
			character.transform.position      = slot.transform.position;
			
			Slot.Link(slot, character);

			slot.DetermineBackState(cardDesc.Controller, duelScene.MyPlayerNo == cardDesc.Controller, false);
			var cardData = CardDataRepository.GetCardData(cardDesc.Name);
			slot.SetRarityState(cardData.rarity);
			
			character.gameObject.SetActive(true);
			if (appear == null)
			{
				character.AppearImmediately();
			}
			else
			{
				character.PlayAppearance(appear);
			}
		}

		/// <summary>
		/// A linear search that returns the first slot with a matching SlotEnum, or null if none
		/// matches.
		/// </summary>
		private Slot GetSlot(SlotEnum slotEnum)
		{
			foreach (var slot in slots)
			{
				if (slot.SlotEnum != slotEnum)
					continue;
				
				return slot;
			}
			return null;
		}
		
		/// <summary>
		/// Every slot is unlinked and loses its glow before all character objects under
		/// characterLayer are cleared.
		/// </summary>
		private void Reset()
		{
			foreach (var slot in slots)
			{
				var character = slot.Character;
				Slot.Unlink(slot, character);
				slot.SetGlowState(Slot.GlowState.NoGlow);
			}
			
			characterLayer.ClearChildren();
		}
		
		/// <summary>
		/// There is no null check here, unlike CreateCharacter, so slotEnum must match one of the
		/// slots.
		/// </summary>
		private void BlinkSlot(SlotEnum slotEnum)
		{
			var slot = GetSlot(slotEnum);
			slot.SetGlowState(Slot.GlowState.FocusedTarget);
		}

		/// <summary>
		/// The action is built for the clone's local player and passed to PveModule together with
		/// an interpreter bound to the same clone.
		/// </summary>
		private void Action(Duel duel,
			CardDesc cardDesc,
			SlotEnum targetSlotEnum)
		{
			var presentationInterpreter = new UseGuidePresentationInterpreter(duel); 
			var action = new DuelActionUseActionCard(duel.MyPlayerNo, cardDesc.CardId, targetSlotEnum);
            PveModule.AddDuelAction(action, duel, presentationInterpreter);

		}

		[Handler]
		private void OnHandle(Show msg)
		{
			// The preview is activated, and any characters from an earlier Show are cleared before
			// the clone is drawn.
			useGuideCameraObj.SetActive(true);
			useGuideBattlefieldObj.SetActive(true);

			// set
			Reset();

			statusSelector.Set("UseGuide_On");
			
			// Duel 복제
			var duel = duelScene.Duel.Clone() as Duel;
			// Working on a clone leaves the live duel untouched. If the clone is not a Duel, the
			// guide stays visible but empty.
			if (duel == null)
				return;

            // Each occupied slot is mirrored with no appear animation, so the preview matches the
            // board right away.
            duel.Battlefield.ForEachCharacter((slot, character) =>
            {
                CreateCharacter(slot.SlotEnum, duel.FindCardDesc(character.CardId), false);
            });

			// effect range
			var validSlots = new DuelSceneMainModule.GetValidSlotQuery
			{
				CardID = msg.CardDesc.CardId,
			};
			var isValid = validSlots.Query();
			// A failed query or zero valid slots skips both the highlighting and the action.
			if (isValid && validSlots.ValidSlots.Count > 0)
			{
				var slots = validSlots.ValidSlots;
				// The integer Random.Range excludes its upper bound. For example, with 3 valid
				// slots the index is 0, 1 or 2.
				var index = UnityEngine.Random.Range(0, slots.Count);
				var mainTarget = slots[index].SlotEnum;
				var effectRange = new DuelSceneMainModule.GetEffectRangeQuery
				{
					CardDesc = msg.CardDesc,
					MainTarget = mainTarget,
				};
				// The highlight needs this second query to succeed, but the action below runs
				// either way.
				if (effectRange.Query())
				{
					foreach (var slot in effectRange.EffectRange)
					{
						BlinkSlot(slot.SlotEnum);
					}
				}
					
				//action
				Action(duel, msg.CardDesc, mainTarget);
			}
		}

		[Handler]
		private void Handle(Hide msg)
		{
			// Reset runs before the objects are deactivated, so the slots and characters are
			// cleared while still active.
			Reset();
			statusSelector.Set("UseGuide_Off");
			useGuideCameraObj.SetActive(false);
			useGuideBattlefieldObj.SetActive(false);
		}
	}
}
