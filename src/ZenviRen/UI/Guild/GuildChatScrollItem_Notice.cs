/*
 * Displays a system notice line in the guild chat. Its height is its own RectTransform height, and
 * its look is chosen by notice type through a StatusSelector on the same GameObject.
 */
using ZenviRen.UI;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.UI.Guild
{
    public class GuildChatScrollItem_Notice : ScrollItem, IHeight
    {
        [SceneObject("./Text")]
        private Text text;

        private StatusSelector statusSelector;

        public float Height
        {
            get
            {
                var transform = base.transform as RectTransform;

                return transform.rect.height;
            }
        }

       protected override void Awake()
        {
            base.Awake();
            // Fetched in Awake, so SetData relies on Awake having run first.
            statusSelector = GetComponent<StatusSelector>();
        }

        public override void SetData(IScrollItemData data)
        {
            var chatData= data as ChatData_Notice;

            if (data is ChatData_Notice)
            {
                FontManager.CheckDefaultFont(text).text = chatData.ChatText;

                // Only ChatType.Notice selects a state; for any other type the text is still set,
                // but only a warning is logged.
                switch (chatData.ChatType)
                {
                    case ChatType.Notice:    statusSelector.Set("Default");     break;
                    default:
                        Debug.LogWarning("적절한 ChatType이 아닙니다.");
                        break;
                }
            }
        }
    }
}
