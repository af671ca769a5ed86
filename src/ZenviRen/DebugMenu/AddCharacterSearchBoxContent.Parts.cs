using UnityEngine;

namespace ZenviRen.DebugMenu
{
	partial class AddCharacterSearchBoxContent
	{
		// The result row copied for every name.
		[SerializeField] private GameObject characterNames;
		[SerializeField] private Transform scrollViewPort;
	}
}
