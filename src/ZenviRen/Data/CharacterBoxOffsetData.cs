/*
 * Stores a character's figure placement for a large and a small box: two positions, a background
 * color and separate X and Y scales. It is built either with unit scales or from live Unity
 * values. Json.NET fills its private setters through the JsonProperty marks.
 */
using System.ComponentModel;
using EvtaRel.Data;
using Melvezo;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
	/// <summary>
	/// 캐릭터 오프셋 저장 데이터
	/// </summary>
	public class CharacterBoxOffsetData
	{
		/// <summary>
		/// 데이터가 없는 카드의 기본값: 크기 1, 나머지는 비어 있다.
		/// </summary>
		[JsonConstructor]
		public CharacterBoxOffsetData(string name)
		{
			// Json.NET reads through this constructor, passing the name. The scales start at 1
			// until JSON overwrites them.
			Name = name;
			CharacterLargeScaleX = 1f;
			CharacterLargeScaleY = 1f;
			CharacterSmallScaleX = 1f;
			CharacterSmallScaleY = 1f;
		}

		/// <summary>
		/// 화면에 놓인 그대로 저장할 때: 두 위치, 배경색, 두 크기 (z는 버린다).
		/// </summary>
		public CharacterBoxOffsetData(string name, UnityEngine.Vector2 figurePositionLarge, UnityEngine.Vector2 figurePositionSmall, UnityEngine.Color backgroundColor,
			UnityEngine.Vector3 largeScale, UnityEngine.Vector3 smallScale)
		{
			Name = name;
			// Only x and y are copied. The Vector3 scales below likewise lose z.
			FigurePositionLarge = new SerializableVector2(figurePositionLarge.x, figurePositionLarge.y);
			FigurePositionSmall = new SerializableVector2(figurePositionSmall.x, figurePositionSmall.y);
			BackgroundColor = new SerializableColor { r = backgroundColor.r, g = backgroundColor.g, b = backgroundColor.b, a = backgroundColor.a };
			CharacterLargeScaleX = largeScale.x;
			CharacterLargeScaleY = largeScale.y;
			CharacterSmallScaleX = smallScale.x;
			CharacterSmallScaleY = smallScale.y;
		}

		[JsonProperty]
		public string Name { get; private set; }
		[JsonProperty]
		public SerializableVector2 FigurePositionLarge { get; private set; }
		[JsonProperty]
		public SerializableVector2 FigurePositionSmall { get; private set; }
		[JsonProperty]
		public SerializableColor BackgroundColor { get; private set; }
		/// <summary>
		/// With Populate, a scale missing from the JSON gets its 1f DefaultValue instead of 0. All
		/// four scales carry this same pair.
		/// </summary>
		[DefaultValue(1f), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		public float CharacterLargeScaleX { get; private set; }
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(1f)]
		public float CharacterLargeScaleY { get; private set; }
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(1f)]
		public float CharacterSmallScaleX { get; private set; }
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
		[DefaultValue(1f)]
		public float CharacterSmallScaleY { get; private set; }
		/// <summary>
		/// These are built on each access from the stored floats and are left out of JSON, so only
		/// the four floats persist.
		/// </summary>
		[JsonIgnore]
		public PointF CharacterLargeScale => new PointF(CharacterLargeScaleX, CharacterLargeScaleY);
		[JsonIgnore]
		public PointF CharacterSmallScale => new PointF(CharacterSmallScaleX, CharacterSmallScaleY);
	}
}
