/*
 * Debug menu fields: a dropdown and the target PlayerNo it works on.
 */
using EvtaRel;
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
	public partial class ChangeAIMode
	{
		private Dropdown dropdownMenu;
		private PlayerNo targetPlayerNo;
	}
}
