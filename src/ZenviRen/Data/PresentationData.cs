/*
 * Keeps presentation settings for several areas in one object read from a JSON asset, and a
 * repository that loads and writes that object. Load goes through BundleResources.LoadJson and
 * swaps a null result for an empty PresentationData. Init then gives every property that is still
 * null a default-constructed instance, so each section can be read without null checks. Save
 * writes the current Data as indented JSON, leaving nulls out and using ColorJsonConverter.
 */
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using IxmeZa;
using Melvezo;
namespace ZenviRen.Data
{
	public class PresentationData
	{
		[JsonProperty]
		public CharacterPresentationData Character { get; private set; }
		[JsonProperty]
		public LeaderBattlefieldPresentationData Leader { get; private set; }
		[JsonProperty]
		public PlayerHandPresentationData PlayerHand { get; private set; }
		[JsonProperty]
		public AllOutAttackPresentationData AllOutAttack { get; private set; }
		[JsonProperty]
		public GyroscopePresentationData Gyroscope { get; private set; }
		[JsonProperty]
		public RandomBoxGetPresentationData RandomBoxGet { get; private set; }
		[JsonProperty]
		public CommonPresentationData Common { get; private set; }
		[JsonProperty]
		public BattlefieldRadarPresentationData BattlefieldRadar { get; private set; }

		[JsonProperty]
		public CardGetPresentationData CardGetData { get; private set; }

		[JsonProperty]
		public ComicsPresentationData ComicsPresentationData { get; private set; }

		[JsonProperty]
		public ProjectileData ProjectileData { get; private set; }

		public PresentationData()
		{
			// The property list is cached in the constructor, which Json.NET also runs when it
			// deserializes, so Init works on loaded instances as well as new ones.
			properties = new List<PropertyInfo>(GetType().GetProperties());
		}

		/// <summary>
		/// Returns true whenever at least one property exists, whether or not any of them was null.
		/// Activator.CreateInstance needs a parameterless constructor on each property type, or it
		/// throws.
		/// </summary>
		public bool Init()
		{
			var result = false;

			foreach (var property in properties)
			{
				var data = property.GetValue(this, null);

				if (data == null)
				{
					var type = property.PropertyType;
					data = System.Activator.CreateInstance(type);
					property.SetValue(this, System.Convert.ChangeType(data, type), null);
				}

				result = true;
			}

			return result;
		}

		private List<PropertyInfo> properties;
	}

	public class PresentationDataRepository
	{
		public PresentationData Data { get; private set; }

		public bool Load(bool force = false)
		{
			// Reloads only when forced or when nothing is loaded yet. Otherwise it returns false
			// and leaves the current Data as it is.
			if (force || Data == null)
			{
				Data = IxmeZa.BundleResources.LoadJson<PresentationData>(dataResourcePath);
			}
			else
			{
				return false;
			}

			// A missing or unreadable asset gives null, which is replaced here so that Data is
			// never null after a load attempt.
			Data = (Data == null) ? new PresentationData() : Data;
			return Data.Init();
		}

		public void Save()
		{
			JsonSerializerSettings settings = new JsonSerializerSettings();
			settings.Formatting = Formatting.Indented;
			// Sections that are null are left out of the file, and Init recreates them on the next
			// Load.
			settings.NullValueHandling = NullValueHandling.Ignore;
			settings.Converters.Add(new ColorJsonConverter());
			var text = JsonConvert.SerializeObject(Data, settings);
			ResourcesEx.SaveTextFile(dataHddPath, text);
		}

		/// <summary>
		/// Load reads the bundle path while Save writes under Assets/Resources, so the two paths
		/// differ.
		/// </summary>
		private readonly string dataResourcePath = "Assets/Data/Presentation.json";
		private readonly string dataHddPath = "Assets/Resources/Data/Presentation.json";
	}
}
