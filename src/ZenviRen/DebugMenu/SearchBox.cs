/*
 * Offers a type-ahead search over localized character or card names. One of the Init methods
 * chooses the name list and the action run when a name is chosen, and passes both to the scroll
 * view's AddCharacterSearchBoxContent. Each text edit filters the names into searchResult and
 * redraws the list. Pressing Return outside the field picks the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using EvtaRel;
using static ZenviRen.Data.DB;

namespace ZenviRen.DebugMenu
{
	partial class SearchBox : MonoBehaviour
	{
		void Start()
		{
			// Reset runs before the listener is added, so clearing the text does not call
			// OnInputBoxChanged while searchResult is still unset.
			Reset();
			searchResult = new List<string>();
			inputField.onValueChanged.AddListener(OnInputBoxChanged);
		}

		void Update()
		{
			if(Input.GetKeyDown(KeyCode.Return) && !inputField.isFocused)
			{
				// searchResult is refilled only for non-empty text, so the text check keeps Return
				// from choosing a leftover result.
				if(inputField.text != string.Empty && searchResult.Count > 0)
				{
					onClickCallback(searchResult[0]);
				}
			}
		}

		public void InitCharacterSearch(PlayerNo playerNo)
		{
			targetPlayerNo = playerNo;
			cardNames = CardDataRepository.GetAllLocalizedCharacterCardNames();
			
			onClickCallback = (string cardName) =>
			{
				// Only the part after the last colon is used, so "A:Foo" yields "Foo" and a name
				// without a colon is used whole.
				var splitedNames = cardName.Split(':');
				var selectedCharacterName = splitedNames.Last();

				var debugMenuMessage = new DebugMenuMessage();
				debugMenuMessage.Player = targetPlayerNo;
				debugMenuMessage.InputName = selectedCharacterName;
				debugMenuMessage.Dispatch("SetCharacterName");
			};
			
			scrollView.GetComponent<AddCharacterSearchBoxContent>().UpdateNames(cardNames, onClickCallback);
			
			SetFocusToInputField();
			// The filter is run once so that any text already in the field narrows the fresh list
			// at once.
			OnInputBoxChanged(inputField.text);
		}

		public void InitCardSearch(PlayerNo playerNo)
		{
			Action<string> addPlayerHand = (string cardName) =>
			{
				var splitedNames = cardName.Split(':');
				var selectedCardName = splitedNames.Last();

				// The menu is closed before the hand-card action is queued for the given player.
				new DebugMenuMessage().Dispatch("CloseMenu");
				var duelModule = Melvezo.GameSystem.FindModule<DuelModule>();
				duelModule.AddDuelAction(new EvtaRel.Duel.Action.AddHandCardScript(playerNo, selectedCardName));
			};

			cardNames = CardDataRepository.GetAllLocalizedCardNames();
			onClickCallback = addPlayerHand;
			scrollView.GetComponent<AddCharacterSearchBoxContent>().UpdateNames(cardNames, onClickCallback);
			SetFocusToInputField();
		}
		
		public void InitCardSearchForGyroSetup()
		{
			cardNames = CardDataRepository.GetAllLocalizedCardNames();
			onClickCallback = (string cardName) =>
			{
				var splitedNames = cardName.Split(':');
				var selectedCardName = splitedNames.Last();
				
				// The chosen name goes to the gyroscope test setup as a ChangeCardCall rather than
				// into the duel.
				var changeCardCall = new GyroscopeTestBootstrap.ChangeCardCall();
				changeCardCall.CardName = selectedCardName;
				changeCardCall.Dispatch();
			};
			scrollView.GetComponent<AddCharacterSearchBoxContent>().UpdateNames(cardNames, onClickCallback);
			SetFocusToInputField();
		}

		public void OnInputBoxChanged(string inputText)
		{
			if(scrollView.activeSelf == false)
			{
				scrollView.SetActive(true);
			}
			// Empty input shows the full list again and leaves searchResult as it was.
			if (inputText == string.Empty)
			{
				scrollView.GetComponent<AddCharacterSearchBoxContent>().UpdateNames(cardNames, onClickCallback);
				return;
			}

			// The query and candidates are both upper-cased and stripped of spaces, so a
			// query like "A B" matches both "XAB" and "A B".
			var target = inputText.ToUpper();
			target = target.Replace(" ", string.Empty);
			// The list is cleared first so it holds only matches for the current query.
			searchResult.Clear();
			foreach(var name in cardNames)
			{
				var compareTarget = name.ToUpper().Replace(" ", string.Empty);

				if(compareTarget.Contains(target))
				{
					searchResult.Add(name);
				}
			}
			scrollView.GetComponent<AddCharacterSearchBoxContent>().UpdateNames(searchResult, onClickCallback);
		}

		public void Reset()
		{
			inputField.text = string.Empty;
		}

		void SetFocusToInputField()
		{
			// Selecting the field and simulating a click on it gives the input field an active
			// caret, so typing can start at once.
			EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
			inputField.OnPointerClick(new PointerEventData(EventSystem.current));
		}
	}
}
