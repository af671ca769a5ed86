/*
 * Loads leader definitions, variant leaders, per-resolution layout offsets and entrance data from
 * bundled JSON into dictionaries, and answers lookups against them. Load must run before the
 * lookup methods, since they read the dictionaries it fills. Variants are built during Load by
 * wrapping the already-loaded data of their original leader. Offset and entrance lookups add a
 * default entry for any missing key, and the two Save methods serialize the whole dictionary,
 * defaults included, to editable paths separate from the bundled paths Load reads. Offsets for the
 * automatic resolution are blended between the stored resolutions on either side of the device's
 * aspect ratio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using Melvezo;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Data
{
    /// <summary>
    /// 리더 데이터 레포지토리 클래스.
    /// 리더와 관련된 데이터를 파일에서 읽어 보관한다.
    /// </summary>
    public class LeaderDataRepository
    {
        /// <summary>
        /// Holds the base leaders from the leader JSON plus, after Load, one VariantLeaderData per
        /// variant whose original leader was found. Find and GetAllLeaderNames treat both kinds
        /// alike.
        /// </summary>
        private Dictionary<LeaderName, LeaderData> data;
        /// <summary>
        /// Variant entries are kept as read, even when their original leader is missing, so
        /// CreateLogicLeader and GetVariantLeaderRawDatas still see them.
        /// </summary>
        private Dictionary<LeaderName, VariantLeaderRawData> variantLeaderRawData;

        /// <summary>
        /// DB에서 오프셋 정보를 가져온다.
        /// </summary>
        private Dictionary<string, LeaderOffsetData> offsetData;

        /// <summary>
        /// Keyed by leader name. GetEntranceData adds an empty entry for each unknown name, and
        /// SaveEntranceData writes them all.
        /// </summary>
        private Dictionary<string, EntranceData> entranceData;
        
        /// <summary>
        /// Holds the member names of the PlayerAvatar enum, which IsPlayerCharacterName matches
        /// exactly and case-sensitively.
        /// </summary>
        private HashSet<string> playerCharacterNameList;

        private readonly string dataResourcePath = $"Design/Character/{Path.LeaderOutput}.json";
        private readonly string variantDataResourcePath = $"Design/Character/{Path.VariantLeaderOutput}.json";

        private readonly string offsetDataResourcePath = "Design/Character/LeaderOffsetData.json";
        /// <summary>
        /// This is the save target, and it is separate from the bundled path Load reads.
        /// </summary>
        private readonly string offsetDataHddPath = "Frontward/Design/Character/LeaderOffsetData[Edit].json";

        private readonly string entranceDataResourcePath = "Design/Character/LeaderEntranceData.json";
        private readonly string entranceDataHddPath = "Frontward/Design/Character/LeaderEntranceData[Edit].json";

        /// <summary>
        /// 리더들의 데이터를 로딩 한다.
        /// </summary>
        /// <param name="force">강제 리로딩 여부.</param>
        public void Load(bool force = false)
        {
            // Without force, a second call keeps the loaded data, including defaults already added
            // by offset and entrance lookups. With force, every dictionary is rebuilt and those
            // additions are lost.
            if (!force && this.data != null)
            {
                return;
            }

            // Leader and variant files go through the encoded loader, unlike the offset and
            // entrance files below.
            this.data = BundleResources.LoadEncodedJson<Dictionary<LeaderName, LeaderData>>(this.dataResourcePath);

            if (this.data == null)
            {
                this.data = new Dictionary<LeaderName, LeaderData>();
            }

            this.variantLeaderRawData =
                BundleResources.LoadEncodedJson<Dictionary<LeaderName, VariantLeaderRawData>>(
                    this.variantDataResourcePath);

            if (this.variantLeaderRawData == null)
            {
                this.variantLeaderRawData = new Dictionary<LeaderName, VariantLeaderRawData>();
            }
            else
            {
                foreach (var variantLeaderRawDataKeyValue in this.variantLeaderRawData)
                {
                    // Runs after the base data is assigned because Find looks the original up in
                    // this.data. A missing original logs a warning and the variant is skipped.
                    var originalLeaderData = this.Find(variantLeaderRawDataKeyValue.Value.OriginalLeader);

                    if (originalLeaderData == null)
                    {
                        continue;
                    }

                    var variantLeaderData =
                        new VariantLeaderData(variantLeaderRawDataKeyValue.Value.Name, originalLeaderData);

                    // The variant's key must not already exist in data, because Dictionary.Add
                    // throws on a duplicate key.
                    this.data.Add(variantLeaderRawDataKeyValue.Key, variantLeaderData);
                }
            }

            this.offsetData =
                BundleResources.LoadJson<Dictionary<string, LeaderOffsetData>>(this.offsetDataResourcePath);

            // 문제가 생겼을 때만 에러 메세지를 출력하기 위함.
            this.offsetData = this.offsetData == null ? new Dictionary<string, LeaderOffsetData>() : this.offsetData;

            this.entranceData =
                BundleResources.LoadJson<Dictionary<string, EntranceData>>(this.entranceDataResourcePath);

            // 문제가 생겼을 때만 에러 메세지를 출력하기 위함.
            this.entranceData = this.entranceData == null ? new Dictionary<string, EntranceData>() : this.entranceData;

            // Rebuilt on every load from the enum's member names, so it needs no file.
            this.playerCharacterNameList = new HashSet<string>(Enum.GetNames(typeof(RegistrationSceneModule.PlayerAvatar)));
        }

        /// <summary>
        /// 오프셋 데이터를 파일로 저장한다.
        /// </summary>
        public void SaveOffsetData()
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            settings.Formatting = Formatting.Indented;

            // Serializes the whole dictionary, including default entries that GetOffsetDataFromDB
            // added for missing names.
            var jsonString = JsonConvert.SerializeObject(this.offsetData, settings);

            ResourcesEx.SaveTextFile(this.offsetDataHddPath, jsonString);
        }

        /// <summary>
        /// 리더 이름으로 리더 데이터를 찾는다.
        /// </summary>
        /// <param name="name">찾을 리더의 이름.</param>
        /// <returns>리더를 찾으면 해당 리더 데이터를, 못 찾으면 null을 리턴.</returns>
        public LeaderData Find(string name)
        {
            LeaderData result;

            // FromRawValue turns the string into the dictionary key. A miss leaves result null.
            this.data.TryGetValue(EnumImpl<LeaderName>.FromRawValue(name), out result);

            if (result == null)
            {
                DebugSystem.LogWarning($"{name}을 찾을 수 없습니다.");
            }

            return result;
        }

        /// <summary>
        /// DB에 있는 오브셋 데이터를 가져온다.
        /// </summary>
        /// <param name="name">가져올 리더의 이름.</param>
        /// <returns>리더를 찾으면 해당 오프셋 데이터를, 못 찾으면 null을 리턴.</returns>
        private LeaderOffsetData GetOffsetDataFromDB(string name)
        {
            LeaderOffsetData result;

            // A missing key is filled with a default and stored. The warning is therefore logged
            // once per name, and SaveOffsetData writes the default out.
            if (this.offsetData.TryGetValue(name, out result) == false)
            {
                DebugSystem.LogWarning($"{name}의 오프셋 정보을 찾을 수 없습니다.");

                // Following the argument order of the constructor call in GetLerpedOffsetData,
                // these defaults are zero position, scale 1, rotation 0 and no reversal, for both
                // the own and the opponent side.
                this.offsetData[name] =
                    new LeaderOffsetData(0f, 0f, 1f, 0f, false, 0f, 0f, 1f, 0f,
                        false); // 못찾으면 Default 값으로 만들어서 리턴해줘야 함.
                result = this.offsetData[name];
            }

            return result;
        }

        /// <summary>
        /// 오프셋 데이터 리턴
        /// </summary>
        public LeaderOffsetData GetOffsetData(string name,
            LeaderDataResolutions.ScreenResolution resolution = LeaderDataResolutions.ScreenResolution.Res_Properly)
        {
            // The result is used only for the warning. Offsets are looked up by name whether or
            // not the leader exists.
            LeaderData leaderData = this.Find(name);

            if (leaderData == null)
            {
                DebugSystem.LogWarning($"{name}의 오프셋에 해당하는 리더 정보을 찾을 수 없습니다.");
            }

            LeaderOffsetData result;

            // An explicit resolution reads the single key name_resolution. For example, leader X
            // with resolution R reads X_R.
            if (resolution != LeaderDataResolutions.ScreenResolution.Res_Properly)
            {
                name = name + "_" + resolution.ToString();
                result = this.GetOffsetDataFromDB(name);
            }
            else
            {
                LeaderDataResolutions resolutions = new LeaderDataResolutions();

                // Res_Properly instead blends the stored offsets of the closest narrower and
                // closest wider resolutions around the device's aspect ratio.
                float deviceAspectRatio = resolutions.GetDeviceAspectRatio();
                LeaderDataResolutions.ScreenResolution widerResolution = resolutions.GetClosestWiderResolution(deviceAspectRatio);
                LeaderDataResolutions.ScreenResolution narrowerResolution = resolutions.GetClosestNarrowerResolution(deviceAspectRatio);

                // The argument order to GetLerpedOffsetData matches these reads, so the weighting
                // stays consistent.
                LeaderOffsetData narrowerOffsetData =
                    this.GetOffsetDataFromDB(name + "_" + narrowerResolution.ToString()); // 비율이 클수록 더 타이트한 해상도.
                LeaderOffsetData widerOffsetData = this.GetOffsetDataFromDB(name + "_" + widerResolution.ToString());

                // Narrower is passed as A and wider as B, so the factor falls toward 0 as the
                // device ratio nears the narrower resolution's ratio.
                result = GetLerpedOffsetData(narrowerOffsetData, widerOffsetData, narrowerResolution, widerResolution, deviceAspectRatio);
            }

            return result;
        }

        /// <summary>
        /// 공통으로 사용되는 계수 리턴
        /// </summary>
        public LeaderOffsetData GetCommonOffsetData()
        {
            // Uses the same offset dictionary under the fixed key COMMON, so a missing entry is
            // defaulted and saved like a leader's.
            return GetOffsetDataFromDB("COMMON");
        }

        /// <summary>
        /// 두 LeaderOffsetData를 보간한 LeaderOffsetData을 반환
        /// </summary>
        public LeaderOffsetData GetLerpedOffsetData(LeaderOffsetData offsetDataA, LeaderOffsetData offsetDataB,
            float factor)
        {
            // 보간된 LeaderOffsetData 생성
            var myPosition = Vector2.Lerp(offsetDataA.MyPosition, offsetDataB.MyPosition, factor);
            // Unlike Vector2.Lerp, which clamps t to 0..1, these scalar blends do not clamp. The
            // resolution overload yields a factor within 0..1.
            var myScale = offsetDataA.MyScale + factor * (offsetDataB.MyScale - offsetDataA.MyScale);
            var myRotation = offsetDataA.MyRotation + factor * (offsetDataB.MyRotation - offsetDataA.MyRotation);
            var opponentPosition = Vector2.Lerp(offsetDataA.OpponentPosition, offsetDataB.OpponentPosition, factor);
            var opponentScale = offsetDataA.OpponentScale +
                                factor * (offsetDataB.OpponentScale - offsetDataA.OpponentScale);
            var opponentRotation = offsetDataA.OpponentRotation +
                                   factor * (offsetDataB.OpponentRotation - offsetDataA.OpponentRotation);

            // The reversal flags are booleans and are copied from A alone, even when the factor is
            // near 1.
            return new LeaderOffsetData(myPosition.x, myPosition.y, myScale, myRotation, offsetDataA.MyReversal,
                opponentPosition.x, opponentPosition.y, opponentScale, opponentRotation, offsetDataA.OpponentReversal);
        }

        /// <summary>
        /// 두 LeaderOffsetData와 해상도를 보간한 LeaderOffsetData를 반환.
        /// </summary>
        public LeaderOffsetData GetLerpedOffsetData(
            LeaderOffsetData offsetDataA,
            LeaderOffsetData offsetDataB,
            LeaderDataResolutions.ScreenResolution resA,
            LeaderDataResolutions.ScreenResolution resB,
            float currentAspectRatio)
        {
            LeaderDataResolutions resolutions = new LeaderDataResolutions();
            float lerpedFactor = 0;
            
            // factor를 계산 (현재 비율이 A에 가까울수록 0, B에 가까울수록 1이 됨)
            lerpedFactor = Mathf.Abs(resolutions.GetAspectRatio(resA) - currentAspectRatio) / (Mathf.Abs(resolutions.GetAspectRatio(resB) - currentAspectRatio) + Mathf.Abs(resolutions.GetAspectRatio(resA) - currentAspectRatio));

            // Both distances are zero only when the device ratio equals both resolutions' ratios,
            // for example when A and B are the same resolution. That gives 0/0 = NaN, and A is
            // used.
            if (float.IsNaN(lerpedFactor))
            {
                lerpedFactor = 0.0f;
            }

            return GetLerpedOffsetData(offsetDataA, offsetDataB, lerpedFactor);
        }
        
        /// <summary>
        /// 입장 데이터 가져오기.
        /// </summary>
        public EntranceData GetEntranceData(string name)
        {
            EntranceData entranceData;

            // An unknown name gets a new EntranceData stored under it, so it yields a fresh entry
            // rather than null, and SaveEntranceData writes that entry later.
            if (this.entranceData.ContainsKey(name) == false)
            {
                this.entranceData[name] = new EntranceData();
            }

            entranceData = this.entranceData[name];

            return entranceData;
        }

        /// <summary>
        /// 입장 데이터 저장.
        /// </summary>
        public void SaveEntranceData()
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            settings.Formatting = Formatting.Indented;

            var jsonString = JsonConvert.SerializeObject(this.entranceData, settings);
            // Writes to the editable path, not the bundled path Load reads.
            ResourcesEx.SaveTextFile(this.entranceDataHddPath, jsonString);
        }

        /// <summary>
        /// 리더이름 목록 반환.
        /// </summary>
        public List<string> GetAllLeaderNames()
        {
            List<string> leaderNames = new List<string>();

            // Includes the variant keys added during Load, in dictionary enumeration order.
            foreach (var entry in this.data)
            {
                leaderNames.Add(entry.Key.RawValue);
            }

            return leaderNames;
        }

        /// <summary>
        /// 플레이어 캐릭터 이름인지 여부 반환.
        /// </summary>
        public bool IsPlayerCharacterName(string leaderName)
        {
            if (leaderName.IsNullOrEmpty())
            {
                return false;
            }

            return playerCharacterNameList.Contains(leaderName);
        }

        /// <summary>
        /// 리더의 idle에서 사용하는 트리거 갯수의 체력/능력치 값을 가져오는 record.
        /// </summary>
        public List<string> GetLeaderTriggerValue(string name)
        {
            LeaderData leaderData = this.Find(name);
            List<string> leaderValues = new List<string>();

            // An unknown leader yields an empty list. Otherwise the list holds four strings in
            // fixed order: default HP, then the three leader values, with "0" for any null value.
            if (leaderData != null)
            {
                leaderValues.Add(leaderData.DefaultHp.ToString());
                leaderValues.Add(leaderData.LeaderValue1 ?? "0");
                leaderValues.Add(leaderData.LeaderValue2 ?? "0");
                leaderValues.Add(leaderData.LeaderValue3 ?? "0");
            }

            return leaderValues;
        }

        /// <summary>
        /// 변형 (이능력) 리더 RawData 목록 반환.
        /// </summary>
        public List<VariantLeaderRawData> GetVariantLeaderRawDatas()
        {
            // Builds a new list on each call, so adding or removing items does not change the
            // stored dictionary.
            return this.variantLeaderRawData.Values.ToList();
        }

        /// <summary>
        /// 시작 리더 이름 반환.(이능력이라면 원본 리더 이름을 반환함)
        /// </summary>
        public string GetOriginalLeaderName(string leaderName)
        {
            LeaderData leaderData = Find(leaderName);
            VariantLeaderData variantLeaderData = leaderData as VariantLeaderData;
            // A variant resolves to the leader it wraps, and any other leader resolves to its own
            // name.
            string originalLeaderName = variantLeaderData == null ? leaderData.Name : variantLeaderData.OriginalLeader;

            return originalLeaderName;
        }

        /// <summary>
        /// 리더 로직 객체 생성 처리.
        /// </summary>
        public Leader CreateLogicLeader(string name, int leaderAdditionalHp, bool isLeaderSkillUsable = true,
            Dictionary<string, string> parameters = null)
        {
            string originalLeaderName = null;
            List<VariantLeaderRawData> variantRawDatas = GetVariantLeaderRawDatas();

            // A linear scan that matches the raw data's Name rather than the dictionary key. It
            // also finds variants whose original was absent at Load. With no match,
            // originalLeaderName stays null and is passed on as null.
            foreach (var variantRawData in variantRawDatas)
            {
                if (variantRawData.Name != name)
                {
                    continue;
                }

                originalLeaderName = variantRawData.OriginalLeader;
                break;
            }

            return LeaderFactory.CreateLeader(name, leaderAdditionalHp, isLeaderSkillUsable, originalLeaderName,
                parameters);
        }
    }
}
