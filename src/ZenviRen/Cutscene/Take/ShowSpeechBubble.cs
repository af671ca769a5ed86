/*
 * Cutscene takes that show and hide speech bubbles for the leader and for slots, each queueing a
 * single shot that calls the matching dialogue method. Show takes hold a LocalizableText and
 * return it from GetLocalizables so data loading can collect it, and the text is translated with
 * the user's name. SayLeader passes a function rather than a string, so the dialogue decides when
 * translation happens, while SaySlot translates when its shot runs.
 */
using Newtonsoft.Json;
using EvtaRel;

namespace ZenviRen.Cutscene.Take
{
	public class SayLeader : TakeBase
	{
		[JsonProperty]
		public SpeechBubbleType SpeechBubbleType;

		[JsonProperty]
		public float Duration;

		[JsonProperty]
		public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(() =>
			{
				dialogue.SayLeader(
					() =>
					{
						// Runs whenever the dialogue invokes it, so the text is translated again
						// on each call.
						return GetTranslatedText(Text.LocalizeKey, controller.GetUserName());
					},
					SpeechBubbleType, SpeechTarget, Duration);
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

	public class HideLeaderSpeechBubble : TakeBase
	{
		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(() =>
			{
				dialogue.HideLeaderSpeechBubble(SpeechTarget);
			});
		}
	}

	public class SaySlot : TakeBase
	{
		[JsonProperty]
		public SpeechBubbleType SpeechBubbleType;

		[JsonProperty]
		public SlotEnum SlotEnum;

		[JsonProperty]
		public float Duration;

		[JsonProperty]
		public LocalizableText Text = new LocalizableText(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage);

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(() =>
			{
				dialogue.SaySlot(GetTranslatedText(Text.LocalizeKey, controller.GetUserName()), SpeechBubbleType, SlotEnum, Duration);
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

	public class HideSlotSpeechBubble : TakeBase
	{
		[JsonProperty]
		public SlotEnum SlotEnum;

		/// <summary>
		/// Passed unchanged with SlotEnum to HideSlotSpeechBubble, which decides what the flag
		/// does.
		/// </summary>
		[JsonProperty]
		public bool IsHideAll;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(() =>
			{
				dialogue.HideSlotSpeechBubble(SlotEnum, IsHideAll);
			});
		}
	}
}
