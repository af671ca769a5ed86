/*
 * Defines the data-only messages and one query that carry duel events and UI requests, such as
 * center-card reveals, cutscenes, HUD visibility, turn and phase changes, battlefield effects and
 * duel-log records. Every type derives from PresentationMessageBase, PlayerMessageBase,
 * SlotMessageBase or PlayerQueryBase, so senders pick the base that fits the target. Most types
 * expose public fields that the sender fills before dispatch. ShowBattleLog and SetDuelFlagMessage
 * take their values only through constructors. Some messages carry Action callbacks so the sender
 * can react once the presentation finishes.
 */
using Melvezo;

using System;

using EvtaRel;
using Newtonsoft.Json;
using UnityEngine;
using ZenviRen.Protocol;
using System.Collections.Generic;

using Duel = EvtaRel.Duel;

namespace ZenviRen.Presentation
{
	/// <summary>
	/// Pairs the card with the Duel.RecruitOption chosen for it, so the view can show how the card
	/// is being recruited as well as which card.
	/// </summary>
	public class ShowCenterCardMessage : PresentationMessageBase
	{
		public CardDesc CardToShow;
		public Duel.RecruitOption Option;
	}

	public class ShowCenterCardFromHandMessage : PlayerMessageBase
	{
		/// <summary>
		/// Unlike ShowCenterCardMessage, this carries reuse and AI-penalty values alongside the
		/// card rather than a recruit option.
		/// </summary>
		public CardDesc CardToShow;
		public bool IsReUsable;
		public int AIPenaltyAddStatRatioAIPenalty;
	}

	public class ShowCenterCardFromLibraryMessage : PlayerMessageBase
	{
		public CardDesc CardToShow;
		/// <summary>
		/// Called with the shown card object once it is created.
		/// </summary>
		public System.Action<GameObject> OnInitialize;
		/// <summary>
		/// Takes no argument, unlike OnInitialize, so it can only signal that the reveal has
		/// finished.
		/// </summary>
		public System.Action OnComplete;
		public bool IsRemove;
		/// <summary>
		/// Being nullable, a missing delay (null) can be told apart from an explicit delay of 0.
		/// </summary>
		public float? RemoveDelay;
	}

	public class PlayCutsceneMessage : PresentationMessageBase
	{
		public CutsceneType Type;
		/// <summary>
		/// A cutscene can be described by a key, a raw JSON string and a string array together; the
		/// JSON text is not parsed here.
		/// </summary>
		public string DialogueKey;
		public string JsonString;
		public string[] Parameters;
		public Action OnComplete;
	}

	public class RecoverHandCardWhenUseCardActionFailMessage : PlayerMessageBase
	{
		public CardDesc Card;
	}

	public class ShowMissionStartPopupMessage : PresentationMessageBase
	{
	}

	public class HideAllInfoWindow : PresentationMessageBase
	{
	}

	public class UpdateAllOutAttackBtnStatus : PresentationMessageBase
	{
		public bool NeedUpdate;
	}
	public class HideHUDMessage : PlayerMessageBase
	{
		public bool IsOpponent;
		public bool IsEffect;
	}

	public class ShowHUDMessage : PlayerMessageBase
	{
		public bool IsOpponent;
		public bool IsEffect;
	}

	/// <summary>
	/// Duration is the only member marked QueryReply, so it is the value expected back from this
	/// query.
	/// </summary>
	public class FinalBlowQuery : PlayerQueryBase
	{
		[QueryReply]
        public float Duration;
	}

	public class ShowFinalBlowMessage : PlayerMessageBase
	{
		public bool IsSpeech;
	}

	public class ShowCoinTossMessage : PresentationMessageBase
	{
		public PlayerNo FirstPlayerNo;
	}

	public class SetTurnMessage : PresentationMessageBase
	{
		public int Turn;
	}

	public class SweepBattlefieldMessage : PlayerMessageBase
	{
		public bool IsMyTurn;
		/// <summary>
		/// Maps slots to integer values, keyed by SlotEnum, for the sweep on either player's turn.
		/// </summary>
		public EnumDictionary<SlotEnum, int> SlotEnumResourcePair;
	}

	public class SetTurnSideMessage : PlayerMessageBase
	{
		public bool IsMyTurn;
	}

	public class SetPhaseMessage : PlayerMessageBase
	{
		public Phase PhaseToSet;
	}

	public class ShowMissionMessage : PresentationMessageBase
	{
		public string StageNumberText;
		public string MissionText;
	}

	public class ShowBattleLog : PresentationMessageBase
	{
		/// <summary>
		/// The private setter leaves the constructor as the only place the text is set, so a logged
		/// line cannot change after creation.
		/// </summary>
		public string BattleLogText { get; private set; }

		public ShowBattleLog(string text)
		{
			this.BattleLogText = text;
		}
	}

	public class ShowRibbonMessage : PresentationMessageBase
	{
		public string Message;
		public ZenviRen.UI.RibbonMessage.Type Type;
	}

