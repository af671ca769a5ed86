namespace ZenviRen.Data
{
    /// <summary>
    /// 디자인 데이터 출력 파일 이름 (Design/Character/&lt;이름&gt;).
    /// </summary>
    public static class Path
    {
        public const string LeaderOutput = "LeaderData";
        public const string VariantLeaderOutput = "VariantLeaderData";
    }
}
