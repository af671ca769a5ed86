/*
 * Inspector button, enabled only in play mode, that copies this component's sound settings onto
 * the running SoundModule in one pass.
 */
using ZenviRen.Sound;
using Sirenix.OdinInspector;
using UnityEngine;

public partial class SoundInspector : MonoBehaviour
{
	[DisableInEditorMode]
	[Button(ButtonSizes.Large)]
	public void ApplySettings()
	{
		var module = Melvezo.GameSystem.FindModule<SoundModule>();
		// Without a registered SoundModule it logs an error and changes nothing.
		if (module == null)
		{
			Debug.LogError("사운드 모듈을 찾지 못했습니다.");
			return;
		}

		module.BlendRatio = BlendRatio;
		module.UseSpatialBlend = UseSpatialBlend;
		module.SpeakerAngle = SpeakerAngle;
		module.WaitDuration = WaitDuration;
		module.SilentDuration = SilentDuration;
		module.FadeDuration = FadeDuration;
		module.MinVolume = MinVolume;
		module.PlayingTime = PlayingTime;
		module.SilentTime = SilentTime;
	}
}
