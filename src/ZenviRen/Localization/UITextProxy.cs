namespace ZenviRen.Localization
{
    using UnityEngine.UI;

    /// <summary>
    /// UI Text Proxy.
    /// 텍스트가 변경이 될 때 텍스트가 변경됨을 알리기 위해 얻어 옴
    /// </summary>
    [UnityEngine.DisallowMultipleComponent]
    [UnityEngine.AddComponentMenu("Localization/UI Text Proxy")]
    public class UITextProxy : Text
    {
        public override string text
        {
            get
            {
                return base.text;
            }

            set
            {
                if (this.textChanging == null)
                {
                    // Every assigned text goes through FontManager.Fix for the current font's
                    // enum, so font must not be null when text is set.
                    base.text = FontManager.Fix(value, FontManager.FindFontEnum(font.name));
                }
                else
                {
                    // When a handler is attached, it can rewrite the text before the fix is
                    // applied.
                    value = this.textChanging(value);
                    base.text = FontManager.Fix(value, FontManager.FindFontEnum(font.name));
                }
            }
        }

        /// <summary> 텍스트 변경됨 </summary>
        private event StringChanging textChanging;

        /// <summary> 텍스트 변경 됨 델리게이트 </summary>
        public StringChanging TextChanging
        { get { return this.textChanging; } }

        /// <summary> 변경됨 </summary>
        public delegate string StringChanging(string newText);
    }
}
