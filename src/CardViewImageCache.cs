/*
 * Keeps a named on-disk cache of rendered card images. It stores a JSON index of slots, each
 * recording the version, hashes, size and resolution its image was rendered with, plus one JPG per
 * slot under the persistent data path. UpdateImage compares those keys, and on a new slot or any
 * change it copies the render texture into a fresh Texture2D and queues it as dirty. Save writes
 * the queued JPGs and then the index. GetImage hands back a still-living texture or reloads the
 * JPG.
 */
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using Newtonsoft.Json;
using ZenviRen.AssetBundle;
using Newtonsoft.Json.Converters;
using System.IO;
using IxmeZa;
using UnityEngine;
using System.Runtime.InteropServices;
using Debug = UnityEngine.Debug;

public partial class CardViewImageCache
{
	public partial class Slot
	{
		[JsonProperty]
		public string Name;
		[JsonProperty]
		public string Version;
		[JsonProperty]
		public int Index;
		[JsonProperty]
		public int DataHash;
		[JsonProperty]
		public int DataTranslateHash;
		[JsonProperty]
		public int ViewHash;
		[JsonProperty]
		public PointI SizeHash;
		[JsonProperty]
		[JsonConverter(typeof(StringEnumConverter))]
		public CardDataImageResolution RenderResolution;
	}

	/// <summary>
	/// New caches start at 2; Load discards any index that deserializes with Version 1.
	/// </summary>
	[JsonProperty]
	public int Version { get; private set; } = 2;
	[JsonProperty]
	public string Name { get; private set; }
	[JsonProperty]
	public PointI ImageSize { get; private set; }

	/// <summary>
	/// Keyed by card name; Index is the slot count at insertion, so the first slot gets 0.
	/// </summary>
	[JsonProperty]
	private Dictionary<string, Slot> slots;

	[JsonIgnore]
	public bool IsDirty => dirtyTextures.Count > 0;

	/// <summary>
	/// Setting Version here lets a cache built by Init pass Load's version check.
	/// </summary>
	public void Init(string name, PointI imageSize, PointI margin)
	{
		Version = 2;
		Name = name;
		ImageSize = imageSize;
	}

	public static CardViewImageCache Load(string name)
	{
		var path = PathEx.Combine(Application.persistentDataPath, $"CardViewImageCache/{name}/data.json");

		if (File.Exists(path) is false)
			return null;

		var serializedData = FileEx.ReadAllText(path);
		if (serializedData.IsNullOrEmpty())
			return null;

		var cache = JsonConvert.DeserializeObject<CardViewImageCache>(serializedData);
		// A version 1 cache is deleted with its whole folder and reported as absent, so the caller
		// rebuilds it.
		if (cache.Version is 1) {
			PathEx.DeleteDirectory(PathEx.Combine(Application.persistentDataPath, $"CardViewImageCache/{name}"));
			return null;
		}
		return cache;
	}

	public void Save()
	{
		if (IsDirty is false)
			return;

		try {
			var cacheDirPath = PathEx.Combine(Application.persistentDataPath, $"CardViewImageCache/{Name}");
			var path = PathEx.Combine(Application.persistentDataPath, $"CardViewImageCache/{Name}/data.json");
			var serializedData = JsonConvert.SerializeObject(this);

			// The index is written only after the JPGs, so an IOException while writing images
			// leaves the previous data.json untouched.
			PathEx.AssureDirectory(cacheDirPath);
			SaveTextures();
			File.WriteAllText(path, serializedData);

			Debug.Log("Cache saved... " + path);
		} catch (System.IO.IOException e) {
			// The low 16 bits of the HRESULT hold the Win32 error; 0x27 and 0x70 are the disk-full
			// codes, which skip the save, while other IO errors are rethrown.
			var errorCode = Marshal.GetHRForException(e) & 65535;

			if (errorCode is 0x27 or 0x70)
				Debug.Log($"Not enough disk space, Don't save cache.");
			else
				throw e;
		}
	}

