/*
 * Shows the end-of-match panel for a friend duel. It starts hidden; Init shows it and fills in
 * both player names, the elapsed time and a one-line result sentence, and its button dispatches a
 * switch to the main menu state.
 */
namespace ZenviRen.UI
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;

	using Melvezo;
	using ZenviRen.Localization;
	using static MVStateModule;

	public class FriendDuelResult : UIBehaviour
	{
		[SceneObject("./MyPlayerName/PlayerName")]
		Text myName;

		[SceneObject("./OtherPlayerName/PlayerName")]
		Text otherName;

		[SceneObject("./PlayTime/Text")]
		Text playTime;

		[SceneObject("./ResultDescrition")]
		Text description;

		[SceneObject("./GotoMainMenuButton")]
		Button gotoMainMenu;

		protected override void Awake()
		{
			base.Awake();

			gotoMainMenu.onClick.AddListener(() =>
			{
				new SwitchToState(State.MainMenu).Dispatch();
			});

			gameObject.SetActive(false);
		}

		public void Init(bool win, string myName, string otherName, float playTime)
		{
			gameObject.SetActive(true);

			FontManager.CheckDefaultFont(this.myName).text = myName;
			FontManager.CheckDefaultFont(this.otherName).text = otherName;
			// Minutes are not capped at 60: 125.7 s gives "PLAY TIME 02:05", and 3725 s gives
			// "62:05".
			FontManager.CheckDefaultFont(this.playTime).text = string.Format("PLAY TIME {0:00}:{1:00}", Mathf.FloorToInt(playTime / 60), Mathf.FloorToInt(playTime % 60));

			string resultText = (win) ? "won" : "lose";
			FontManager.CheckDefaultFont(description).text = string.Format("{0} {1} the match against {2}", myName, resultText, otherName);
		}
	}
}
