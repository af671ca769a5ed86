/*
 * Provides a debug panel that shows the running duel's player, phase, turn, campaign step and both
 * leaders' HP, and turns edits made there into queued duel actions. Awake finds the controls and
 * fills both dropdowns from the enum values. UpdateIngameStateMenu copies the live duel state into
 * the controls. OnChangeButtonClicked reads them back, queues the changes on the DuelModule and
 * then dispatches a "CloseMenu" message.
 */
using System;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel;
using ZenviRen.Localization;

namespace ZenviRen.DebugMenu
{
	public partial class ChangeIngameState : MonoBehaviour
	{
		private void Awake()
		{
			InitMenu();
		}

		private void InitMenu()
		{
			dropdown_PlayerNo = gameObject.FindChildByName<Dropdown>("Dropdown_PlayerNo");

			// Options are added in the order Enum.GetValues returns them, so an option's index is
			// its position in that list.
			foreach (var playerNo in Enum.GetValues(typeof(PlayerNo)))
				dropdown_PlayerNo.options.Add(new Dropdown.OptionData(playerNo.ToString()));
			dropdown_PlayerNo.value = 0;
			// The caption is written directly so that it shows the first option even when
			// assigning the value changes nothing.
			dropdown_PlayerNo.captionText.CheckDefaultFont().text = dropdown_PlayerNo.options[dropdown_PlayerNo.value].text;


			dropdown_Phase = gameObject.FindChildByName<Dropdown>("Dropdown_Phase");
			foreach (var phase in Enum.GetValues(typeof(Phase)))
				dropdown_Phase.options.Add(new Dropdown.OptionData(phase.ToString()));
			dropdown_Phase.value = 0;
			dropdown_Phase.captionText.CheckDefaultFont().text = dropdown_Phase.options[dropdown_Phase.value].text;
			
			inputField_Turn = gameObject.FindChildByName<InputField>("InputField_Turn");
			inputField_Step = gameObject.FindChildByName<InputField>("InputField_Step");
			inputField_OpponentHp = gameObject.FindChildByName<InputField>("InputField_OpponentHp");
			inputField_MyHp = gameObject.FindChildByName<InputField>("InputField_MyHp");
		}

		public void UpdateIngameStateMenu()
		{
			var duel = Melvezo.GameSystem.FindModule<DuelScene.DuelSceneMainModule>().Duel;
			dropdown_PlayerNo.captionText.CheckDefaultFont().text = duel.MyPlayerNo.ToString();
			// The dropdown index is the enum's numeric value, so it picks the matching option only
			// where the values count up from zero in order.
			dropdown_PlayerNo.value = (int)duel.MyPlayerNo;
			
			dropdown_Phase.captionText.CheckDefaultFont().text = duel.Phase.ToString();
			dropdown_Phase.value = (int)duel.Phase;
			
			inputField_Turn.text = duel.Turn.ToString();
			inputField_Step.text = duel.CampaignStep.ToString();
			inputField_OpponentHp.text = duel.OpponentPlayer.HP.ToString();
			inputField_MyHp.text = duel.UserPlayer.HP.ToString();
		}

		public void OnChangeButtonClicked()
		{
			// The dropdown text is parsed back into the enum. All parsing happens before any
			// action is queued, so non-numeric or empty input throws from int.Parse and leaves the
			// duel untouched.
			var changedPlayerNo = EnumEx.Parse<PlayerNo>(dropdown_PlayerNo.options[dropdown_PlayerNo.value].text);
			var changedPhase = EnumEx.Parse<Phase>(dropdown_Phase.options[dropdown_Phase.value].text);
			var changedTurn = int.Parse(inputField_Turn.text);
			var changedCampaignStep = int.Parse(inputField_Step.text);
			var changedOpponentHp = int.Parse(inputField_OpponentHp.text);
			var changedMyHp = int.Parse(inputField_MyHp.text);

			var bootstrap = Melvezo.GameSystem.FindModule<DuelScene.DuelSceneMainModule>();
			var duelModule = Melvezo.GameSystem.FindModule<DuelModule>();

			// Each state change is wrapped as an execution script for the selected player and
			// queued in this order: turn side, phase, then turn.
			duelModule.AddDuelAction(new EvtaRel.Duel.Action.AddExecutionScript(
				changedPlayerNo,
				new EvtaRel.Duel.Execution.SetTurnSide(changedPlayerNo)
			));
			duelModule.AddDuelAction(new EvtaRel.Duel.Action.AddExecutionScript(
				changedPlayerNo,
				new EvtaRel.Duel.Execution.SetPhase(changedPlayerNo, changedPhase)
			));
			duelModule.AddDuelAction(new EvtaRel.Duel.Action.AddExecutionScript(
				changedPlayerNo,
				new EvtaRel.Duel.Execution.SetTurn(changedTurn)
			));
			// A campaign step of 0 means leave the step as it is, so nothing is queued for it.
			if(changedCampaignStep != 0)
				duelModule.AddDuelAction(new EvtaRel.Duel.Action.DuelActionSetCampaignStep(changedPlayerNo, changedCampaignStep));

			// The HP targets follow the duel's current MyPlayerNo, not the player chosen in the
			// dropdown.
			duelModule.AddDuelAction(new EvtaRel.Duel.Action.SetLeaderHpScript(bootstrap.Duel.MyPlayerNo.GetOppositePlayerNo(), changedOpponentHp));
			duelModule.AddDuelAction(new EvtaRel.Duel.Action.SetLeaderHpScript(bootstrap.Duel.MyPlayerNo, changedMyHp));
			new DebugMenuMessage().Dispatch("CloseMenu");
		}
	}
}
