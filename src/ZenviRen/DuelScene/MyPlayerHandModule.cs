/*
 * Declares the messages and queries passed around the player's hand. They cover toggles for
 * replace, swap and mark, a state bundle for refreshing a card's disabled look, and card use,
 * removal, release and neutral commands. Presentation messages show, hide and animate cards. Most
 * carry only a card id or one flag; AskFlag is a query whose HasFlag field is marked as the reply.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using Newtonsoft.Json.Linq;
using Melvezo;
using EvtaRel.Data;
using EvtaRel.Duel;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
	public class DisableReplace : MessageBase
	{
		public bool Value;
	}

	public class DisableSwap : MessageBase
	{
		public bool Value;
	}

	public class DisableMark : MessageBase
	{
		public bool Value;
	}

	/// <summary>
	/// Bundles in one message what a hand card's disabled state is judged from: the script block,
	/// turn and phase, the valid slot count, glow timing and the back-cycle flag.
	/// </summary>
	public class UpdateDisable : MessageBase
	{
		public bool IsBlockedByScript;
		public bool IsMyTurnAndPhase;
		public int ValidSlotCount;
		public HandCard Card;
		public float CurrentGlowTime;
		public bool IsAtBackcyle;
	}

	public class PlayOutlineGlow : MessageBase
	{

	}

	public class UseCard : MessageBase
	{
		public int CardID;
	}

	public class RemoveCard : MessageBase
	{
		public int CardID;
		public bool IsDiscard;
		public bool IsMultiple;
	}

	public class HideMyHand : ZenviRen.Presentation.PresentationMessageBase { }
	public class ShowMyHand : ZenviRen.Presentation.PresentationMessageBase { }
	public class ReplaceCardQuery : QueryBase { public int CardId; }
	public class ReleaseCard : MessageBase { public int CardId; }
	public class RearrangeCards : MessageBase { }
	public class BlockAnotherAction : ZenviRen.Presentation.PresentationMessageBase { }
	public class PlayDisappearCard : ZenviRen.Presentation.PresentationMessageBase
	{
		public int CardId;
	}
	public class PlayReusableCard : ZenviRen.Presentation.PresentationMessageBase {
		public int CardId;
	}
	/// <summary>
	/// Carries the position, scale and target transform the reuse presentation needs.
	/// </summary>
	public class PlayReuseableCardPresentation : ZenviRen.Presentation.PresentationMessageBase { public UnityEngine.Vector2 CardPosition; public UnityEngine.Vector3 CardScale; public UnityEngine.Transform TargetTransform; }
	public class AskFlag : QueryBase
	{
		public DuelFlag DuelFlag;
		[QueryReply]
		public bool HasFlag;
	}


	public class SetNeutral : MessageBase
	{
		public int CardId;
	}

	public class DragByDetail : MessageBase
	{
		public UnityEngine.GameObject GameObject;
	}
}
