/*
 * Handles a live notice message by picking the text for the current target language and
 * dispatching a request to open the live notice popup with that text.
 */
using Melvezo;

namespace ZenviRen
{
	internal class LiveNoticeModule : Module
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LiveNoticeModule()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Handler]
		void OnHandle(LiveNoticeMessage msg)
		{
			string locale = Localization.LanguageEx.ToLocaleCode(Data.DB.LocalizationDataRepository.TargetLanguage);

			string message = null;
			// There is no fallback to another locale. If the current locale code has no entry, or
			// its text is empty, no popup opens.
			if (msg.LocaleMessages.ContainsKey(locale))
			{
				message = msg.LocaleMessages[locale];
			}

			if (message.IsNullOrEmpty())
				return;

			var openMsg = new UI.Modal.ModalModule.OpenLiveNoticePopup();
			openMsg.NoticeMessage = message;
			openMsg.Dispatch();
		}
	}
}
