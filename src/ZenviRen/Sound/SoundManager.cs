/*
 * Plain data types: a sound group description read from JSON, a song name with a time in seconds,
 * and an empty message type.
 */
using Melvezo;
using Newtonsoft.Json;

namespace ZenviRen.Sound {
	public class SoundGroupData {
		/// <summary>
		/// JsonProperty lets Newtonsoft.Json set these private setters during deserialization.
		/// </summary>
		[JsonProperty]
		public string SoundGroupName {
			get;
			private set;
		}

		[JsonProperty]
		public string BundleName {
			get;
			private set;
		}

		[JsonProperty]
		public string BusName {
			get;
			private set;
		}
	}

	public class PlaylistRecord {
		public string SongName;
		public float LastTimeInSec;
	}

	public class VoiceDownloadComplete : MessageBase {
	}
}
