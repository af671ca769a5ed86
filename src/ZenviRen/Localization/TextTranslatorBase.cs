using System;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Data;
using System.Text.RegularExpressions;

namespace ZenviRen.Localization
{
    [AddComponentMenu("")]
    public abstract partial class TextTranslatorBase : TranslatorBase
    {
        public static readonly Color ERROR_COLOR;

        /// <summary>true면 언어별 TextData(크기, 간격, 폰트)를 적용하고, false면 폰트만 바꾼다.</summary>
        [SerializeField]
        protected internal bool localizationFontSetting;

        protected string[] stringFormatArgs;

        protected TextTranslatorBase()
        {
            stringFormatArgs = new string[0];
        }

        public string text
        {
            get
            {
                var accessor = CreateAccessor();
                if (accessor == null)
                    return null;

                return accessor.Value;
            }
            set
            {
                var accessor = CreateAccessor();
                if (accessor == null)
                    return;

                accessor.Value = value;
            }
        }

        public static ITextAccessor CreateAccessor(UnityEngine.UI.Text text)
        {
            return new TextAccessor<UnityEngine.UI.Text>(
                text,
                (c, v) => FontManager.CheckDefaultFont(c).text = v, c => c.text,
                (c, v) => c.font = v, c => c.font);
        }

        public static ITextAccessor CreateAccessor(TextMesh textMesh)
        {
            return new TextAccessor<TextMesh>(
                textMesh,
                (c, v) => c.text = v, c => c.text,
                (c, v) => c.font = v, c => c.font);
        }

        public static ITextAccessor CreateAccessor(GameObject gobj)
        {
            var text = gobj.GetComponent<UnityEngine.UI.Text>();
            if (text != null)
                return CreateAccessor(text);

            var textMesh = gobj.GetComponent<TextMesh>();
            if (textMesh != null)
                return CreateAccessor(textMesh);

            return null;
        }

        public ITextAccessor CreateAccessor()
        {
            var text = GetComponent<UnityEngine.UI.Text>();
            if (text != null)
                return CreateAccessor(text);;

            var textMesh = GetComponent<TextMesh>();
            if (textMesh != null)
                return CreateAccessor(textMesh);

            return null;
        }



        public Language TargetLanguage
        {
            get
            {
                if (DB.LocalizationDataRepository == null)
                    return Language.English;

                return DB.LocalizationDataRepository.TargetLanguage;
            }
        }

        public partial class TextAccessor<T> : ITextAccessor where T : Component
        {
            private readonly T component;
            private readonly Action<T, string> valueSetter;
            private readonly Func<T, string> valueGetter;
            private readonly Action<T, Font> fontSetter;
            private readonly Func<T, Font> fontGetter;

            public TextAccessor(
                T component,
                Action<T, string> valueSetter,
                Func<T, string> valueGetter,
                Action<T, Font> fontSetter,
                Func<T, Font> fontGetter)
            {
                this.component = component;
                this.valueSetter = valueSetter;
                this.valueGetter = valueGetter;
                this.fontSetter = fontSetter;
                this.fontGetter = fontGetter;
            }

            public Component Target
            {
                get { return component; }
            }

            public string Value
            {
                set
                {
                    if (value.IsNullOrEmpty())
                        valueSetter(component, string.Empty);
                    else
                        valueSetter(component, value);
                }

                get { return valueGetter(component); }
            }

            public Font Font
            {
                set { fontSetter(component, value); }
                get { return fontGetter(component); }
            }
        }



        public void SetStringFormatArgs(params object[] args)
        {
            if (args == null)
            {
                stringFormatArgs = new string[0];
                return;
            }

            stringFormatArgs = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                stringFormatArgs[i] = Convert.ToString(args[i]);
            }
        }



        public string MakeLocalizationKey()
        {
            return string.Format("Text/{0}/{1}", HierarchyName, text.GetHashCode().ToString("X08"));
        }

        protected void ChangeToTranslated(string key, TextData textData, Language? forceLanguage = null)
        {
            if (DB.LocalizationDataRepository == null)
                return;

            var accessor = CreateAccessor(gameObject);
            if (key.IsNullOrEmpty())
            {
                accessor.Value = string.Empty;
                return;
            }


            var english = DB.LocalizationDataRepository.TranslateText(key, Language.English);
            if (english == null)
                return;


            var language = forceLanguage.HasValue ? forceLanguage.Value : TargetLanguage;
            var translated = DB.LocalizationDataRepository.TranslateText(key, language);
            if (translated.IsNullOrEmpty())
            {
#if UNITY_EDITOR
                return;
#endif
            }


            var textUI = GetComponent<Text>();
            var fontName = textData?.GetFontName();
            var fontEnum = FontManager.FindFontEnum(fontName);
            if (textUI != null)
            {
                if (localizationFontSetting)
                {
                    textData.SetText(textUI, language);
                }
                else
                {
                    textUI.font = FontManager.FindFont(fontEnum, language);
                }
            }

            var stringFormatArgsCount = stringFormatArgs.Length;
            if (IsInvalidTextForTranslate(translated, stringFormatArgsCount))
                return;

            if (stringFormatArgs != null && stringFormatArgsCount > 0)
            {
                try
                {
                    translated = string.Format(KoreanFormatter.CurrentInfo, translated, stringFormatArgs);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    Debug.LogWarning(translated);
                }

            }


            accessor.Value = FontManager.Fix(translated, fontEnum, language);
        }

        bool IsInvalidTextForTranslate(string translated, int argsCount)
        {
            var args = Regex.Matches(translated, @"\{[" + (argsCount+1) + @"-9]\}");

            if (args.Count > 0)
            {
                Debug.LogWarning("translated에서 stringFormatArgs의 불가능한 인덱스에 접근합니다.");
                Debug.LogWarning("translated:" + translated);
                Debug.LogWarning("stringFormatArgs.Length:" + argsCount);
                return true;
            }
            return false;
        }
        

        static TextTranslatorBase()
        {
            ERROR_COLOR = new Color(1,0,1);
        }
    }
}
