/*
 * Fixed numeric duel settings, kept as static readonly ints and read directly by other code.
 */
namespace EvtaRel.Duel
{
	public class DuelConstant
	{
		// これらの設定値の数字を変えてはいけない
		public static readonly int DefaultResourceCountMax = 6;
		public static readonly int ResourceCountMaxByTrigger = 9;
		public static readonly int DefenderCounterRatio = 100;
		/// <summary>
		/// Resource drops range from MinimumDropResourceCount to this value, 1 to 3 inclusive.
		/// </summary>
		public static readonly int MaximumDropResourceCount = 3;
		public static readonly int MinimumDropResourceCount = 1;

		public static readonly int ConditionStartId = 1000;

		public static readonly int MinimumLineMatchCount = 3;

		public static readonly int MinimumLaneMatchCount = 4;

		public static readonly int MinimumRewradGameSecond = 300;


		/// <summary>
		/// Both leader ids are negative and differ from each other by 100.
		/// </summary>
		public static readonly int Player1LeaderId = -100;
		public static readonly int Player2LeaderId = -200;
		public static readonly int ExhaustDuration = 3;

		/// <summary>
		/// 対戦のバージョンを上げる必要がある時は、このバージョンのを上げること。バージョン毎の対戦でリプレイファイル等を区別する。
		/// </summary>
		public static readonly int DuelVersion = 10004;
	}
}