	public class SetWaveProgressMessage : PresentationMessageBase
	{
		/// <summary>
		/// Turn, Clear and Failed are strings rather than numbers, so the sender formats them
		/// before sending.
		/// </summary>
		public string Turn;
		public string Clear;
		public string Failed;
	}

	public class BriefingMissionInfoMessage : PresentationMessageBase
	{
		public bool IsStart;
		public string Briefing;
		public string BriefingKey;
	}

	public class SetObjectiveControllerMessage : PresentationMessageBase
    {
		public ObjectiveControllerType Type;
		public string TextKey;
		public string Text;
		public bool IsShow;
	}

	public class SetDuelFlagMessage : SlotMessageBase
	{
		/// <summary>
		/// Both are set only by the constructor.
		/// </summary>
		public Duel.DuelFlag DuelFlag { get; private set; }
		public bool Value { get; private set; }

		public SetDuelFlagMessage(Duel.DuelFlag duelFlag, bool value)
		{
			DuelFlag = duelFlag;
			Value = value;
		}
	}

	public class ShowDuelResultMessage : PresentationMessageBase
    {
		public Protocol.PVPResult Result;
    }

	/// <summary>
	/// Empty messages like this and ProjectileHit carry no data; the type alone is the signal.
	/// </summary>
	public class CombatAdvanceComplete : PresentationMessageBase { }

	public class ProjectileHit : PresentationMessageBase { }

	public class ChangeLeaderMessage : PresentationMessageBase
	{
		public PlayerNo PlayerNo { get; set; }
		public bool IsOpponent { get; set; }
		public string LeaderName { get; set; }
		public string LeaderDescKey { get; set; }
	}

	public class SpawnLeaderMessage : PresentationMessageBase
	{
		public PlayerNo PlayerNo { get; set; }
	}
	
	public class SetSlotEffectMessage : PresentationMessageBase
    {
		/// <summary>
		/// A list, so one floor effect can be applied to several slots in a single message.
		/// </summary>
		public List<SlotEnum> TargetSlots { get; set; }
		public Duel.SlotFloorEffect FloorEffect { get; set; }
	}

	public class ShowSpikeBreakdownMessage : PresentationMessageBase
    {
    }

	public class HideSpikeBreakdownMessage : PresentationMessageBase
    {
    }

	public class GetSpikeAndShowBattleFieldMessage : PresentationMessageBase
    {
    }

	public class ShowFlameBattlefieldMessage : PresentationMessageBase
    {
    }

	public class HideFlameBattlefieldMessage : PresentationMessageBase
    {
    }

	public class ReportFunnelMessage : PresentationMessageBase
    {
		public string FunnelInfo;
    }
	public class ShowFrozenBattlefieldMesage : PresentationMessageBase
    {
    }

	public class HideFrozenBattlefieldMesage : PresentationMessageBase
    {
    }
	
	public class ShowLokiNoiseToCenterMesage : PresentationMessageBase
	{
	}

	public class HideLokiNoiseToCenterMesage : PresentationMessageBase
	{
	}

	public class DebugOutMessage : PresentationMessageBase
    {
		public string DebugString;
    }

	public class SetActiveLinesMessage : PresentationMessageBase
    {
		public PlayerNo PlayerNo;
		public bool Active;
    }

	public class HideAllPopUpUIMessage : PresentationMessageBase
    {
    }

	public class StartTurnTimerMessage : PresentationMessageBase
    {
		public bool IsMyTurn;
		/// <summary>
		/// Turn time is paired with whose turn it is, so one message can start the timer for either
		/// side.
		/// </summary>
		public float TurnTime;
    }

	public class RestartTurnTimerMessage : PresentationMessageBase
    {
    }

	public class RestartDuelMessage : PresentationMessageBase
    {
    }

	public class RecordBattleLineAttackDuelLogMessage : PresentationMessageBase
	{
		public PlayerNo PlayerNo;
		public bool IsMyLeader;
		public List<string> CharacterNameList;
		/// <summary>
		/// Damage is a single int for the whole attack, while CharacterNameList can name several
		/// attackers.
		/// </summary>
		public int Damage;
	}

	public class RecordDiscardDuelLogMessage : PresentationMessageBase
	{
		public PlayerNo PlayerNo;
		/// <summary>
		/// Separate from IsMyLeader, so a discard can be logged for either side whether or not it
		/// was shown.
		/// </summary>
		public bool IsVisualized;
		public bool IsMyLeader;
		public List<string> CharacterNameList;
	}

	public class SetGlowMatchedSlotMessage : PresentationMessageBase
    {
		/// <summary>
		/// HashSets keep each slot at most once per player. The two Danger flags are set
		/// independently of the matched sets.
		/// </summary>
		public HashSet<SlotEnum> P1Matched;
		public HashSet<SlotEnum> P2Matched;
		public bool P1Danger;
		public bool P2Danger;
    }
}
