/*
 * Describes an effect prefab for a trigger: its resource path, placement, effect kind and optional
 * colors. The JSON constructor turns enum names into values leniently instead of throwing.
 * SetDefaultColor loads the prefab, instantiates a temporary copy, and fills either ColorSetName
 * from a ColorSelector or ColorVariation from particle start colors, then destroys the copy.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Presentation;
using Melvezo;
using IxmeZa;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ZenviRen.Data
{
    public class TriggerPrefab
    {
        [JsonConstructor]
        public TriggerPrefab(string prefab, string effectLocation, string effectType, bool useColorVariation,
            Dictionary<string, Color> colorVariation, [CanBeNull] string colorStatusName)
        {
            Prefab = prefab;
            // A null or unknown name falls back to WorldPosition; Enum.IsDefined on a string is
            // case-sensitive, so a differently cased name also falls back.
            EffectLocation = effectLocation == null || !Enum.IsDefined(typeof(EffectPosition), effectLocation)
                ? EffectPosition.WorldPosition
                : (EffectPosition)Enum.Parse(typeof(EffectPosition), effectLocation);

            // Missing and unknown differ: null or empty gives ParticleSystem, while an
            // unrecognized name gives None.
            if (effectType.IsNullOrEmpty())
            {
                EffectType = EffectType.ParticleSystem;
            }
            else
            {
                EffectType = !Enum.IsDefined(typeof(EffectType), effectType)
                    ? EffectType.None
                    : (EffectType)Enum.Parse(typeof(EffectType), effectType);
            }

            UseColorVariation = useColorVariation;
            // The dictionary is stored as given and may be null.
            ColorVariation = colorVariation;
            ColorSetName = colorStatusName;
        }

        [ResourcePath(typeof(GameObject), ".prefab")]
        [JsonProperty]
        public string Prefab { get; private set; }

        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public EffectPosition EffectLocation { get; private set; }

        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public EffectType EffectType { get; private set; }

        [ToggleGroupBegin(ToggleActive.WhenTrue)]
        [CustomLabel("UseColorVariation")]
        [JsonProperty]
        public bool UseColorVariation { get; private set; }

        [CanBeNull]
        [JsonProperty]
        public string ColorSetName { get; private set; }

        [ToggleGroupEnd]
        [JsonProperty(ItemConverterType = typeof(ColorJsonConverter))]
        public Dictionary<string, Color> ColorVariation { get; private set; }

        private void SetDefaultColor()
        {
            var colorsByName = new Dictionary<string, Color>();
            // An empty path skips loading; if nothing loads, the method returns and leaves
            // existing color values unchanged.
            var prefabAsset = string.IsNullOrEmpty(Prefab) ? null : BundleResources.Load<GameObject>(Prefab);

            if (prefabAsset == null)
            {
                return;
            }

            var model = Object.Instantiate(prefabAsset, null);
            var colorSelector = model.GetComponent<ColorSelector>();

            if (colorSelector != null)
            {
                var statusList = colorSelector.GetStatusList();
                // A ColorSelector takes priority: its first status becomes ColorSetName and
                // ColorVariation is cleared; an empty status list stores a message string instead.
                ColorSetName = statusList.Count == 0 ? "컬러선택기가 붙어있지만 Status가 없습니다." : statusList[0];
                ColorVariation = null;
            }
            else
            {
                var psArray = model.GetComponentsInChildren<ParticleSystem>();

                for (var i = 0; i < psArray.Length; ++i)
                {
                    var ps = psArray[i];

                    // Instantiated children can carry "(Clone)", so "Spark(Clone)" becomes key
                    // "Spark"; duplicate names overwrite, leaving the last one.
                    var name = ps.name.Contains("(Clone)") ? ps.name.Replace("(Clone)", string.Empty) : ps.name;

                    // colorMax is stored under the name and colorMin under name + "_MIN", but only
                    // when colorMin is not Color.clear (0,0,0,0).
                    colorsByName[name] = ps.main.startColor.colorMax;

                    if (ps.main.startColor.colorMin != Color.clear)
                    {
                        colorsByName[name + "_MIN"] = ps.main.startColor.colorMin;
                    }
                }


                ColorSetName = null;
                ColorVariation = colorsByName;
            }

            // Destroy only works in play mode, so edit mode uses DestroyImmediate to remove the
            // temporary instance.
            if (Application.isPlaying)
            {
                Object.Destroy(model);
            }
            else
            {
                Object.DestroyImmediate(model);
            }
        }
    }
}
