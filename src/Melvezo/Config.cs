/*
 * Holds string settings in one string-to-string dictionary and reads them back as bool, int or
 * float. Values come from a ConfigAsset (including the build config under Resources), from a text
 * file of key=value lines, or from direct sets, and each load differs in whether existing keys are
 * replaced. Getters without a default throw when a key is missing, while those with a default fall
 * back to it. Parsing uses int.Parse and float.Parse, so a malformed value throws. Settings whose
 * key contains a dot can be pushed to the watcher's dev variables.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class Config
	{
		public const string BUILD_CONFIG_PATH = "Assets/Resources/SUF/BuildConfig.asset";
		/// <summary>
		/// Resource path of the asset at BUILD_CONFIG_PATH, relative to Assets/Resources and
		/// without the extension, as Resources.Load expects.
		/// </summary>
		public const string BUILD_CONFIG_RESOURCE_PATH = "SUF/BuildConfig";

		public Dictionary <string, string> KeyValues = new Dictionary <string, string> ();

		[MethodImpl (MethodImplOptions.NoInlining)]
		public Config ()
		{
		}

		/// <summary>
		/// Is the key set to true in the game's config (GameSystem.Config)?
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static bool IsConfigOn (string key)
		{
			return GameSystem.IsConfigOn (key);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void Add (string key, string value)
		{
			KeyValues.Add (key, value);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool Rename (string key, string newKey)
		{
			return KeyValues.Rename (key, newKey);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool Remove (string key)
		{
			return KeyValues.Remove (key);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool Contain (string key)
		{
			return KeyValues.ContainsKey (key);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool IsBool (string key)
		{
			return KeyValues.GetOrDefault (key).IsBoolString ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public string Get (string key)
		{
			return KeyValues.GetOrDefault (key);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool Set (string key, string value)
		{
			return KeyValues.AddOrUpdate (key, value);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool GetBool (string key)
		{
			var v = KeyValues.GetOrDefault (key);

			if (v == null)	throw new Exception ("No Such Key: " + key);

			return v.IsBoolTrueString ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public int GetInt (string key)
		{
			var v = KeyValues.GetOrDefault (key);

			if (v == null)	throw new Exception ("No Such Key: " + key);

			return int.Parse (v);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public float GetFloat (string key)
		{
			var v = KeyValues.GetOrDefault (key);

			if (v == null)	throw new Exception ("No Such Key: " + key);

			return float.Parse (v);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool GetBool (string key, bool defaultValue)
		{
			var v = KeyValues.GetOrDefault (key);

			// Only the exact strings "True" and "true" count as true. A missing key yields
			// defaultValue, and any other value, such as "1" or "TRUE", yields false.
			if (v == "True" || v == "true")		return true;
			if (v == null)		return defaultValue;

			return false;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public int GetInt (string key, int defaultValue)
		{
			var v = KeyValues.GetOrDefault (key);

			if (v == null)		return defaultValue;

			return int.Parse (v);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public float GetFloat (string key, float defaultValue)
		{
			var v = KeyValues.GetOrDefault (key);

			if (v == null)		return defaultValue;

			return float.Parse (v);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void MergeTo (Config config, bool overwrite = true)
		{
			foreach (var p in KeyValues)
			{
				// With overwrite, every entry replaces the target's value; without it, keys the
				// target already has are kept and only new keys are copied.
				if (overwrite)		config.KeyValues.AddOrUpdate (p.Key, p.Value);
				else
				{
					if (config.KeyValues.ContainsKey (p.Key))		continue;

					config.KeyValues.Add (p.Key, p.Value);
				}
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void Load (ConfigAsset asset, bool overwrite = false)
		{
			if (asset == null)		return;

			for (var i = 0; i < asset.KeyValues.Count; i++)
			{
				var kv = asset.KeyValues [i];

				// overwrite forces every entry in; otherwise each entry's Overload flag decides
				// between replacing and adding only when the key is absent.
				if (overwrite)
				{
					KeyValues.AddOrUpdate (kv.Key, kv.Value);
					continue;
				}

				if (kv.Overload)		KeyValues.AddOrUpdate (kv.Key, kv.Value);
				else					KeyValues.TryAdd (kv.Key, kv.Value);
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void Clear ()
		{
			KeyValues.Clear ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void Dump ()
		{
			var sb = new StringBuilder ();

			sb.AppendLine (GetType().Name + ".Dump():");

			foreach (var p in KeyValues)		sb.AppendLine (p.Key + " / " + p.Value);

			Debug.Log (sb.ToString ());
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool SetBool (string key, bool value)
		{
			return KeyValues.AddOrUpdate (key, value ? "True" : "False");
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool ToggleBool (string key)
		{
			// Throws through GetBool when the key is missing, so nothing is written.
			var b = !GetBool (key);

			KeyValues.AddOrUpdate (key, b ? "True" : "False");
			return b;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool ToggleBool (string key, bool defaultValue)
		{
			// With a missing key and defaultValue false, GetBool returns false, so the key is
			// stored as "True" and true is returned.
			var b = !GetBool (key, defaultValue);

			KeyValues.AddOrUpdate (key, b ? "True" : "False");
			return b;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void ApplyToDevVariable ()
		{
			foreach (var p in KeyValues)
			{
				var k	= p.Key;

				// Only keys containing a dot are forwarded: "a.b" is edited in the watcher, while
				// "debug" is skipped.
				if (k.IndexOf ('.') < 0)		continue;

				GameSystem.Watcher.EditVariable (k, p.Value);
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void LoadBuiltInConfig ()
		{

		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void LoadBuildConfig ()
		{
			var asset = Resources.Load <ConfigAsset> (BUILD_CONFIG_RESOURCE_PATH);

			if (asset == null)		return;

			// overwrite stays false here, so entries not flagged Overload leave keys that are
			// already set.
			Load (asset);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool LoadFileConfig (string path, bool overwrite = true)
		{
			// The file path is resolved against the folder above Application.dataPath.
			path	= UnityPath.PlatformCombine (Application.dataPath + "/..", path);

			// A null result means the file could not be read, which is the only case that returns
			// false.
			var lines	= FileEx.ReadAllLines (path);

			if (lines == null)
			{
				Debug.LogError ("Config.LoadFileConfig(): No file found: " + path);
				return false;
			}

			for (var i = 0; i < lines.Length; ++i)
			{
				var l	= lines[i];
				string k, v;

				// Skip if empty line or comment line
				if (l.IsNullOrEmpty ())		continue;
				if (l [0]	== '#')			continue;

				// The first '=' splits the line, so in "a=b=c" the split falls after "a". sp is -1
				// when there is no '=' and 0 when the line starts with one, and both are rejected.
				var sp	= l.IndexOf ('=');

				if (sp		<= 0)
				{
					Debug.LogError ("Config.LoadFileConfig(): Invalid Line: " + i + " / " + l);
					continue;
				}

				l.Slice (sp, out k, out v);

				k	= k.Trim ();
				v	= v.Trim ();

				// A key of only spaces, such as " =x", is empty after trimming and rejected.
				if (k.IsNullOrEmpty ())
				{
					Debug.LogError ("Config.LoadFileConfig(): Invalid Line: " + i + " / " + l);
					continue;
				}

				if (overwrite)	KeyValues.AddOrUpdate (k, v);
				else			KeyValues.TryAdd (k, v);
			}

			return true;
		}

		/// <summary>
		/// Reading returns whatever GetOrDefault gives for a missing key, while writing adds or
		/// replaces the entry.
		/// </summary>
		public string this [string key]
		{
			[MethodImpl (MethodImplOptions.NoInlining)]
			get		{	return KeyValues.GetOrDefault (key);			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			set		{	KeyValues.AddOrUpdate (key, value);				}
		}
	}
}
