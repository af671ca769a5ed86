/*
 * Holds one censored word, read from JSON into its public field.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
	public class CensoredWordData
	{
		[JsonProperty]
		public string Word;
	}
}
