/*
 * Builds Json.NET settings and serializers that carry the project's converters for Unity vectors
 * and quaternions, integer and float points and rects, List2D and BiDictionary. Each call returns
 * a new instance, so a caller can change its copy without affecting others.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Melvezo
{
    public class MelvezoJsonSerializer
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MelvezoJsonSerializer()
        {
        }

        [NotNull]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static JsonSerializerSettings CreateSettings()
        {
            var settings = new JsonSerializerSettings();
            // Json.NET picks the first converter in this list whose CanConvert accepts the type,
            // so the order matters only if two converters accept the same type.
            settings.Converters.Add(new Vector2JsonConverter());
            settings.Converters.Add(new Vector3JsonConverter());
            settings.Converters.Add(new Vector4JsonConverter());
            settings.Converters.Add(new QuaternionJsonConverter());
            settings.Converters.Add(new PointIJsonConverter());
            settings.Converters.Add(new PointFJsonConverter());
            settings.Converters.Add(new RectIJsonConverter());
            settings.Converters.Add(new RectFJsonConverter());
            settings.Converters.Add(new List2DJsonConverter());
            settings.Converters.Add(new BiDictionaryJsonConverter());

            return settings;
        }

        [NotNull]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static JsonSerializer Create()
        {
            return JsonSerializer.Create(CreateSettings());
        }
    }
}
