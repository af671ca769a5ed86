/*
 * Plays a component's configured sounds by SoundType through SoundModule: Awake loads missing
 * sound groups, PlaySoundGroup starts matching entries, and looped ParticleLoop variations are
 * tracked so StopLoop, also run on destroy, can stop them.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace ZenviRen.Sound
{
	public partial class SoundTag : MonoBehaviour
	{
		private void Awake()
		{
			var module = Melvezo.GameSystem.FindModule<SoundModule>();
			var loadingOnceList = new List<string>();
			foreach (var info in SoundInfos)
			{
				if (!MasterAudio.SoundGroupExists(info.SoundGroupName))
				{
					loadingOnceList.Add(info.SoundGroupName);
				}
			}

			if (loadingOnceList.Count > 0)
			{
				// Missing groups are loaded together under the UsedUrgently label, and only when
				// at least one is missing.
				module.LoadSoundGroups("UsedUrgently", loadingOnceList.ToArray());
			}
		}

		public void PlaySoundGroup(SoundType type, MusicLane lane = MusicLane.Center)
		{
			foreach (var info in SoundInfos)
			{
				if (info.SType != type)
				{
					continue;
				}

				var module = Melvezo.GameSystem.FindModule<SoundModule>();
				if (type == SoundType.ParticleLoop)
				{
					// Looping entries keep the returned variation so StopLoop can find them; other
					// types fire and forget.
					var variation = module.PlaySoundByLane(info.SoundGroupName, lane, info.Delay).ActingVariation;
					variation.VarAudio.loop = true;
					variations.Add(variation);
					continue;
				}

				module.PlaySoundByLaneAndForget(info.SoundGroupName, lane, info.Delay);
			}
		}

		public void StopLoop()
		{
			foreach (var variation in variations)
			{
				if (!variation.IsPlaying)
				{
					continue;
				}

				variation.Stop(false, false);
			}

			variations = new List<SoundGroupVariation>();
		}
        
		private void OnDestroy()
		{
			StopLoop();
		}
	}
}
