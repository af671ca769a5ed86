using UnityEngine;

namespace ZenviRen.Cutscene
{
	public partial class PageShadow
	{
		/// <summary>
		/// The shadow's meshed object, made by Generate.
		/// </summary>
		public GameObject gameObject { get; private set; }
	}
}
