/*
 * Debug panel for editing the cosmic-cube count and lock state of each battlefield slot. Awake
 * collects numbered dropdowns and toggles, one per slot, and UpdateFieldStateMenu loads the duel's
 * current values and records them as originals. Change handlers recolour any control whose value
 * differs from its original. Two separate buttons queue only the edited values, one for cube
 * counts and one for locks, and each closes the menu.
 */
using ZenviRen.Localization;
using ZenviRen.DuelScene;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static EvtaRel.PlayerNoExtMethod;
using Battlefield = EvtaRel.Duel.Battlefield;
using Slot = EvtaRel.Duel.Slot;

namespace ZenviRen.DebugMenu
{
	public partial class ChangeFieldState : MonoBehaviour
	{
		private void Awake()
		{
			InitMenu();
		}

		void InitMenu()
		{
			dropdowns = new List<Dropdown>();
			originCounts = new List<int>();
			toggles = new List<Toggle>();
			originLockStates = new List<bool>();

			// Child controls are named with one-based suffixes, so slot i maps to "Dropdown_" + (i
			// + 1). The other methods index these lists directly by slot number, so they expect a
			// control for every slot.
			for (int i = 0; i < Battlefield.Size; i++)
			{
				var dropdown = this.gameObject.FindChildByName<Dropdown>("Dropdown_" + (i + 1));
				if (dropdown != null)
				{
					dropdown.onValueChanged.AddListener(UpdateState);
					// Each dropdown offers counts 0 through 3, so the option index equals the cube
					// count.
					for (int j = 0; j <= 3; j++)
					{
						dropdown.options.Add(new Dropdown.OptionData(j.ToString()));
					}
					dropdowns.Add(dropdown);
					originCounts.Add(0);
				}

				var toggle = this.gameObject.FindChildByName<Toggle>("Toggle_" + (i + 1));
				if (toggle != null)
				{
					toggle.onValueChanged.AddListener(UpdateLockState);
					toggles.Add(toggle);
					originLockStates.Add(false);
				}
			}

			UpdateFieldStateMenu();

		}

		private void UpdateState(int item)
		{
			for (int slotIndex = 0; slotIndex < Battlefield.Size; slotIndex++)
			{
				// A value of -1 marks a disabled slot and is compared as zero. An edited count
				// turns blue and an unchanged one turns black.
				int count = dropdowns[slotIndex].value != -1 ? dropdowns[slotIndex].value : 0;
				if (originCounts[slotIndex] != count)
				{
					dropdowns[slotIndex].captionText.color = Color.blue;
				}
				else
				{
					dropdowns[slotIndex].captionText.color = Color.black;
				}
			}
		}

		public void UpdateFieldStateMenu()
		{
			var duel = GameSystem.FindModule<DuelSceneMainModule>().Duel;
			Battlefield currentBattlefield = duel.Battlefield;
			EnumDictionary<SlotEnum, int> cosmicCubeSlot = currentBattlefield.FindCosmicCubeSlot();

			for (int i = 0; i < Battlefield.Size; i++)
			{
				int itemCount = 0;
				if (cosmicCubeSlot.ContainsKey((SlotEnum)i))
				{
					itemCount = cosmicCubeSlot[(SlotEnum)i];
				}

				Slot slot	  = currentBattlefield.GetSlot((SlotEnum)i);
				dropdowns[i].captionText.color = Color.black;
				// Cube counts are editable only on slots that are empty and unlocked. Otherwise
				// the dropdown is cleared to -1 and disabled, but the original count is still
				// recorded.
				if (slot.GetCharacter() == null && !slot.IsLocked())
				{
					dropdowns[i].interactable	= true;
					dropdowns[i].value			= itemCount;
					FontManager.CheckDefaultFont(dropdowns[i].captionText).text = itemCount.ToString();
				}
				else
				{
					dropdowns[i].value = -1;
					FontManager.CheckDefaultFont(dropdowns[i].captionText).text = string.Empty;
					dropdowns[i].interactable = false;
				}
				originCounts[i] = itemCount;

				// The lock toggle is disabled when the slot holds a character or a resource.
				if (slot.GetCharacter() != null || slot.HasResource())
				{
					toggles[i].interactable = false;
				}
				else
				{
					toggles[i].interactable = true;
				}
				toggles[i].isOn = slot.IsLocked();
				originLockStates[i] = slot.IsLocked();
				var text = toggles[i].GetComponentInChildren<Text>();
				text.color = Color.white;
			}
		}

		public void OnChangeButtonClicked()
		{
			DuelSceneMainModule duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();
			Duel duel = duelSceneMainModule.Duel;
			DuelModule duelModule = GameSystem.FindModule<DuelModule>();

			for (int i = 0; i < Battlefield.Size; i++)
			{
				// Only enabled dropdowns whose value differs from the loaded count queue an
				// action, so unchanged slots are left alone.
				if (dropdowns[i].interactable && originCounts[i] != dropdowns[i].value)
				{
					int count = dropdowns[i].value;
					duelModule.AddDuelAction(new ChangeCosmicCubeScript(duel.MyPlayerNo, (SlotEnum)i, count));
				}
			}
			new DebugMenuMessage().Dispatch("CloseMenu");
		}

		void UpdateLockState(bool nouse)
		{
			for (int slotIndex = 0; slotIndex < Battlefield.Size; slotIndex++)
			{
				if (originLockStates[slotIndex] != toggles[slotIndex].isOn)
				{
					var text = toggles[slotIndex].GetComponentInChildren<Text>();
					text.color = Color.blue;
				}
				else
				{
					var text = toggles[slotIndex].GetComponentInChildren<Text>();
					text.color = Color.white;
				}
			}
		}

		public void OnChangeLockStateButtonClicked()
		{
			DuelSceneMainModule duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();
			Duel duel = duelSceneMainModule.Duel;
			DuelModule duelModule = GameSystem.FindModule<DuelModule>();

			for (int slotIndex = 0; slotIndex < Battlefield.Size; slotIndex++)
			{
				// For example, a slot loaded as unlocked whose toggle is now on queues a lock
				// change with true.
				if (originLockStates[slotIndex] != toggles[slotIndex].isOn)
				{
					var isLock = toggles[slotIndex].isOn;
					duelModule.AddDuelAction(new ChangeSlotLockScript(duel.MyPlayerNo, (SlotEnum)slotIndex, isLock));
				}
			}
			new DebugMenuMessage().Dispatch("CloseMenu");
		}
	}
}
