/*
 * The Text component that shows one search result's character name.
 */
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
	partial class SearchResultContent
	{
		private Text characterName;
	}
}
