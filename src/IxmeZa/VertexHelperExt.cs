/*
 * Exposes the private vertex position list of a VertexHelper by reading its m_Positions field
 * through reflection, with the field looked up once when the class initializes.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace IxmeZa {
	public static class VertexHelperExt {
		#region Property
		//https://stackoverflow.com/questions/17719875/system-collections-generic-error
		private static readonly FieldInfo vhPositions =
			typeof(VertexHelper).GetField("m_Positions", BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance);
		#endregion /Property

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<Vector3> GetPositions(this VertexHelper vh) {
			// The list object the helper holds is returned, so edits change its vertices; the
			// result is null if the value is not a List<Vector3>.
			return vhPositions.GetValue(vh) as List<Vector3>;
		}
	}
}
