/*
 * Builds the portal sequence. The targets blink and get the disappear message together. After
 * DisappearEnd, the recruits are brought in one at a time, each followed by an appear message for
 * its slot and an EachRecruitDelay gap. Every recruit appears using the Default card's appear
 * data, with its material, effect, duration and delay cleared.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace ZenviRen.DuelScene
{
	using static ZenviRen.Data.DB;
	public class CalamitousPortalTriggerShot_Remake : TriggerShotBase
	{
		public CalamitousPortalTriggerShot_Remake(TriggerPresentationData trigger, List<Slot> targets,
			List<RecruitCharacterScript> recruits, EnumDictionary<SlotEnum, Slot> recruitSlots, Duel duel,
			List<RemoveCharacter> removeCharacters)
		{
			CardPresentationData presentationData = CardDataRepository.GetCardPresentationData("Default");
			CharacterAppear appear = MakeAppearPresentationData(presentationData);

			var timing = trigger.TriggerTiming;
			messages.Add(duration, new TriggerStartEffect
			{
				HitBlinkList = targets,
				Trigger = trigger
			});

			messages.Add(duration, new CalamitousPortalDisappearTriggerMessage
			{
				Targets = targets, Trigger = trigger, RemoveCharacters = removeCharacters
			});

			duration += timing["DisappearEnd"];

			// n줄
			foreach (var recruit in recruits)
			{
				var card = duel.FindCardDesc(recruit.CardId);
				var shot = new RecruitCharacterScriptTriggerShot(duel, recruit.SlotEnum, card, appear, false);
				// Merge returns the time after the recruit's shot; the appear message is placed
				// there, and later recruits queue behind it.
				duration = Merge(shot, duration);

				// 한줄 등장
				messages.Add(duration, new CalamitousPortalAppearEachTriggerMessage
				{
					Trigger = trigger,
					Target = recruitSlots[recruit.SlotEnum]
				});

				// For example, DisappearEnd 1, two recruit shots of 0.5 each, EachRecruitDelay 0.2
				// and EachDuration 1 end the shot at 1 + 0.7 + 0.7 + 1 = 3.4.
				duration += timing["EachRecruitDelay"];
			}

			// EachDuration is added once after the last recruit, not per recruit; with no recruits
			// the shot is DisappearEnd plus EachDuration.
			duration += timing["EachDuration"];
		}

		CharacterAppear MakeAppearPresentationData(CardPresentationData data)
		{
			var appear = data.Common.Appear.GetClone();

			SetValue(appear, "Material", string.Empty);
			SetValue(appear, "Duration", 0.0f);
			SetValue(appear, "Delay", 0.0f);
			SetValue(appear, "Effect", string.Empty);

			return appear;
		}

		void SetValue<T>(object obj, string propertyName, T value)
		{
			// Sets the property by its name through reflection; if no property has that name,
			// GetProperty returns null and this call throws.
			obj.GetType().GetProperty(propertyName).SetValue(obj, value);
		}
	}
}
