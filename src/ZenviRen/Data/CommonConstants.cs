namespace ZenviRen.Data
{
    using System.Collections.Generic;
    using IxmeZa;

    /// <summary>
    /// 공용 정수 상수 테이블 (Data/CommonConstants, 이름 → 값). 테이블에 없는 이름은 DefaultIntValues로 대신한다.
    /// </summary>
    public class CommonConstants
    {
        private const string dataPath = "Data/CommonConstants";

        /// <summary>테이블이 없거나 이름이 빠졌을 때 쓰는 기본값.</summary>
        private static readonly Dictionary<string, int> defaultIntValues = new Dictionary<string, int>
        {
            { "LeaderHpDefault", 1000 },
            { "InitialResourceDefault", 1 },
        };

        /// <summary>턴 제한 시간 기본값(초): 타임아웃 횟수 0, 1, 2회 이상.</summary>
        public static readonly int[] DefaultTurnTime = { 90, 60, 30 };

        private readonly Dictionary<string, int> data;

        public Dictionary<string, int> DefaultIntValues
        {
            get { return defaultIntValues; }
        }

        public CommonConstants()
        {
            data = BundleResources.LoadEncodedJson<Dictionary<string, int>>(dataPath) ?? new Dictionary<string, int>();
        }

        /// <summary>없는 이름은 기본값으로, 기본값도 없으면 KeyNotFoundException.</summary>
        public int this[string name]
        {
            get
            {
                if (TryGetValue(name, out var value))
                    return value;
                throw new KeyNotFoundException("CommonConstants: " + name);
            }
        }

        public bool TryGetValue(string name, out int value)
        {
            return data.TryGetValue(name, out value) || defaultIntValues.TryGetValue(name, out value);
        }

        public int GetOrDefault(string name, int defaultValue)
        {
            return TryGetValue(name, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// "TurnTime0", "TurnTime1", ...을 차례로 읽어 타임아웃 횟수별 턴 시간 목록을 만든다. 하나도 없으면 기본값.
        /// </summary>
        public List<int> GetTurnTimeTable()
        {
            var table = new List<int>();
            while (data.TryGetValue("TurnTime" + table.Count, out var seconds))
            {
                table.Add(seconds);
            }
            return table.Count > 0 ? table : new List<int>(DefaultTurnTime);
        }
    }
}
