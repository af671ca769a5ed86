/*
 * Keeps leader speech entries keyed by string and retranslates all of them lazily whenever the
 * localization repository's target language differs from the one last applied.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Localization;
using IxmeZa;

namespace ZenviRen.Data
{
    public class LeaderSpeechDataRepository
    {
        /// <summary>
        /// Start as empty dictionaries, so they can be read before any entries are added.
        /// </summary>
        public Dictionary<string, StageOptionData> StageOptionData { get; private set; } = new Dictionary<string, StageOptionData>();
        public Dictionary<string, SpeechAvailabilityData> SpeechAvailabilityTemplates { get; private set; } = new Dictionary<string, SpeechAvailabilityData>();

        private Dictionary<string, LeaderSpeechData> leaderSpeechData;

        private Language currentLanguage;
        
        public Dictionary<string, LeaderSpeechData> LeaderSpeechData
        {
			get
			{
				if (currentLanguage != DB.LocalizationDataRepository.TargetLanguage)
				{
					// Updated before SetLanguage runs so its loop, which reads this same getter,
					// sees matching languages and does not recurse.
					currentLanguage = DB.LocalizationDataRepository.TargetLanguage;
					
					SetLanguage();
				}

				return leaderSpeechData;
			}
			
			private set => leaderSpeechData = value;
        }

        private void SetLanguage()
        {
	        foreach (var leaderSpeech in LeaderSpeechData)
	        {
		        leaderSpeech.Value.SetLanguage(currentLanguage);
	        }
        }
    }
}
