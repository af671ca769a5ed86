/*
 * Shows a sample scroll list entry whose label is its item's index. Awake finds a child Text or
 * creates one, SetData writes the index to it after applying the default font, and UpdateItem does
 * nothing on scroll updates.
 */
using UnityEngine;
using ZenviRen.Localization;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
    public class ScrollItemSample : ScrollItem
    {
        public Text text;

        protected override void Awake()
        {
            base.Awake();

            text = GetComponentInChildren<Text>();
            if (text == null)
            {
                // scrollitem 에 직접 넣어줬으면 좋겠으나 init 이후에 만들어지는 객체라서 직접 지정 못함.

                var textObj = new GameObject("Text");
                // The created label is parented to this item and placed at its local origin.
                textObj.transform.SetParent(this.transform);
                textObj.transform.localPosition = Vector3.zero;

                text = textObj.AddComponent<Text>();
            }
        }

        public override void SetData(IScrollItemData data)
        {
            // With no label, incoming data is ignored.
            if (text == null)
                return;

            var itemData = data as SrollItemDataSample;
            var fontMgr = FontManager.CheckDefaultFont(text);
            fontMgr.text = itemData.Index.ToString();
        }

        public override void UpdateItem(MVScrollRect.ScrollUpdateData updateData)
        {
            
        }
    }
}
