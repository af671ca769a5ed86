/*
 * Debug panel for editing both leaders' HP and their damage and resource-consumption flags during
 * a duel. Awake looks up the child input fields and toggles by name, and
 * UpdateChangeIngamePlayerStateMenu copies the current duel values into them. The change button
 * turns the fields into queued duel actions, refreshes the hand module, then closes the menu.
 * Opponent and self are told apart by MyPlayerNo and its opposite.
 */
using ZenviRen.Localization;
using ZenviRen.DuelScene;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using static EvtaRel.PlayerNoExtMethod;

namespace ZenviRen.DebugMenu
{
	public partial class ChangeIngamePlayerState : MonoBehaviour
	{
		private void Awake()
		{
			InitMenu();
		}

		void InitMenu()
		{
			inputField_OpponentHp= this.gameObject.FindChildByName<InputField>("InputField_OpponentHp");
			inputField_MyHp		 = this.gameObject.FindChildByName<InputField>("InputField_MyHp");
			toggleIgnoreDamageOpponent = this.gameObject.FindChildByName<Toggle>("Toggle_IgnoreDamage_Opponent");
			toggleIgnoreDamageMy = this.gameObject.FindChildByName<Toggle>("Toggle_IgnoreDamage_My");
			toggleIgnoreConsumeResourceMy = this.gameObject.FindChildByName<Toggle>("Toggle_IgnoreConsumeResource_My");
		}

		public void UpdateChangeIngamePlayerStateMenu()
		{
			Duel duel = GameSystem.FindModule<DuelSceneMainModule>().Duel;
			inputField_OpponentHp.text	= duel.OpponentPlayer.HP.ToString();
			inputField_MyHp.text		= duel.UserPlayer.HP.ToString();
			toggleIgnoreDamageOpponent.isOn	= duel.OpponentPlayer.IgnoreDamage;
			toggleIgnoreDamageMy.isOn		= duel.UserPlayer.IgnoreDamage;
			toggleIgnoreConsumeResourceMy.isOn	= duel.UserPlayer.IgnoreConsumeResource;
		}

		public void OnChangeButtonClicked()
		{
			// int.Parse throws on empty or non-numeric text, and both parses run before anything
			// is queued, so an invalid HP field means no action is added.
			int myPlayerHp = int.Parse(inputField_MyHp.text);
			int opponentPlayerHp = int.Parse(inputField_OpponentHp.text);
			DuelSceneMainModule	duelSceneMainModule	= GameSystem.FindModule<DuelSceneMainModule>();
			DuelModule			duelModule			= GameSystem.FindModule<DuelModule>();

			// All five actions are queued on every click, even for unchanged values. Only the
			// user's own resource-consumption flag is set, never the opponent's.
			duelModule.AddDuelAction(new SetLeaderHpScript(duelSceneMainModule.Duel.MyPlayerNo.GetOppositePlayerNo(), opponentPlayerHp, 0));
			duelModule.AddDuelAction(new SetLeaderHpScript(duelSceneMainModule.Duel.MyPlayerNo, myPlayerHp, 0));
			duelModule.AddDuelAction(new SetLeaderIgnoreDamageScript(duelSceneMainModule.Duel.MyPlayerNo.GetOppositePlayerNo(), toggleIgnoreDamageOpponent.isOn));
			duelModule.AddDuelAction(new SetLeaderIgnoreDamageScript(duelSceneMainModule.Duel.MyPlayerNo, toggleIgnoreDamageMy.isOn));
			duelModule.AddDuelAction(new SetLeaderIgnoreConsumeResourceScript(duelSceneMainModule.Duel.MyPlayerNo, toggleIgnoreConsumeResourceMy.isOn));

			MyPlayerHandModule myPlayerHandModule = GameSystem.FindModule<MyPlayerHandModule>();
			myPlayerHandModule.UpdateDisable();
			new DebugMenuMessage().Dispatch("CloseMenu");
		}
	}
}
