using System.Collections.Generic;
using Melvezo;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
	// 전투 라인 공격 오프셋
	public class BattleLineAttackCutOffset
	{
		[JsonProperty]
		public SerializableVector2 Position
		{
			get;
			set;
		}
		[JsonProperty]
		public SerializableVector2 Scale
		{
			get;
			set;
		}
	}
	/// <summary>
	/// 라인 공격 데이터
	/// </summary>
	public class BattleLineAttackOffsetData
	{
		/// <summary>
		/// 데이터가 없는 카드용: 컷별 오프셋이 비어 있어 모든 컷이 DefaultOffset(없음)을 쓴다.
		/// </summary>
		public BattleLineAttackOffsetData(string name)
		{
			Name = name;
			CutOffset = new Dictionary<int, BattleLineAttackCutOffset>();
		}

		[JsonProperty]
		public string Name { get; private set; }

		[JsonProperty]
		public BattleLineAttackCutOffset DefaultOffset;

		/// <summary>
		/// Keyed by cut index; indices missing here use DefaultOffset.
		/// </summary>
		[JsonProperty]
		public Dictionary<int, BattleLineAttackCutOffset> CutOffset;

		/// <summary>
		/// 컷 데이터가 없을 경우 디폴트 데이터를 리턴한다.
		/// </summary>
		public BattleLineAttackCutOffset GetResultOffset(int cutIndex)
		{
			// A cut with no entry falls back to DefaultOffset, which may itself be null if absent
			// from the data.
			BattleLineAttackCutOffset cutOffsetData = CutOffset.GetOrDefault(cutIndex);
			return cutOffsetData ?? DefaultOffset;
		}
	}
}
