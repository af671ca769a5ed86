/*
 * Fills a list with one localized text line per unlock key of a level, or hides the ribbon when no
 * unlock data is given.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UserLevelUp
{
    using static ZenviRen.Data.DB;
    /// <summary>
    /// 解鎖功能:Controller
    /// </summary>
    internal partial class UnlockContentsController : MonoBehaviour
    {
        /// <summary>
        /// 初始化頁面
        /// </summary>
        /// <param name="unlockContents">功能資料</param>
        public void InitContents(LevelUnlockContentData unlockContents)
        {
            //檢查是否有資料
            if (unlockContents == null)
            {
                // With no data the whole ribbon is hidden, and the old entries under the viewport
                // are left in place.
                contentRibbon.SetActive(false);
                return;
            }

            //顯示解鎖內容
            contentRibbon.SetActive(true);

            // Clearing first keeps repeated calls from adding a second copy of each line.
            viewportContent.ClearChildren();

            var unlockContentLocalizationKeys = unlockContents.UnlockContentsLocalizationKey;
            foreach (var unlockContentLocalizationKey in unlockContentLocalizationKeys)
            {
                //取得顯示字串
                var showText = LocalizationDataRepository.TranslateText(unlockContentLocalizationKey);

                // Each key gets its own copy of the text prefab, which is activated because the
                // prefab itself may be inactive.
                var contentTextGameObject = Instantiate(contentTextPrefap);
                contentTextGameObject.SetActive(true);
                FontManager.CheckDefaultFont(contentTextGameObject.GetComponent<Text>()).text = showText;
                // SetParent keeps the world position by default, so the local position and scale
                // are reset afterwards to place the line at the parent's origin at unit scale.
                contentTextGameObject.transform.SetParent(viewportContent);
                contentTextGameObject.gameObject.transform.localPosition = Vector3.zero;
                contentTextGameObject.transform.localScale = Vector3.one;
            }
        }
    }
}
