using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Data;

namespace ZenviRen.Presentation
{
	//해당 메시지 스크립트는 ZenviRen, ToolMV의 Presentation을 통과한 메세지에서만 쓰인다
	//Server 단에서 올리기 전에 Node Inspector에 꽂아넣은 연출이 무조건 두개 이상이면 ComplexTriggerMessageBase 단일이다 Single 계열 연출은 Server 단에서 올리기 전에 비워놓는다
	
	public class TriggerMessageBase : PresentationMessageBase
	{
		public TriggerType TriggerType;
		public int TriggeredById;
		/// <summary>
		/// Keyed by int, presumably card ID, giving the slot each one last occupied.
		/// </summary>
		public Dictionary<int,SlotEnum> LastPosition;
	}

	/// <summary>
	/// Create and LeaderAttack trigger message.
	/// </summary>
	public class LeaderTargetTriggerMessageBase : TriggerMessageBase
	{
		public PlayerNo TargetPlayerNo;
	}

	/// <summary>
	/// TargetHeal, TargetAttack.
	/// </summary>
	public class SingleTargetTriggerMessageBase : TriggerMessageBase
	{
		public int TargetCardID;
	}

	/// <summary>
	/// TargetCardIDList and TriggerSynergyList are separate lists; nothing here ties their lengths
	/// together.
	/// </summary>
	public class MultiTargetTriggerMessageBase : TriggerMessageBase
	{
		public List<int> TargetCardIDList;
		public List<string> TriggerSynergyList;
	}

	/// <summary>
	/// DestoryLeader.
	/// </summary>
	public class AllLeaderTargetTriggerMessageBase : TriggerMessageBase
	{
	}
	
	/// <summary>
	/// Used when two or more effects are combined into one message.
	/// </summary>
	public class ComplexTargetTriggerMessageBase : TriggerMessageBase
	{
		/// <summary>
		/// 자격을 얻지 못 한 타겟은 포함하지 않고 이펙트를 재생하지도 않으며 필요할 시 Stat의 Difference를 조회해야 한다
		/// ex. TargetHeal은 DifferenceStat이 0업다면 포함하지 않고 이펙트를 재생하지 않는다(단, Min/MaxStat은 항상 갱신하도록 하기로 했다)
		/// </summary>
		public List<int> TargetCardIDList;
		/// <summary>
		/// TargetPlayer는 중간에 Leader가 변경되는 등의 이유로 비우더라도 PlayerNo를 추가하도록 하자(PlayerNo List 자체는 무조건 Create 및 LeaderAttack 갯수와 일치)
		/// </summary>
		public List<PlayerNo> TargetPlayerNoList;
	}
}
