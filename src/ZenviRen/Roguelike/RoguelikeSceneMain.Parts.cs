using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// The parts of the roguelike scene's page view.
	/// </summary>
	public partial class RoguelikeSceneMain
	{
		// Holds the cut button templates (inactive) followed by the buttons of the current page.
		[SerializeField] private Transform cutButtonContainer;
		[SerializeField] private Text pageNumberText;
		[SerializeField] private Text hpText;
		[SerializeField] private Text powerUpText;

		/// <summary>
		/// Cut button templates by object name.
		/// </summary>
		private Dictionary<string, Transform> cutButtonTemplates;

		private RoguelikeModule module => GameSystem.FindModule<RoguelikeModule>();
	}
}
