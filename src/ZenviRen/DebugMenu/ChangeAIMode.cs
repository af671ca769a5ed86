/*
 * Lets a debug user choose the AI mode for one player and queue that choice into the duel. Options
 * are built from the AIMode enum on Awake. UpdateAIModeMenu sets the target player and the
 * selection, and the change button parses the chosen option's text back into an AIMode.
 */
using ZenviRen.Localization;
using ZenviRen.DuelScene;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
	public partial class ChangeAIMode : MonoBehaviour
	{
		private void Awake()
		{
			InitDropDownMenu();
		}

		void InitDropDownMenu()
		{
			dropdownMenu = this.gameObject.GetComponentInChildren<Dropdown>();

			// contents
			var enumValues = System.Enum.GetValues(typeof(AIMode));

			foreach (AIMode value in enumValues)
			{
				dropdownMenu.options.Add(new Dropdown.OptionData(value.ToString()));
			}
			dropdownMenu.value = 0;
			FontManager.CheckDefaultFont(dropdownMenu.captionText).text = dropdownMenu.options[dropdownMenu.value].text;
		}

		public void UpdateAIModeMenu(PlayerNo playerNo, AIMode currentAIMode)
		{
			targetPlayerNo = playerNo;
			FontManager.CheckDefaultFont(dropdownMenu.captionText).text = currentAIMode.ToString();
			// The option index equals the enum's integer value only while AIMode values run 0, 1,
			// 2 in the order GetValues lists them.
			dropdownMenu.value = (int)currentAIMode;
		}

		public void OnChangeButtonClicked()
		{
			AIMode targetAIMode = EnumEx.Parse<AIMode>(dropdownMenu.options[dropdownMenu.value].text, false);

			DuelSceneMainModule duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();
			DuelModule duelModule = GameSystem.FindModule<DuelModule>();
			duelModule.AddDuelAction(new SetAIScript(duelSceneMainModule.MyPlayerNo, targetPlayerNo, targetAIMode));

			new DebugMenuMessage().Dispatch("CloseMenu");
		}
	}
}
