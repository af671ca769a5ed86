/*
 * Holds tween durations, a scale and DOTween ease curves for character presentation. The values
 * are filled by Newtonsoft.Json: JsonProperty lets the deserializer use the private setters, so
 * outside code can only read them.
 */
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenviRen.Data
{
	public class CharacterPresentationData
	{
		public CharacterPresentationData()
		{
		}
		
		[LineHeader("캐릭터 등장"), JsonProperty] 
		public float SynergyBlinkDuration { get; private set; }
		
		[LineHeader("캐릭터 공방"), JsonProperty] 
		public float CharacterCombatReturnDuration { get; private set; }
		
		[LineHeader("캐릭터 IDLE"), JsonProperty]
		public float CharacterIdleScale { get; private set; }
		[JsonProperty] 
		public float CharacterIdleDuration { get; private set; }
		/// <summary>
		/// StringEnumConverter means the JSON gives the Ease member by name as a string instead of
		/// its number, and an unrecognised name makes deserialization fail.
		/// </summary>
		[JsonProperty, JsonConverter(typeof(StringEnumConverter))] 
		public Ease CharacterIdleEase { get; private set; }
		
		[LineHeader("캐릭터 자리 이동"), JsonProperty] 
		public float CharacterSwapDuration { get; private set; }
		[JsonConverter(typeof(StringEnumConverter)), JsonProperty] 
		public Ease CharacterSwapEase { get; private set; }
		
		[LineHeader("캐릭터 체력, 모랄 변동"), JsonProperty]
		public float CharacterSetHPDuration { get; private set; }
	}
}
