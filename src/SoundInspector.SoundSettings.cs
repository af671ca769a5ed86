/*
 * Keeps the sound inspector's tunable values as serialized private fields, so they can be edited
 * in the Unity inspector without being exposed to other code.
 */
using UnityEngine;

public partial class SoundInspector
{
	// Values ApplySettings copies into the running SoundModule.
	[SerializeField] private float BlendRatio;
	[SerializeField] private bool UseSpatialBlend;
	[SerializeField] private float SpeakerAngle;
	[SerializeField] private float WaitDuration;
	[SerializeField] private float SilentDuration;
	[SerializeField] private float FadeDuration;
	[SerializeField] private float MinVolume;
	[SerializeField] private float PlayingTime;
	[SerializeField] private float SilentTime;
}
