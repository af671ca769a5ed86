using DG.Tweening;
using Melvezo;
using UnityEngine;

namespace ZenviRen.Cutscene
{
	/// <summary>
	/// The spot, the four dim rectangles around it and the work that keeps them fitted.
	/// </summary>
	public partial class Spotlight
	{
		private RectTransform spot;
		/// <summary>
		/// Bottom-left, left-top, top-right and right-bottom dims, in that order.
		/// </summary>
		private readonly RectTransform[] dimTransforms = new RectTransform[4];
		private Chore adjustPositionsChore;
		private Tween moveTween;
		private Tween scaleTween;
	}
}
