using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
	/// <summary>
	/// Templates and the ribbon of the dialogue shown over the world map.
	/// </summary>
	public partial class WorldmapDialogue
	{
		private readonly Dictionary<CharacterBoxWorldType, CharacterBoxTemplate> templates;
		private GameObject ribbon;
		private Text ribbonText;
	}
}
