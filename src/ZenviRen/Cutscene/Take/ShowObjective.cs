/*
 * Two cutscene takes show or hide an objective controller by dispatching
 * SetObjectiveControllerMessage. Each parses its Type string into ObjectiveControllerType while
 * shots are being built, not when they play. A null result logs a warning and queues nothing, so a
 * bad name in data skips the step instead of failing. ShowObjective also sends the localize key
 * and the translated text, which is resolved with the user's name only when the shot runs.
 */
using System;
using Melvezo;
using UnityEngine;
using Newtonsoft.Json;
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.Cutscene.Take
{
	public class ShowObjective : TakeBase
	{
		[JsonProperty]
		public string Type;

		[JsonProperty]
		public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			var objectiveType = Melvezo.EnumEx.Parse(typeof(ObjectiveControllerType), this.Type, false);

			if (objectiveType == null)
			{
				UnityEngine.Debug.LogWarning("ShowObjective - 잘못된 ObjectiveControllerType 입니다. : " + this.Type);
				return;
			}

			controller.AddShot(() =>
			{
				new SetObjectiveControllerMessage()
				{
					// objectiveType was checked for null before the shot was queued, so this cast
					// never sees null.
					Type = (ObjectiveControllerType)objectiveType,
					TextKey = Text.LocalizeKey,
					Text = GetTranslatedText(Text.LocalizeKey, controller.GetUserName()),
					IsShow = true,
				}.Dispatch();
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

	public class HideObjective : TakeBase
	{
		[JsonProperty]
		public string Type;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			var objectiveType = Melvezo.EnumEx.Parse(typeof(ObjectiveControllerType), this.Type, false);

			if (objectiveType == null)
			{
				UnityEngine.Debug.LogWarning("HideObjective - 잘못된 ObjectiveControllerType 입니다. : " + this.Type);
				return;
			}

			controller.AddShot(() =>
			{
				new SetObjectiveControllerMessage()
				{
					Type = (ObjectiveControllerType)objectiveType,
					IsShow = false,
				}.Dispatch();
			});
		}
	}
}
