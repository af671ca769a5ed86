/*
 * Stretches an effect along one local axis so it spans the distance between two points. The static
 * Process finds the first helper in the object's hierarchy and does nothing if there is none. The
 * instance Process measures the distance, divides it by UnitLength, passes the ratio to the
 * Override call for ScaleTarget and assigns the result to localScale.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Melvezo;
using JetBrains.Annotations;

namespace ZenviRen.Presentation
{
	[Serializable]
	public partial class EffectLengthHelper:MonoBehaviour
	{
		public enum ScaleTargetEnum { X, Y, Z }

		public float UnitLength = 1f;
		public ScaleTargetEnum ScaleTarget = ScaleTargetEnum.Z;

		#region About Unity Editor
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Process(GameObject obj,  Vector3 startPos, Vector3 endPos)
		{
			EffectLengthHelper helper = obj.GetComponentInChildren<EffectLengthHelper>();

			if(helper == null)
				return;
			
			helper.Process(startPos, endPos);
		}

		#endregion
		
		#region Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Process(Vector3 startPos, Vector3 endPos)
		{
			float magnitude;
			
			{
				Vector3 delta = endPos - startPos;
				magnitude = delta.magnitude;
			}

			Vector3 scale = CalculateScale(magnitude);
			Apply(scale);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Vector3 CalculateScale(float magnitude)
		{
			// Example: a distance of 5 with UnitLength 2 gives 2.5 on the target axis. A
			// UnitLength of 0 gives infinity, or NaN when the distance is also 0.
			float result = magnitude / UnitLength;
			Vector3 scale = transform.localScale;
			
			switch (ScaleTarget)
			{
				case ScaleTargetEnum.X:
					return scale.OverrideX(result);

				case ScaleTargetEnum.Y:
					return scale.OverrideY(result);

				case ScaleTargetEnum.Z:
					return scale.OverrideZ(result);

				default:
					// Reached only if ScaleTarget holds a value outside the enum; the current
					// scale is returned as it is.
					return scale;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void Apply(Vector3 scale)
		{
			transform.localScale = scale;
		}
		#endregion
	}
}
