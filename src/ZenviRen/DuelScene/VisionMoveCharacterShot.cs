using System.Collections.Generic;
using DG.Tweening;
using DuelDataAccess;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class VisionMoveCharacterShot : MoveCharacterShotBase
	{
		private Dictionary<string, float> timing;
		private Dictionary<string, Ease> easing;
		
		/// <summary>
		/// Moves on the XZ plane, then floats up and comes back by the same distance, so the height
		/// ends where it started.
		/// </summary>
		public Tween VisionMoveAction(Character character, Vector3 position)
		{
			var sequence = DOTween.Sequence();
			var pos = new Vector2(position.x, position.z);
			sequence.Append(character.transform.DOMoveXZ(pos, timing["MoveDuration"], false).SetEase(easing["MoveEasing"]));
			sequence.AppendCallbackFix(()=>character.BounceUp(timing["FloatingDuration"], timing["FloatingDistance"], easing["FloatingEase"]));
			// The interval covers the float and the hold, because the callback alone takes no time
			// in the sequence.
			sequence.AppendIntervalFix(timing["FloatingDuration"] + timing["FloatingHoldDelay"]);
			sequence.AppendCallbackFix(()=>character.BounceUp(timing["ReturnDuration"], -timing["FloatingDistance"], easing["ReturnEase"]));
			// Waits out the return so the sequence length includes the landing.
			sequence.AppendIntervalFix(timing["ReturnDuration"]);
			return sequence;
		}
	}
}
