using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ShowText : TakeBase
	{
		[JsonProperty]
		public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

		/// <summary>
		/// The text is translated when the shot plays, not when the shots are created.
		/// </summary>
		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(() =>
			{
				dialogue.ShowText(GetTranslatedText(Text.LocalizeKey, controller.GetUserName()));
			});
			// The hold after the shot keeps the text on screen until the controller moves past it.
			controller.AddHold();
		}

		/// <summary>
		/// 게임 데이터 읽을때 현지화 대상 텍스트 얻기.
		/// </summary>
		public override LocalizableText[] GetLocalizables()
		{
			return new LocalizableText[] { Text };
		}
	}

	public class HideText : TakeBase
	{
		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			// Adds no hold: the cutscene moves on once the text has faded out, as other hide takes do.
			controller.AddShot(dialogue.HideText);
		}
	}

	public class PrintBattleLog : TakeBase
	{
		[JsonProperty]
		public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			// Adds no hold, so battle log lines play straight into the next step.
			controller.AddShot(() =>
			{
				dialogue.PrintBattleLog(GetTranslatedText(Text.LocalizeKey, controller.GetUserName()));
			});
		}

		/// <summary>
		/// 게임 데이터 읽을때 현지화 대상 텍스트 얻기.
		/// </summary>
		public override LocalizableText[] GetLocalizables()
		{
			return new LocalizableText[] { Text };
		}
	}
}
