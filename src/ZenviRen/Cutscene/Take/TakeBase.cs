/*
 * Base of every cutscene take: subclasses add their shots to a CutsceneController for a given
 * dialogue, and may expose localizable texts or refuse skipping. Initialize stores a key and
 * format parameters. The parameters take effect in GetTranslatedText only if Initialize ran before
 * it.
 */
using System;
using static ZenviRen.Data.DB;
using EvtaRel;
using Melvezo;

namespace ZenviRen.Cutscene.Take
{
    public abstract class TakeBase
    {
        private string dialogueKey;
        private string[] parameters;

        /// <summary>
        /// Which leader a leader speech take is about; SayLeader and HideLeaderSpeechBubble read it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public ZenviRen.DuelScene.Leader.SpeechTarget SpeechTarget;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected TakeBase()
        { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Initialize(string dialogueKey, string[] parameters)
        {
            this.dialogueKey = dialogueKey;
            this.parameters = parameters;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected string GetTranslatedText(string localizeKey, string userName)
        {
            string text = null;
            do
            {
                // Looks up the key in the current target language, treats a null result as empty,
                // replaces the _USER_NAME placeholder, then formats with the parameters only when
                // Initialize supplied them. For example, "Hi _USER_NAME {0}" with userName "P1"
                // and parameters ["3"] becomes "Hi P1 3". A placeholder index beyond the
                // parameters throws FormatException.
                text = LocalizationDataRepository.TranslateText(localizeKey, LocalizationDataRepository.TargetLanguage);
                text = text ?? string.Empty;
                text = text.Replace("_USER_NAME", userName);
                if (parameters != null)
                {
                    text = string.Format(KoreanFormatter.CurrentInfo, text, parameters);
                }
            } while (false);
            return text;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual LocalizableText[] GetLocalizables()
        {
            // Takes with no localizable text keep this null default.
            return null;
        }

        /// <summary>
        /// Adds the shots of this take to the controller for the given dialogue.
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="dialogue"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public abstract void CreateShots(CutsceneController controller, DialogueBase dialogue);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual bool IsSkippable()
        {
            // Takes are skippable unless they override this, as Show and Yield do.
            return true;
        }
    }
}
