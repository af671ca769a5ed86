/*
 * Holds presentation timings and DOTween ease curves as static fields assigned once in the static
 * constructor, which runs before any of them is first read. Most values are tween durations or
 * delays; FitDetailToHandScale and SlotHighlightDistance are a scale and a distance instead. The
 * trigger groups pair a default value with a string-keyed dictionary of specific values, and
 * HealTrigger starts empty, so it holds no specific value for any key. The fields are public and
 * not readonly, so other code can reassign them after initialization.
 */
using System.Collections.Generic;
using DG.Tweening;

namespace ZenviRen.Data
{
	public static class PresentationTimingConstants
	{
		
		public static float CoinTossDuration;
		
		public static float SetTurnDuration;
		
		public static float RibbonDefaultDuration;
		
		public static float HandCardsAlignDuration;
		public static float HudAppearDuration;
		/// <summary>
		/// OutBack overshoots past the end value before settling.
		/// </summary>
		public static Ease HudAppearEase;
		public static float LeaderAppearDuration;
		public static Ease LeaderAppearEase;
		public static float LeaderDisappearDuration;
		/// <summary>
		/// InBack pulls slightly backward before moving, the reverse of the appear ease.
		/// </summary>
		public static Ease LeaderDisappearEase;
		public static float LeaderSpawnDuration;
		public static float BattlefieldAppearDuration;
		public static float BattlefieldDisappearDuration;
		public static float SetResourceDuration;
		
		public static float SetResourceMaxDuration;
		
		public static float DiscardHandCardDuration;
		public static float DiscardAndShowCenterCardDuration;
		public static float AddOpponentHandCardDelay;
		public static float AddOpponentHandCardDuration;
		public static float FitDetailToHandScale;
		public static float EnterTheBattlefieldDuration;
		public static float SlotHighlightDuration;
		public static float SlotHighlightDistance;
		public static float AllOutBgChangeDelay;
		
		public static float TriggerBasic;
		public static float KOBasic;
		public static float GlowBasic;

		public static float ConditionTriggerDefault;
		public static Dictionary<string, float> ConditionTrigger;

		public static float DamageLeaderDefault;

		public static float DamageTriggerDefault;
		public static Dictionary<string, float> DamageTrigger;

		public static float HealTriggerDefault;
		public static Dictionary<string, float> HealTrigger;

		static PresentationTimingConstants()
		{
			if (true)
			{
				CoinTossDuration = 1;
				// A duration of zero, here and for BattlefieldDisappearDuration and
				// EnterTheBattlefieldDuration, leaves no time for that step.
				SetTurnDuration = 0f;
				
				RibbonDefaultDuration = 1.5f;

				LeaderAppearDuration = 0.8f;
				
				HandCardsAlignDuration = 0.4f;
				HudAppearDuration = 0.6f;
				HudAppearEase = Ease.OutBack;
				
				LeaderAppearEase = Ease.OutBack;
				LeaderDisappearDuration = 0.8f;
				LeaderDisappearEase = Ease.InBack;
				LeaderSpawnDuration = 0.77f;
				BattlefieldAppearDuration = 1;
				BattlefieldDisappearDuration = 0;
				SetResourceDuration = 1;
   
				SetResourceMaxDuration = 1;
				DiscardHandCardDuration = 0.25f;
				DiscardAndShowCenterCardDuration = 1.7f;
				AddOpponentHandCardDelay = 0.6f;
				AddOpponentHandCardDuration = 0.25f;
				FitDetailToHandScale = 0.3f;
				EnterTheBattlefieldDuration = 0;
				SlotHighlightDuration = 0.8f;
				SlotHighlightDistance = 0.3f;
				AllOutBgChangeDelay = 0.4f;

				TriggerBasic = 1.2f;
				KOBasic = 1.0f;
				GlowBasic = 1.2f;

				ConditionTriggerDefault = 1f;
				// The single entry maps its key to 0, unlike ConditionTriggerDefault of 1.
				ConditionTrigger = new Dictionary<string, float>()
				{
						{ "DoctorStrangeStephenVincentStrange" , 0},
				};

				DamageLeaderDefault = 1;
				DamageTriggerDefault = 1;
				// Four keys get longer values, from 1.5 to 2.5, than DamageTriggerDefault of 1.
				DamageTrigger = new Dictionary<string, float>()
				{
						{ "StarLordPeterQuill" , 1.5f},
						{ "ThorThorOdinson" , 1.5f},
						{ "KangtheConquerorNathanielRichards" , 2},
						{ "GreenGoblinNormanOsborn" , 2.5f},
				};
				
				HealTriggerDefault = 1f;
				HealTrigger = new Dictionary<string, float>();
			}
		}
	}
}
