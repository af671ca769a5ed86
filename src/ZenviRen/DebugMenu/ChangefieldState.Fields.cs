/*
 * Lists of field dropdowns and toggles, and lists named for their original counts and lock states.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
	public partial class ChangeFieldState
	{
		private List<Dropdown> dropdowns;
		private List<int> originCounts;
		private List<Toggle> toggles;
		private List<bool> originLockStates;
	}
}
