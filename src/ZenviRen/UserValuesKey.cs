namespace ZenviRen
{
	/// <summary>
	/// Keys of the per-user values kept in the user's progress table (ProgressRewardRow).
	/// </summary>
	public static class UserValuesKey
	{
		/// <summary>
		/// Activity points toward the extra-exp bar.
		/// </summary>
		public const string ExtraExp = "ExtraExp";
	}
}
