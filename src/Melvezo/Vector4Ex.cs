/*
 * Builds a Unity Vector4 from a Vector3's x, y and z plus a separately supplied w component.
 */
namespace Melvezo
{
	using global::System;
using global::System.Collections.Generic;
using global::System.Runtime.CompilerServices;
using global::UnityEngine;

	public static class Vector4Ex
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector4 FromVector3(Vector3 vec, float w)
		{
			return new Vector4(vec.x, vec.y, vec.z, w);
		}
	}
}
