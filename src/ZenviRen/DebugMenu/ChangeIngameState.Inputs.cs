/*
 * Debug inputs for the in-game state: player and phase dropdowns, turn and step, and both sides'
 * HP.
 */
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
	public partial class ChangeIngameState
	{
		private Dropdown dropdown_PlayerNo;
		private Dropdown dropdown_Phase;
		private InputField inputField_Turn;
		private InputField inputField_Step;
		private InputField inputField_MyHp;
		private InputField inputField_OpponentHp;
	}
}
