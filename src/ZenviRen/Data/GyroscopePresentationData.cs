/*
 * Holds gyroscope tuning numbers read from JSON; other code can only read them, since every setter
 * is private. A LineHeader attribute opens each group of values: the group from Speed to
 * OpponentOffsetRatio, and the group from CharacterRatio to DetailXYRatio.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
	public class GyroscopePresentationData
	{
		/// <summary>
		/// Json.NET ignores private setters unless the property carries [JsonProperty], so each
		/// value here needs it; a key absent from the JSON leaves the value at 0.
		/// </summary>
		[JsonProperty]
		[LineHeader("자이로스코프 설정값")]
		public float Speed { get; private set; }

		[JsonProperty]
		public float Max { get; private set; }

		[JsonProperty]
		public float HardMax { get; private set; }

		[JsonProperty]
		public float Ratio { get; private set; }

		[JsonProperty]
		public float OverMaxReturnSpeed { get; private set; }

		[JsonProperty]
		public float ReturnSpeed { get; private set; }

		[JsonProperty]
		public float LRRatio { get; private set; }

		[JsonProperty]
		public float BackgroundRatio { get; private set; }

		[JsonProperty]
		public float OpponentOffsetRatio { get; private set; }

		/// <summary>
		/// The second group starts here with its own LineHeader, and its Detail values are set
		/// separately from the first group's values.
		/// </summary>
		[JsonProperty]
		[LineHeader("자이로스코프 디테일카드 설정값")]
		public float CharacterRatio { get; private set; }

		[JsonProperty]
		public float DetailBackgroundRatio { get; private set; }

		[JsonProperty]
		public float CharacterRotationRatio { get; private set; }

		[JsonProperty]
		public float DetailMax { get; private set; }

		[JsonProperty]
		public float DetailHardMax { get; private set; }

		[JsonProperty]
		public float DetailOverMaxReturnSpeed { get; private set; }

		[JsonProperty]
		public float DetailReturnSpeed { get; private set; }

		[JsonProperty]
		public float DetailXYRatio { get; private set; }
	}

}
