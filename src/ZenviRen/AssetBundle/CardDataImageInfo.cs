/*
 * Tracks whether card images use Low or High resolution, and the scale factor for each. The static
 * CardDataImageInfo wraps one registered CardDataImageInfoInstance, which Initialize creates and
 * Destroy releases. While no instance exists, it reports Low and scale 1. The instance starts with
 * default scales and overrides them from a JSON asset when play starts. It picks High only when
 * the module reports HQ ready and the UseHQTexture setting is on. Setting changes switch the
 * resolution and dispatch CardDataImageResolutionChangedMessage, while Refresh recomputes without
 * dispatching.
 */
using System.Collections.Generic;
using Melvezo;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.AssetBundle
{
	public class CardDataImageResolutionChangedMessage : MessageBase
	{
		
	}
	
	public static class CardDataImageResolutionExt
	{
		/// <summary>
		/// Goes through the static wrapper, so it yields 1 whenever no instance has been
		/// initialized.
		/// </summary>
		public static float ResolutionScale(this CardDataImageResolution imageRes)
		{
			return CardDataImageInfo.GetScale(imageRes);
		}
	}

	public static class CardDataImageInfo
	{
		public static CardDataImageResolution CurrentImageResolution => (imageInfo == null) ? CardDataImageResolution.Low : imageInfo.CurrentImageResolution;

		private static CardDataImageInfoInstance imageInfo = null;

		public static void Initialize(AssetBundleModule module)
		{
			// Repeated calls keep the first instance and the module it was created with.
			if (imageInfo == null)
			{
				imageInfo = new CardDataImageInfoInstance(module);
				GameSystem.RegisterObject(imageInfo);
			}
		}

		public static void Destroy()
		{
			if (imageInfo != null)
			{
				GameSystem.UnregisterObject(imageInfo);
			}
			// Cleared even when nothing was registered, so the next Initialize always builds a
			// fresh instance.
			imageInfo = null;
		}
		
		public static void LoadData()
		{
			if (imageInfo != null)
			{
				imageInfo.LoadData();
			}
		}

		public static void Refresh()
		{
			if (imageInfo != null)
			{
				imageInfo.Refresh();
			}
		}

		public static float GetCurrentCardImageScale()
		{
			// Without an instance this returns 1, although CurrentImageResolution then reports
			// Low, whose default scale is 0.5.
			return (imageInfo == null) ? 1f : imageInfo.GetCurrentCardImageScale();
		}

		public static float GetScale(CardDataImageResolution resolution)
		{
			return (imageInfo == null) ? 1f : imageInfo.GetScale(resolution);
		}
	}
	
	public class CardDataImageInfoInstance
	{
		public CardDataImageResolution CurrentImageResolution
		{
			get;
			private set;
		}

		public Dictionary<CardDataImageResolution, float> CardImageScales
		{
			get;
			private set;
		}

		/// <summary>
		/// Built with the parameterless constructor, so it has the default scales and no module.
		/// </summary>
		public static CardDataImageInfoInstance DummyInfo = new CardDataImageInfoInstance();

		private bool isHQEnabled = false;

		private static string dataAssetPath = "Data/CardDataImageScaleData";

		private AssetBundleModule assetBundleModule = null;

		private static CardDataImageInfoInstance instance = null;


		public CardDataImageInfoInstance()
		{
			SetDefaultScales();
		}

		/// <summary>
		/// The instance that follows the module's HQ readiness and the graphics setting.
		/// </summary>
		public CardDataImageInfoInstance(AssetBundleModule module) : this()
		{
			assetBundleModule = module;
			instance = this;
		}

		private void SetDefaultScales()
		{
			CardImageScales = new Dictionary<CardDataImageResolution, float>();
			// Defaults kept until LoadData overrides them: Low 0.5, High 1.
			CardImageScales[CardDataImageResolution.Low] = 0.5f;
			CardImageScales[CardDataImageResolution.High] = 1f;
		}

		public void LoadData()
		{
			Dictionary<CardDataImageResolution, float> loadedScales = IxmeZa.BundleResources.LoadJson<Dictionary<CardDataImageResolution, float>>(dataAssetPath);
			// Loaded entries overwrite matching keys, and resolutions absent from the JSON keep
			// their current scale. A null result changes nothing and falls through to the log
			// line, which the return below skips on success.
			if (loadedScales != null)
			{
				using (Dictionary<CardDataImageResolution, float>.Enumerator enumerator = loadedScales.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KeyValuePair<CardDataImageResolution, float> keyValuePair = enumerator.Current;
						CardImageScales[keyValuePair.Key] = keyValuePair.Value;
					}
					return;
				}
			}
			global::UnityEngine.Debug.Log(dataAssetPath + " failed to load");
		}

		public float GetScale(CardDataImageResolution resolution)
		{
			// Low and High always have entries from the defaults, so lookups for them succeed.
			return CardImageScales[resolution];
		}

		public float GetCurrentCardImageScale()
		{
			return CardImageScales[CurrentImageResolution];
		}

		public void Refresh()
		{
			// Reads the module, so this needs the module constructor. For example, HQ ready with
			// UseHQTexture off gives Low, and both true gives High.
			isHQEnabled = (assetBundleModule.IsHQReady && GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.UseHQTexture).GetValueBool());
			CurrentImageResolution = ((!isHQEnabled) ? CardDataImageResolution.Low : CardDataImageResolution.High);
		}

		[Handler]
		private void OnMessage(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg)
		{
			if (msg.ConfigType != GraphicsConfigModule.ConfigType.UseHQTexture)
			{
				return;
			}
			// While HQ bundles are not ready the setting counts as off, so switching it on then
			// keeps Low and sends no message.
			bool useHQ = (assetBundleModule.IsHQReady ? msg.ConfigValue.GetValueBool() : false);
			// Only a change in the effective value updates the resolution and notifies listeners.
			if (useHQ != isHQEnabled)
			{
				isHQEnabled = useHQ;
				CurrentImageResolution = ((!isHQEnabled) ? CardDataImageResolution.Low : CardDataImageResolution.High);
				// The message is dispatched after the resolution changes, so handlers read the new
				// value.
				new CardDataImageResolutionChangedMessage().Dispatch();
				global::UnityEngine.Debug.Log("Current Card Data Image Resolution : " + CurrentImageResolution);
			}
		}

		[Handler]
		private void OnMessage(AssetBundleModule.StartPlayMessage msg)
		{
			// Reloads scales from the JSON asset each time this message arrives.
			LoadData();
		}
	}
}
