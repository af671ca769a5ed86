/*
 * Drives one button of the bottom main-menu bar. On Awake it localises and uppercases the label
 * and wires a click that dispatches a UI click for this button type's path, followed by a check of
 * the related red-dot indicator. The menu sets its visual state through SetState and toggles its
 * new-mark through ToggleIndicator. Both go through the same StatusSelector.
 */
namespace ZenviRen.UI.MainMenu
{
	using Melvezo;
	using ZenviRen.ReddotIndicator;
	using static ZenviRen.ReddotMessage;
	using ZenviRen.Localization;
	using ZenviRen.Data;
	using ZenviRen.Sound;

	using UnityEngine;
	using UnityEngine.UI;

	using IxmeZa;

	using static MVUIInputModule;

	public class GNBButtonView : MVUIPartBehaviour
	{

		[SceneObject("./")]
		StatusSelector statusSelector;

		[SceneObject("./")]
		Button button;

		[SceneObject("./Button/Text")]
		Text text;

		[SerializeField]
		ButtonType type;

		public ButtonType Type { get { return type; } }

		protected override void Awake()
		{
			base.Awake();

			InitButton();

		}


		public void SetState(BottomMainMenu.ButtonState state)
		{
			switch (state)
			{
				case BottomMainMenu.ButtonState.Normal:
					button.interactable = true;
					// Normal applies two selector states in turn: the base look, then the
					// selection highlight turned off.
					statusSelector.Set("Normal");
					statusSelector.Set("SelectedOff");
					break;
				// Select leaves interactable as it was, so a button coming from Disable stays
				// non-clickable.
				case BottomMainMenu.ButtonState.Select:
					statusSelector.Set("Selected");
					break;
				case BottomMainMenu.ButtonState.Back:
					button.interactable = true;
					statusSelector.Set("Back");
					break;
				case BottomMainMenu.ButtonState.Disable:
					button.interactable = false;
					statusSelector.Set("SelectedOff");
					break;
			}
		}

		public void ToggleIndicator(bool value)
		{
			statusSelector.Set(value ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
		}

		private void InitButton()
		{
			// The label first resolves from this GameObject's name; the switch below replaces that
			// key for the listed types, and any other type keeps it.
			text.SetTextTranslator(name);

			FontManager.CheckDefaultFont(text).text = text.text.ToUpper();

			button.onClick.AddListener(() =>
			{
				// The click path joins the menu prefix and the enum name, for example
				// "MainMenu/Shop".
				string path = string.Format("MainMenu/{0}", type.ToString());

				new MVUIClick().Dispatch(path);

				IndicatorData indicator = type.ConvertBottomButtonTypeToIndicatorData();

				new CheckBottomMenuIndicatorMessage() {  Type = indicator}.Dispatch();
			});

			switch (type)
			{
				case ButtonType.Mission:
					text.SetTextTranslator("Text/MainMenu/Button/Name/Home");
					FontManager.CheckDefaultFont(text).text = text.text.ToUpper();
					break;
				case ButtonType.Battle:
					text.SetTextTranslator("Text/MainMenu/Button/Name/Battle");
					FontManager.CheckDefaultFont(text).text = text.text.ToUpper();
					break;
				case ButtonType.Community:
					text.SetTextTranslator("Text/MainMenu/Button/Name/Guild");
					FontManager.CheckDefaultFont(text).text = text.text.ToUpper();
					break;
				case ButtonType.DeckEditor:
					text.SetTextTranslator("Text/MainMenu/Button/Name/DeckEditor");
					FontManager.CheckDefaultFont(text).text = text.text.ToUpper();
					break;
				case ButtonType.Shop:
					// Unlike the other cases, Shop's label is left as translated, without the
					// uppercase step.
					text.SetTextTranslator("Text/MainMenu/Button/Name/Shop");
					break;
			}
		}

	}
}
