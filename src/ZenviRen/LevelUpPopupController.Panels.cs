/*
 * Scene references of the level-up popup: its info canvas and two panels found under that canvas.
 */
using IxmeZa;
using UnityEngine;

namespace ZenviRen
{
	public partial class LevelUpPopupController
	{
		[InjectionHelper.SceneObject("UserLevelUpInfoCanvas")]
		private GameObject levelUpInfoCanvas;
		/// <summary>
		/// Nested one level deeper, inside TopMessageGroup.
		/// </summary>
		[InjectionHelper.SceneObject("UserLevelUpInfoCanvas/TopMessageGroup/BonusHpGroup")]
		private GameObject bonusHpPanel;
		[InjectionHelper.SceneObject("UserLevelUpInfoCanvas/UnlockContents")]
		private GameObject unlockContentsPanel;
	}
}
