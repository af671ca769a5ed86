/*
 * Holds leader animation settings read from JSON, grouped by LineHeader into idle and hit values.
 * Every setter is private, so Json.NET fills them through [JsonProperty].
 */
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenviRen.Data
{
	public class LeaderBattlefieldPresentationData
	{
		[JsonProperty]
		[LineHeader("리더 IDLE")]
		public float LeaderIdleDuration { get; private set; }

		[JsonProperty]
		public float LeaderIdleScale { get; private set; }

		[JsonProperty]
		public float LeaderIdleStartOffset { get; private set; }

		[JsonProperty]
		[LineHeader("리더 피격")]
		public float LeaderHitDuration { get; private set; }

		/// <summary>
		/// StringEnumConverter lets the JSON give this DOTween Ease by name, such as "OutQuad", not
		/// only as a number.
		/// </summary>
		[JsonProperty]
		[JsonConverter(typeof(StringEnumConverter))]
		public Ease LeaderHitMoveEase { get; private set; }

		[JsonProperty]
		public float LeaderHitMoveY { get; private set; }

		[JsonProperty]
		public float LeaderHitShakeStrength { get; private set; }

		[JsonProperty]
		public int LeaderHitShakeVibrato { get; private set; }

		[JsonProperty]
		public float LeaderSetHPDuration { get; private set; }
	}

}
