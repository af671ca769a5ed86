using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace ZenviRen.Sound
{
	public partial class SoundTag
	{
		/// <summary>
		/// The sound groups this object plays, with their sound type and delay.
		/// </summary>
		public List<SoundTagInfo> SoundInfos = new List<SoundTagInfo>();

		/// <summary>
		/// The particle loops started by PlaySoundGroup, stopped by StopLoop.
		/// </summary>
		private List<SoundGroupVariation> variations = new List<SoundGroupVariation>();
	}
}
