namespace ZenviRen.Cutscene
{
    /// <summary>
    /// Paths of the comics scene's objects, from its "Root" object down.
    /// </summary>
    public static class Root
    {
        public static class ComicsBook
        {
            public const string FullName = "Root/ComicsCanvas/ComicsBook";
        }
    }
}
