using UnityEngine;

namespace ZenviRen.Sound
{
	public partial class DynamicSoundGroupCreatorHelper
	{
		/// <summary>
		/// The voice count ChangeVoices gives every single-variation group, as its weight.
		/// </summary>
		[SerializeField] private int voices = 1;
	}
}
