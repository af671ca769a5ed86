/*
 * Editor button that sets the weight of every variation in child DynamicSoundGroups to the voices
 * value and logs how many changed; groups with more than one variation are skipped.
 */
using System.Collections.Generic;
using ZenviRen.Sound;
using DarkTonic.MasterAudio;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ZenviRen.Sound
{
	[RequireComponent(typeof(DynamicSoundGroupCreator))]
	public partial class DynamicSoundGroupCreatorHelper : MonoBehaviour 
	{
		public DynamicSoundGroupCreator DynamicCreator => GetComponent<DynamicSoundGroupCreator>();

		[Button]
		public void ChangeVoices()
		{
			var count = 0;
			var childGroups = transform.GetComponentsInChildren<DynamicSoundGroup>();
			var groups = new List<DynamicSoundGroup>();
			groups.AddRange(childGroups);
			foreach (var group in groups)
			{
				// Only groups with zero or one variation are changed, so count equals groups
				// updated.
				if (group.groupVariations.Count > 1)
				{
					continue;
				}

				foreach (var variation in group.groupVariations)
				{
					variation.weight = voices;
					++count;
				}
			}

			Debug.Log($"{count} 개의 사운드의 보이스 수를 {voices}개로 조정했습니다.");
		}

		public class SoundToggleGroup
		{
		}
	}
}
