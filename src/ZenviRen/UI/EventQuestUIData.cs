using System.Collections.Generic;

namespace ZenviRen.UI
{
    /// <summary>
    /// EventQuestUIData
    /// </summary>
    public class EventQuestUIData
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// タイトル
        /// </summary>
        public string TitleKey { get; set; }

        /// <summary>
        /// コメント
        /// </summary>
        public string CommentKey { get; set; }

        /// <summary>
        /// 報酬リスト
        /// </summary>
        public List<ProductData> RewardList { get; set; }
    }
}
