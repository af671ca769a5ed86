namespace ZenviRen.Data
{
    /// <summary>
    /// 로직 실행 환경. 클라이언트 베타 빌드는 AI 점수표 같은 로직 데이터를 읽지 않는다.
    /// 이 플레이어 빌드는 베타가 아니므로 기본값은 false.
    /// </summary>
    public static class LogicEnv
    {
        public static bool IsClientBeta { get; set; }
    }
}
