/*
 * Debug inputs for both players' HP, with toggles for ignoring damage on either side and resource
 * consumption on one side.
 */
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
	public partial class ChangeIngamePlayerState
	{
		private InputField inputField_MyHp;
		private InputField inputField_OpponentHp;
		private Toggle toggleIgnoreDamageMy;
		private Toggle toggleIgnoreDamageOpponent;
		private Toggle toggleIgnoreConsumeResourceMy;
	}
}
