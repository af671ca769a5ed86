/*
 * Fills one objective row: the description from a translation key, a current/max counter, and a
 * progress or complete state on the selector.
 */
using Melvezo;
using UnityEngine.UI;
using ZenviRen.UI.StateSelector;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    /// <summary>
    /// イベントクエストオブジェクティブアイテム
    /// </summary>
    public class EventQuestObjectiveItem : MVUIPartBehaviour
    {
        /// <summary>ステートセレクター</summary>
        [SceneObject("./")] private StateSelector_V3 selector;
        /// <summary>コメントテキスト</summary>
        [SceneObject("./Text_Comment")] private Text commentText;
        /// <summary>正解数テキスト</summary>
        [SceneObject("./Text_Status")] private Text countText;

        /// <summary>
        /// データ設定
        /// </summary>
        public void SetData(EventQuestObjectiveUIData data)
        {
            var current = data.ProgressCount;
            var max = data.MaxCount;

            //コメント
            TextTranslatorEx.SetTextTranslator(commentText, data.DescriptionKey);
            // If translation yields no text, the raw key itself is shown.
            if (commentText.text.IsNullOrEmpty())
            {
                FontManager.CheckDefaultFont(commentText).text = data.DescriptionKey;
            }

            //ステージ進捗
            countText.SetActive(max > 1);
            // Shown only when max is above 1; for example, 2 of 5 reads "2/5".
            countText.GetComponent<Text>().CheckDefaultFont().text = $"{current}/{max}";

            // For example, 5/5 selects CheckPointComplete, and so does any count above the
            // maximum.
            selector.Set(current < max ? "CheckPointProgress" : "CheckPointComplete");
        }
    }
}
