/*
 * Holds card view layout data that Json.NET reads and writes: per-view offsets, scales and effect
 * layers, a face position, and a container that groups them. Each type keeps its points as
 * separate float properties for JSON and rebuilds PointF values on read. Private setters are
 * filled either by Json.NET through JsonProperty or by the constructors, so the data cannot be
 * changed after creation except for isComplete and Hash.
 */
using ZenviRen.Data;
using Melvezo;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Data
{
    public class CardViewFxData
    {
        /// <summary>
        /// StringEnumConverter writes the enum by member name instead of its number, so the JSON
        /// text stays valid only while those names exist.
        /// </summary>
        [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
        public BlendMode BlendMode { get; private set; }
        [JsonProperty]
        public float OffsetX { get; private set; }
        [JsonProperty]
        public float OffsetY { get; private set; }
        [JsonProperty]
        public float ScaleX { get; private set; }
        [JsonProperty]
        public float ScaleY { get; private set; }
        /// <summary>
        /// A new PointF is built from the two stored floats on every read, and JsonIgnore keeps the
        /// point itself out of the JSON so only its components are saved.
        /// </summary>
        [JsonIgnore]
        public PointF Offset => new PointF(OffsetX, OffsetY);
        [JsonIgnore]
        public PointF Scale => new PointF(ScaleX, ScaleY);
        [JsonProperty]
        public float Displacement { get; private set; }
        [JsonProperty]
        public bool IsAttached { get; private set; }
        [JsonProperty]
        public string Path { get; private set; }

        /// <summary>
        /// Parameterless constructor for deserialization.
        /// </summary>
        public CardViewFxData()
        {
        }

        /// <summary>
        /// Each PointF argument is split into its x and y components, which are the values that get
        /// serialized.
        /// </summary>
        public CardViewFxData(string path, BlendMode blendMode, PointF offset, PointF scale, float displacement, bool isAttached)
        {
            Path = path;
            BlendMode = blendMode;
            OffsetX = offset.x;
            OffsetY = offset.y;
            ScaleX = scale.x;
            ScaleY = scale.y;
            Displacement = displacement;
            IsAttached = isAttached;
        }
    }

    public class CardViewData
    {
        [JsonProperty]
        public string Key { get; private set; }
        [JsonProperty]
        public string Name { get; private set; }
        [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
        public CardViewType Type { get; private set; }
        [JsonProperty]
        public float CharacterOffsetX { get; private set; }
        [JsonProperty]
        public float CharacterOffsetY { get; private set; }
        /// <summary>
        /// When these values come from JSON, any field the JSON omits keeps the float default of 0,
        /// so a missing scale reads as 0 and not as the 1 that the name-and-type constructor sets.
        /// </summary>
        [JsonProperty]
        public float CharacterScaleX { get; private set; }
        [JsonProperty]
        public float CharacterScaleY { get; private set; }
        [JsonProperty]
        public float BackgroundOffsetX { get; private set; }
        [JsonProperty]
        public float BackgroundOffsetY { get; private set; }
        [JsonProperty]
        public float BackgroundScaleX { get; private set; }
        [JsonProperty]
        public float BackgroundScaleY { get; private set; }
        [JsonIgnore]
        public PointF CharacterOffset => new PointF(CharacterOffsetX, CharacterOffsetY);
        [JsonIgnore]
        public PointF CharacterScale => new PointF(CharacterScaleX, CharacterScaleY);
        [JsonIgnore]
        public PointF BackgroundOffset => new PointF(BackgroundOffsetX, BackgroundOffsetY);
        [JsonIgnore]
        public PointF BackgroundScale => new PointF(BackgroundScaleX, BackgroundScaleY);
        [JsonProperty]
        public CardViewFxData[] Fx { get; private set; }
        /// <summary>
        /// This is the only serialized property with a public setter, so its value can change after
        /// loading and is written back on the next save.
        /// </summary>
        [JsonProperty]
        public bool isComplete { get; set; }
        /// <summary>
        /// Returns 0 when Fx is null, which is the case for views made by the name-and-type
        /// constructor because it passes null for fx.
        /// </summary>
        [JsonIgnore]
        public int FxCount => Fx != null ? Fx.Length : 0;
        /// <summary>
        /// Hash is not serialized, so it is 0 after deserialization until code sets it.
        /// </summary>
        [JsonIgnore]
        public int Hash { get; set; }

        /// <summary>
        /// Parameterless constructor for deserialization.
        /// </summary>
        public CardViewData()
        {
        }

        /// <summary>
        /// The layout of a view that has no data: no offset, scale 1, no effects.
        /// </summary>
        public CardViewData(string name, CardViewType type)
            : this(name, type, PointF.Zero, new PointF(1, 1), PointF.Zero, new PointF(1, 1), null)
        {
        }

        public CardViewData(string name, CardViewType type, PointF characterOffset, PointF characterScale,
            PointF backgroundOffset, PointF backgroundScale, CardViewFxData[] fx)
        {
            // Key is derived from the name and type arguments through GetKey, so it matches the
            // Name and Type set on the following lines.
            Key = GetKey(name, type);
            Name = name;
            Type = type;
            CharacterOffsetX = characterOffset.x;
            CharacterOffsetY = characterOffset.y;
            CharacterScaleX = characterScale.x;
            CharacterScaleY = characterScale.y;
            BackgroundOffsetX = backgroundOffset.x;
            BackgroundOffsetY = backgroundOffset.y;
            BackgroundScaleX = backgroundScale.x;
            BackgroundScaleY = backgroundScale.y;
            Fx = fx;
        }

        public static string GetKey(string name, CardViewType type)
        {
            // For a name "Hero", the key is "Hero" followed by a space and the enum member's name
            // in parentheses, because string.Format calls ToString on the enum.
            return string.Format("{0} ({1})", name, type);
        }
    }

    public class CardViewFaceData
    {
        [JsonProperty]
        public string Name { get; private set; }
        [JsonProperty]
        public float FacePositionX { get; private set; }
        [JsonProperty]
        public float FacePositionY { get; private set; }
        [JsonIgnore]
        public PointF FacePosition => new PointF(FacePositionX, FacePositionY);

        /// <summary>
        /// Parameterless constructor for deserialization.
        /// </summary>
        public CardViewFaceData()
        {
        }

        /// <summary>
        /// Places the face at the origin (0, 0).
        /// </summary>
        public CardViewFaceData(string name) : this(name, PointF.Zero)
        {
        }

        public CardViewFaceData(string name, PointF facePosition)
        {
            Name = name;
            FacePositionX = facePosition.x;
            FacePositionY = facePosition.y;
        }
    }

    public class CardViewDataContainer
    {
        /// <summary>
        /// Keys are plain strings, and nothing in this class checks that they equal the Key of the
        /// CardViewData they map to.
        /// </summary>
        [JsonProperty]
        public System.Collections.Generic.Dictionary<string, CardViewData> CardViewDataSet { get; private set; }
        [JsonProperty]
        public CardViewFaceData Face { get; private set; }
        [JsonProperty]
        public CharacterBoxOffsetData CharacterBoxOffset { get; private set; }
        [JsonProperty]
        public BattleLineAttackOffsetData BattleLineAttackOffset { get; private set; }

        /// <summary>
        /// Leaves every property null, which is also how Json.NET starts before it fills the
        /// properties from JSON.
        /// </summary>
        public CardViewDataContainer()
        {
        }

        public CardViewDataContainer(System.Collections.Generic.Dictionary<string, CardViewData> viewDataSet,
            CardViewFaceData face, CharacterBoxOffsetData characterBoxOffset,
            BattleLineAttackOffsetData battleLineAttackOffset)
        {
            // The dictionary reference is stored as given, so later changes the caller makes to
            // that dictionary are visible through CardViewDataSet.
            CardViewDataSet = viewDataSet;
            Face = face;
            CharacterBoxOffset = characterBoxOffset;
            BattleLineAttackOffset = battleLineAttackOffset;
        }
    }
}
