/*
 * Holds a live notice as a map from locale code to message text. Parse builds it from a JSON array
 * whose first element is an object of string values.
 */
using System.Collections.Generic;
using Melvezo;
using Newtonsoft.Json.Linq;

namespace ZenviRen
{
	internal class LiveNoticeMessage : MessageBase
	{
		public readonly Dictionary<string, string> LocaleMessages;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LiveNoticeMessage(Dictionary<string, string> locale)
		{
			LocaleMessages = locale;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static LiveNoticeMessage Parse(string msg)
		{
			// Only the first array element is read and any later elements are ignored, so the
			// array needs at least one element.
			JToken jTokenMessage = JArray.Parse(msg).First;

			return new LiveNoticeMessage(
				jTokenMessage.ToObject<Dictionary<string, string>>()
			);
		}
	}
}
