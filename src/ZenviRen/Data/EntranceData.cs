namespace ZenviRen.Data
{
    using Newtonsoft.Json;

    /// <summary>
    /// 대전 입장 화면의 리더 그림 위치와 크기 (Design/Character/LeaderEntranceData.json, 리더 이름별). 없는 리더는 원점, 크기 1.
    /// </summary>
    public class EntranceData
    {
        [JsonProperty] public SerializableVector2 MyPosition = new SerializableVector2();
        [JsonProperty] public float MyScale = 1f;
        [JsonProperty] public SerializableVector2 OpponentPosition = new SerializableVector2();
        [JsonProperty] public float OpponentScale = 1f;
    }
}
