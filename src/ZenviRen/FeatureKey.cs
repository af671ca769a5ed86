namespace ZenviRen
{
	/// <summary>
	/// Names of the switches in the feature matrix (FeatureMatrix.Get).
	/// </summary>
	public static class FeatureKey
	{
		/// <summary>
		/// The user level-up popup.
		/// </summary>
		public const string LevelupPopup = "LevelupPopup";
	}
}
