using IxmeZa;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public partial class CardViewImageCache
{
	public partial class Slot
	{
		/// <summary>
		/// The image in memory; weak, so unused images can be collected and are read again from disk.
		/// </summary>
		[JsonIgnore]
		public WeakReference<Texture2D> Texture;
	}

	/// <summary>
	/// Images drawn since the last save, by slot name; SaveTextures writes them out.
	/// </summary>
	[JsonIgnore]
	private readonly Dictionary<string, Texture2D> dirtyTextures = new Dictionary<string, Texture2D>();
}
