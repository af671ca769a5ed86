using UnityEngine;

namespace ZenviRen.DebugMenu
{
	partial class DebugPanelScrollView
	{
		// The button copied for every RegisterButton.
		[SerializeField] private GameObject debugButtonPrefap;
		[SerializeField] private Transform scrollViewPortContent;
	}
}
