namespace ZenviRen.UI
{
    /// <summary>
    /// EventQuestObjectiveUIData
    /// </summary>
    public class EventQuestObjectiveUIData
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 説明キー
        /// </summary>
        public string DescriptionKey { get; set; }

        /// <summary>
        /// 進捗状況
        /// </summary>
        public int ProgressCount { get; set; }

        /// <summary>
        /// 最大
        /// </summary>
        public int MaxCount { get; set; }
    }
}