	public bool UpdateImage(string name, string version, int dataHash, int dataTranslateHash, int viewHash, CardDataImageResolution renderResolution, PointI sizeHash, RenderTexture texture)
	{
		if (slots.TryGetValue(name, out var slot) is false) {
			slot = new Slot() {
				Name = name,
				Version = version,
				Index = slots.Count,
				DataHash = dataHash,
				DataTranslateHash = dataTranslateHash,
				ViewHash = viewHash,
				SizeHash = sizeHash,
				RenderResolution = renderResolution,
			};
			slots.Add(name, slot);
			DrawTexture(slot, texture);
			return true;
		}

		// Identical keys with the same resolution mean no redraw and false; identical keys at
		// another resolution still fall through and redraw.
		if (slot.Version == version &&
			slot.DataHash == dataHash &&
			slot.DataTranslateHash == dataTranslateHash &&
			slot.ViewHash == viewHash &&
			slot.SizeHash == sizeHash) {

			if (slot.RenderResolution == renderResolution)
				return false;
		}

		DrawTexture(slot, texture);
		slot.Version = version;
		slot.DataHash = dataHash;
		slot.DataTranslateHash = dataTranslateHash;
		slot.ViewHash = viewHash;
		slot.SizeHash = sizeHash;
		slot.RenderResolution = renderResolution;

		return true;
	}

	public bool GetImage(string name, out Texture2D texture)
	{
		if (slots.TryGetValue(name, out var slot) is false) {
			texture = null;
			return false;
		}

		// The slot holds only a weak reference, so a collected texture is rebuilt from its JPG,
		// which may yield null if the file is gone.
		if (slot.Texture is null || slot.Texture.IsAlive is false)
			texture = LoadTexture(slot);
		else
			texture = slot.Texture.Target;
		return true;
	}

	public bool ExistImage(string name, string version, int dataHash, int dataTranslateHash, int viewHash, PointI sizeHash)
	{
		if (slots.TryGetValue(name, out var slot)) {
			// Resolution is not compared, and an image drawn but not yet saved counts only if an
			// older JPG exists.
			bool checkSize = slot.SizeHash == sizeHash;

			if (slot.Version == version &&
				slot.DataHash == dataHash &&
				slot.DataTranslateHash == dataTranslateHash &&
				slot.ViewHash == viewHash &&
				checkSize) {

				var path = PathEx.Combine(Application.persistentDataPath, $"CardViewImageCache/{Name}/{slot.Name}.jpg");
				return File.Exists(path);
			}
		}

		return false;
	}

	public bool IsHigherOrEqualResolutionTo(string name, CardDataImageResolution imageResolution)
	{
		// Relies on the enum's numeric order; an unknown name gives false.
		return slots.TryGetValue(name, out var slot) &&
			slot.RenderResolution >= imageResolution;
	}

	private Texture2D LoadTexture(Slot slot)
	{
		var path = PathEx.Combine(Application.persistentDataPath, $"CardViewImageCache/{Name}/{slot.Name}.jpg");
		if (File.Exists(path) is false) {
			Debug.LogErrorFormat("Fail load textures... name = {0}, card = {1}", Name, slot.Name);
			return null;
		}

		var bytes = File.ReadAllBytes(path);
		var texture = new Texture2D(ImageSize.X, ImageSize.Y, TextureFormat.RGB24, false, false);
		// Clearing DontUnloadUnusedAsset lets an unused-asset unload free these textures.
		texture.hideFlags = HideFlags.HideAndDontSave & ~HideFlags.DontUnloadUnusedAsset;
		// Passing true drops the CPU-side copy after upload.
		texture.LoadImage(bytes, true);

		slot.Texture = new WeakReference<Texture2D>(texture);
		return texture;
	}

	private void DrawTexture(Slot slot, RenderTexture renderTexture)
	{
		var texture2D = new Texture2D(ImageSize.X, ImageSize.Y, TextureFormat.RGB24, false, false);
		texture2D.hideFlags = HideFlags.HideAndDontSave & ~HideFlags.DontUnloadUnusedAsset;
		slot.Texture = new WeakReference<Texture2D>(texture2D);

		// ReadPixels copies from whichever render texture is active, so it must be set first.
		RenderTexture.active = renderTexture;
		texture2D.ReadPixels(new Rect(0, 0, ImageSize.X, ImageSize.Y), 0, 0);
		texture2D.Apply(false, false);

		// A second draw for the same name before Save replaces the pending texture.
		dirtyTextures.AddOrUpdate(slot.Name, texture2D);
	}

	private void SaveTextures()
	{
		foreach (var item in dirtyTextures) {
			var path = PathEx.Combine(Application.persistentDataPath, $"CardViewImageCache/{Name}/{item.Key}.jpg");
			var texture2D = item.Value;

			try {
				var bytes = texture2D.EncodeToJPG();
				File.WriteAllBytes(path, bytes);
				// Freeing the CPU copy after writing; a texture that is not readable throws and
				// its file is skipped.
				texture2D.Apply(false, true);
			} catch (UnityException) {
				//Texture Not Readable
			}
		}

		// Cleared even when some writes were skipped, so IsDirty turns false.
		dirtyTextures.Clear();
	}
}
