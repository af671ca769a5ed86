/*
 * Maps synergy names to icon sprite paths from a JSON table and loads the sprites lazily, caching
 * them per display size. Load must run before lookups, because the constructor leaves the table
 * empty. GetSprite and GetAllSynergySprite share the battle-field cache. SaveList rewrites the
 * table from paired name and sprite arrays and writes it back as indented JSON to a file under
 * Assets/Resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Melvezo;
using IxmeZa;
using Newtonsoft.Json;
using Logger = Melvezo.Logger;

namespace ZenviRen.Data
{
    /// <summary>
    /// 시너지 아이콘 데이터
    /// </summary>
    public class SynergyIconDataRepository
    {
        /// <summary>
        /// 자료가 있는 주소
        /// </summary>
        private readonly string iconImagePath;

        /// <summary>
        /// 자료를 불러오기 위한 주소
        /// </summary>
        private readonly string dataResourcePath;

        /// <summary>
        /// 자료 파일이 있는 곳
        /// </summary>
        private readonly string dataHddPath;

        /// <summary>
        /// 원본 데이터
        /// </summary>
        /// <remarks>
        /// [시너지 이름 , 리소스 경로]
        /// </remarks>
        private Dictionary<string, string> rawData;

        /// <summary>
        /// 배틀 화면에 사용되는 스프라이트 데이터
        /// </summary>
        private Dictionary<string, UnityEngine.Sprite> battleFieldSpriteData;
        
        /// <summary>
        /// 카드 상세 화면에 사용되는 스프라이트 데이터
        /// </summary>
        private Dictionary<string, UnityEngine.Sprite> detailCardSpriteData;

        /// <summary>
        /// 핸드 카드 화면에 사용이 되는 스프라이트 데이터
        /// </summary>
        private Dictionary<string, UnityEngine.Sprite> HandCardSpriteData;

        /// <summary>
        /// Chooses the icon variant: BattleField uses the base path, DetailCard adds "_Big", and
        /// HandCard and CompactCard share the "_Small" variant and its cache.
        /// </summary>
        public enum Type
        {
            BattleField = 0,
            DetailCard = 1,
            HandCard = 2,
            CompactCard =3
        }


        /// <summary>
        /// 읽기는 Resources의 Data/SynergyIconData, 저장은 PresentationData처럼 Assets/Resources 아래 같은 파일.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SynergyIconDataRepository()
        {
            // The image path prefix ends with a slash, so the table value can be appended
            // directly.
            iconImagePath = "Images/Synergy/";
            dataResourcePath = "Data/SynergyIconData";
            // The save target is a project file path, separate from the resource path used for
            // reading.
            dataHddPath = "Assets/Resources/Data/SynergyIconData.json";
            rawData = new Dictionary<string, string>();
            battleFieldSpriteData = new Dictionary<string, UnityEngine.Sprite>();
            detailCardSpriteData = new Dictionary<string, UnityEngine.Sprite>();
            HandCardSpriteData = new Dictionary<string, UnityEngine.Sprite>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Load()
        {
            // Replaces the name-to-path table; the sprite caches are kept, so names already cached
            // keep the sprites loaded before.
            rawData = BundleResources.LoadJson<Dictionary<string, string>>(dataResourcePath);
            rawData = rawData == null ? new Dictionary<string, string>() : rawData;
        }

        /// <summary>
        /// 전체 시너지 리스트를 가져옵니다.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetAllSynergyName()
        {
            // Copies the keys so callers can change the list without touching the table.
            var all = new List<string>();

            foreach (string synergyName in rawData.Keys)
            {
                all.Add(synergyName);
            }

            return all;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<UnityEngine.Sprite> GetAllSynergySprite()
        {
            var all = new List<UnityEngine.Sprite>();

            foreach (string synergyName in rawData.Keys)
            {
                // Loads only uncached names; a sprite already cached by GetSprite with the
                // battle-field type is reused here.
                if (!battleFieldSpriteData.ContainsKey(synergyName))
                {
                    string path = iconImagePath + rawData[synergyName];
                    UnityEngine.Sprite spr = BundleResources.Load<UnityEngine.Sprite>(path);
                    battleFieldSpriteData[synergyName] = spr;
                    
                }
                all.Add(battleFieldSpriteData[synergyName]);
            }

            return all;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetIndex(string synergyName)
        {
            // Derives a number from the battle-field sprite name: a sprite named "SynergyIcon_7"
            // gives 7. int.Parse throws when the rest isn't a whole number.
            return int.Parse(GetSprite(synergyName).name.Replace("SynergyIcon_", string.Empty));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UnityEngine.Sprite GetSprite(string synergyName, Type type = Type.BattleField)
        {
            // Unknown names log an error and return null instead of throwing.
            if (rawData.ContainsKey(synergyName) == false)
            {
                UnityEngine.Debug.LogError(string.Concat(synergyName, "에 해당하는 자료가 없습니다."));
              
                return null;
            }

            switch (type)
            {
                // Each case checks its own cache first and otherwise loads from the path built
                // from the table value. A null load result is cached too, so that name is not
                // loaded again.
                case Type.BattleField:
                    //카드 배틀 아웃게임 배틀 필드에 사용되는 스프라이트
                    if (battleFieldSpriteData.ContainsKey(synergyName))
                        return battleFieldSpriteData[synergyName];

                    string path = iconImagePath + rawData[synergyName];
                    UnityEngine.Sprite spr = BundleResources.Load<UnityEngine.Sprite>(path);
                    battleFieldSpriteData[synergyName] = spr;
                    
                    return spr;

                case Type.DetailCard:
                    //덱 빌딩 상세 카드에 사용되는 스프라이트
                    if (detailCardSpriteData.ContainsKey(synergyName))
                        return detailCardSpriteData[synergyName];

                    // For a table value "Icon_Fire" this loads "Images/Synergy/Icon_Fire_Big".
                    string detailPath = iconImagePath + rawData[synergyName] + "_Big";
                    UnityEngine.Sprite sprite = BundleResources.Load<UnityEngine.Sprite>(detailPath);
                    detailCardSpriteData[synergyName] = sprite;

                    return sprite;

                case Type.HandCard:
                case Type.CompactCard:
                    //핸드 카드에 사용되는 스프라이트
                    if (HandCardSpriteData.ContainsKey(synergyName))
                        return HandCardSpriteData[synergyName];

                    string handPath = iconImagePath + rawData[synergyName] + "_Small";
                    UnityEngine.Sprite handSprite = BundleResources.Load<UnityEngine.Sprite>(handPath);
                    HandCardSpriteData[synergyName] = handSprite;

                    return handSprite;

                // Values outside the four named members fall back to the battle-field sprite.
                default:
                    if (battleFieldSpriteData.ContainsKey(synergyName))
                        return battleFieldSpriteData[synergyName];

                    string fallbackPath = iconImagePath + rawData[synergyName];
                    UnityEngine.Sprite fallbackSprite = BundleResources.Load<UnityEngine.Sprite>(fallbackPath);
                    battleFieldSpriteData[synergyName] = fallbackSprite;
                    
                    return fallbackSprite;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveValue(string name, UnityEngine.Sprite sprite)
        {
            if (sprite != null)
            {
                // The table stores the sprite's name, which GetSprite later appends to the image
                // path prefix.
                rawData[name] = sprite.name;
            }
            else
            {
                rawData[name] = string.Empty;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Save()
        {
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            settings.Formatting = Formatting.Indented;

            // Null entries are dropped and the JSON is indented before writing.
            string savedText = JsonConvert.SerializeObject(rawData, settings);
            ResourcesEx.SaveTextFile(dataHddPath, savedText);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveList(string[] synergyList, UnityEngine.Sprite[] spriteList)
        {
            // Clearing both the table and the battle-field cache drops names left out of the new
            // list; the detail and hand caches are not cleared.
            rawData.Clear();

            battleFieldSpriteData.Clear();

            for (int i = 0; i < synergyList.Length; i++)
            {
                // Pairs are matched by index, so spriteList must be at least as long as
                // synergyList; pairs with an empty name or a null sprite are skipped.
                if (synergyList[i].IsNullOrEmpty() || spriteList[i] == null)
                    continue;

                DB.SynergyIconDataRepository.SaveValue(synergyList[i], spriteList[i]);
            }

            // The table is written to disk only after all pairs are stored.
            DB.SynergyIconDataRepository.Save();
        }
    }
}
