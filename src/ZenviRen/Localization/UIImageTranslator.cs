/*
 * Sets an Image's sprite to the one stored for the current or a forced language. The sprite array
 * is indexed by the Language value. Reset fills every slot with the Image's current sprite. Awake
 * applies the repository's language once. After Start registers the component with GameSystem,
 * each ChangeLanguageMessage handler call applies the sprite again using the message's language.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Data;

namespace ZenviRen.Localization
{
    [AddComponentMenu("Localization/UI Image Translator")]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Image))]
    public partial class UIImageTranslator : TranslatorBase
    {
        /// <summary>언어별 스프라이트. 인덱스는 Language 값.</summary>
        [SerializeField]
        private Sprite[] sprites;
        private Image image;

        public UIImageTranslator()
        {
        }

        public void ApplyTranslate(
            Language? forceLanguage = null)
        {
            // Falls back to English when no localization repository exists, and a forced language
            // overrides either choice.
            var language = Language.English;
            if (DB.LocalizationDataRepository != null)
            {
                language = DB.LocalizationDataRepository.TargetLanguage;
            }
            var targetLanguage = forceLanguage.HasValue ? forceLanguage.Value : language;


            // A language with no slot in the array leaves the sprite unchanged. For example, a
            // 3-element array ignores the language whose value is 3.
            if (sprites != null && sprites.Length > (int)targetLanguage)
            {
                // The lazy lookup covers calls made while the cached Image reference is still
                // null.
                if (image == null)
                {
                    image = GetComponent<Image>();
                }

                image.sprite = sprites[(int)targetLanguage];
            }
        }

        void Awake()
        {
            image = GetComponent<Image>();
            ApplyTranslate();
        }

        void Start()
        {
            GameSystem.RegisterObject(this);
        }

        void OnDestroy()
        {
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this);
            }
        }

        void Reset()
        {
            var sprite = GetComponent<Image>().sprite;
            // The array is sized by LanguageEx.Count so that each Language value indexes its own
            // slot.
            sprites = new Sprite[LanguageEx.Count];
            foreach (var language in LanguageEx.Values)
            {
                sprites[(int)language] = sprite;
            }
        }

        [Melvezo.Handler]
        void OnChangeLanguage(ChangeLanguageMessage msg)
        {
            ApplyTranslate(msg.language);
        }
    }

}
