using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen
{
	public partial class TutorialModule
	{
		/// <summary>
		/// The behaviour on the loaded tutorial canvas.
		/// </summary>
		[Melvezo.SceneObject("UITutorialCanvas")]
		private TutorialBehaviour tutorialBehaviour;
		/// <summary>
		/// Speech bubbles shown by the tutorial, destroyed when it resets.
		/// </summary>
		private readonly List<GameObject> speechBubbleInstances = new List<GameObject>();
	}
}
