/*
 * Localizes a UI Text component by key and keeps optional per-language text settings in an array
 * indexed by Language. On the first enable it applies the translation for the target language, and
 * later ChangeLanguageMessage handlers reapply it while the component is enabled. When a language
 * has no non-empty entry, lookups fall back to the settings captured from the Text component.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.Localization
{
    [ DisallowMultipleComponent ]
    [ AddComponentMenu( "Localization/Text Translator" ) ]
    public class TextTranslator : TextTranslatorBase
    {
        [SerializeField]
        private string key;
        /// <summary>언어별 글자 설정. 인덱스는 Language 값.</summary>
        [SerializeField]
        private TextData[] fontData;
        private Language language;
        private bool isAppliedOnEnable;

        /// <summary>
        /// Sized to hold every language; serialized data, when present, replaces this array after
        /// construction.
        /// </summary>
        public TextTranslator()
        {
            fontData = new TextData[ LanguageEx.Count ];
        }
        
        public string Key { get { return key; } }
        
        private TextData defaultTextData;
        public TextData DefaultTextData
        {
            get
            {
                // Rebuilt lazily from the Text component whenever it is missing or empty, so it
                // stays null while no Text is attached.
                if ( defaultTextData == null || defaultTextData.IsEmpty() ) defaultTextData = GetCurrentTextData();
                return defaultTextData;
            }
        }
        private TextData GetCurrentTextData()
        {
            var text = GetComponent<Text>();
            if ( text == null ) return null;
            return new TextData( text );
        }
        
        public TextData GetTextData( Language? forceLanguage = null )
        {
            var targetLanguage = forceLanguage == null ? TargetLanguage : forceLanguage.Value;
            CheckFontDataSize( targetLanguage );
            // Missing entries and empty entries both fall back to the default settings.
            if ( ContainTextData( targetLanguage ) == false ) return DefaultTextData;
            return fontData[ (int)targetLanguage ];
        }

        public void SetTextData( Language language, TextData textData )
        {
            CheckFontDataSize( language );
            fontData[ (int)language ] = textData;
        }
        
        public void RemoveTextData( Language language )
        {
            CheckFontDataSize( language );
            fontData[ (int)language ] = null;
        }

        public bool ContainTextData( Language language )
        {
            CheckFontDataSize( language );
            if ( fontData[ (int)language ] == null || fontData[ (int)language ].IsEmpty() )
            {
                return false;
            }
            return true;
        }

        private void CheckFontDataSize( Language language )
        {
            // A stored array too short for the index is replaced by one with LanguageEx.Count
            // slots, and the existing entries are copied over in order; every accessor calls this
            // before indexing.
            if ( fontData.Length <= (int)language )
            {
                var grown = new TextData[ LanguageEx.Count ];
                for ( var i = 0; i < fontData.Length; i++ )
                {
                    if ( i < grown.Length ) grown[ i ] = fontData[ i ];
                }
                fontData = grown;
            }
        }
        
        public void ApplyTranslate( Language? forceLanguage = null )
        {
            var textData = GetTextData( forceLanguage );
            ChangeToTranslated( key, textData, forceLanguage );
        }
        
        public void ApplyTranslateWithOutFontData( Language? forceLanguage = null )
        {
            // Uses the Text component's current settings and ignores any per-language data.
            var textData = GetCurrentTextData();
            ChangeToTranslated( key, textData, forceLanguage );
        }

        private void Awake()
        {
            if(GameSystem.IsInitialized == false)GameSystem.Initialize();
            // Captured here, before any translation is applied, so the default reflects the Text
            // as authored.
            defaultTextData = GetCurrentTextData();
            GameSystem.RegisterObject(this);
        }

        private void OnEnable()
        {
            // Translation runs only on the first enable; language changes after that arrive
            // through the message handler.
            if ( isAppliedOnEnable == false )
            {
                isAppliedOnEnable = true;
                ApplyTranslate();
            }

            if ( GetComponents<TextTranslator>().Length > 1 )
            {
                Debug.LogWarning("TextTranslator is DisallowMultipleComponent : " + HierarchyName );
            }
        }

        private void OnDestroy()
        {
            if(GameSystem.IsInitialized) GameSystem.UnregisterObject(this);
        }

        [Handler]
        private void OnChangeLanguage( ChangeLanguageMessage msg )
        {
            // A disabled translator neither stores the new language nor reapplies the translation.
            if ( enabled )
            {
                language = msg.language;
                ApplyTranslate();
            }
        }

        public void SetTextTranslator(Text text, string localizeKey, params object[] args)
        {
            // Replaces the key and the format arguments, then translates right away.
            key = localizeKey;
            language = TargetLanguage;
            SetStringFormatArgs(args);
            var textData = GetTextData();
            ChangeToTranslated(localizeKey, textData);
        }
    }
}
