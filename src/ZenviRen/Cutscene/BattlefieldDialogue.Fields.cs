using System.Collections.Generic;
using Melvezo;
using ZenviRen.DuelScene;

namespace ZenviRen.Cutscene
{
	/// <summary>
	/// Templates and helpers of the dialogue shown over the duel board, and the duel modules that
	/// it drives.
	/// </summary>
	public partial class BattlefieldDialogue
	{
		private readonly Dictionary<CharacterBoxBattlefieldType, CharacterBoxTemplate> templates;
		private Spotlight spotlight;
		private ArrowUI arrowUIInstance;
		/// <summary>
		/// The slot lit by ShowSpotlight, cleared again by HideSpotlight.
		/// </summary>
		private Slot highlightedSlot;

		/// <summary>
		/// Made on first use, under this dialogue.
		/// </summary>
		private ArrowUI arrowUI => arrowUIInstance != null ? arrowUIInstance : (arrowUIInstance = gameObject.AddChild("ArrowUI").AddComponent<ArrowUI>());

		private DuelSceneMainModule duelScene => GameSystem.FindModule<DuelSceneMainModule>();
		private BattlefieldModule battlefield => GameSystem.FindModule<BattlefieldModule>();
		private MyPlayerHandModule myPlayerHand => GameSystem.FindModule<MyPlayerHandModule>();
	}
}
