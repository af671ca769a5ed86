/*
 * Holds one world map stage's transforms, detail object, canvas and camera offset; IsDetail tells
 * whether both detail references are set.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ZenviRen.Worldmap
{
	public partial class WorldmapProp
	{
		public Transform Transform;
		public string StageName;
		public GameObject Detail;
		public Transform DetailTransform;
		public Canvas Layer;
		public Vector3 CameraOffset;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetOffest(Vector3 offset)
		{
			CameraOffset = offset;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsDetail()
		{
			// Unity's overloaded equality also treats destroyed objects as null, so a destroyed
			// detail reports false.
			return null != Detail && null != DetailTransform;
		}
	}
}
