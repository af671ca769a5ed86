/*
 * Fields of the debug name search: an input field, a scroll view of results, the target PlayerNo,
 * lists for card names and search results, and a callback taking a name string.
 */
using System;
using System.Collections.Generic;
using EvtaRel;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
	partial class SearchBox
	{
		[SerializeField] private InputField inputField;
		// Holds the AddCharacterSearchBoxContent that lists the names.
		[SerializeField] private GameObject scrollView;

		private PlayerNo targetPlayerNo;
		private List<string> cardNames;
		private List<string> searchResult;
		private Action<string> onClickCallback;
	}
}
