/*
 * Serializable card placement adjustment: a 2D offset, a scale that defaults to 1, a rotation and
 * a reverse flag.
 */
using UnityEngine;

namespace ZenviRen.AssetBundle
{
	[System.Serializable]
	public class CardOffsetSetterTransform
	{
		#region Member Fields
		public Vector2 Offset;
		public float Scale = 1f;
		public float Rotation;
		public bool Reverse;
		#endregion
	}
}
