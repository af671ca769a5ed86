namespace ZenviRen.Sound
{
	/// <summary>
	/// None holds 0 and is the default, and RandomBoxWaitingLoop is last at 18.
	/// </summary>
	public enum Playlist
	{
		None,
		MainMenu,
		CombatDefault,
		Alert,
		Winning,
		Losing,
		CampaignScene,
		OriginalComicsScene,
		WorldMap,
		Victory,
		Defeat,
		CardGeneration,
		CardUpgrade,
		CardUpgradeWaitingLoop,
		DeckEditor,
		Shop,
		RandomBoxIntro,
		RandomBoxLoop,
		RandomBoxWaitingLoop,

		// The duel result music buffered when a duel ends.
		BattleWinResult = Victory,
		BattleLoseResult = Defeat,
	}
}
