using System.Collections.Generic;
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace ZenviRen.Data
{
	/// <summary>
	/// Holds the loot-box reveal tuning read from JSON. The setters are private, so values come
	/// only from deserialization via JsonProperty; any float missing from the JSON stays 0, which
	/// gives an instant step. Ease values are stored as enum names through StringEnumConverter, not
	/// numbers.
	/// </summary>
	public class RandomBoxGetPresentationData
	{
		//카드가 화면 가운데로 날아올 때 아래의 시간차로 날아온다
		[JsonProperty][LineHeader("카드가 화면 가운데로 날아올 때, 아래의 시간차로 날아온다")]
		public float CardRotatingAppearGap { get; private set; }

		//카드가 화면 가운데로 날아올 때 걸리는 시간
		[JsonProperty][LineHeader("카드가 화면 가운데로 날아올 때, 걸리는 시간")]
		public float CardRotatingAppearInDuration { get; private set; }
		//카드가 화면 가운데로 날아올 때 이동의 Ease
		[JsonConverter(typeof(StringEnumConverter))][JsonProperty][LineHeader("카드가 화면 가운데로 날아올 때, 이동의 Ease")]
		public Ease CardRotatingAppearInMoveEase { get; private set; }
		//카드가 화면 가운데로 날아올 때 회전의 Ease
		[JsonConverter(typeof(StringEnumConverter))][JsonProperty][LineHeader("카드가 화면 가운데로 날아올 때, 회전의 Ease")]
		public Ease CardRotatingAppearInRotateEase { get; private set; }

		//카드가 화면 가운데로 날아온 뒤 잠시 기다리는 시간
		[JsonProperty][LineHeader("카드가 화면 가운데로 날아온 뒤, 잠시 기다리는 시간")]
		public float CardRotatingAppearHoldDuration { get; private set; }

		//카드가 화면 밖으로 날아갈 때 걸리는 시간
		[JsonProperty][LineHeader("카드가 화면 밖으로 날아갈 때, 걸리는 시간")]
		public float CardRotatingAppearOutDuration { get; private set; }
		//카드가 화면 밖으로 날아갈 때 이동의 Ease
		[JsonConverter(typeof(StringEnumConverter))][JsonProperty][LineHeader("카드가 화면 밖으로 날아갈 때, 이동의 Ease")]
		public Ease CardRotatingAppearOutMoveEase { get; private set; }
		//카드가 화면 밖으로 날아갈 때 회전의 Ease
		[JsonConverter(typeof(StringEnumConverter))][JsonProperty][LineHeader("카드가 화면 밖으로 날아갈 때, 회전의 Ease")]
		public Ease CardRotatingAppearOutRotateEase { get; private set; }
        
		//카드가 화면 가운데로 슬라이딩할 때 첫 카드 등장까지의 딜레이
		[JsonProperty][LineHeader("카드가 화면 가운데로 슬라이딩할 때, 첫 카드 등장까지의 딜레이")]
		public float CardSlidingAppearDelay { get; private set; }
		//카드가 화면 가운데로 슬라이딩할 때 아래의 시간차로 슬라이딩 한다
		[JsonProperty][LineHeader("카드가 화면 가운데로 슬라이딩할 때, 아래의 시간차로 슬라이딩 한다")]
		public float CardSlidingAppearGap { get; private set; }
		//카드가 화면 가운데로 슬라이딩할 때 걸리는 시간
		[JsonProperty][LineHeader("카드가 화면 가운데로 슬라이딩할 때, 이동에 걸리는 시간")]
		public float CardSlideToCenterDuration { get; private set; }
		//카드가 화면 가운데로 슬라이딩할 때 이동의 Ease
		[JsonProperty][JsonConverter(typeof(StringEnumConverter))][LineHeader("카드가 화면 가운데로 슬라이딩할 때, 이동의 Ease")]
		public Ease CardSlideToCenterEase { get; private set; }
        
		//카드가 자기 자리로 슬라이딩할 때 걸리는 시간
		[JsonProperty][LineHeader("카드가 자기 자리로 슬라이딩할 때, 이동에 걸리는 시간")]
		public float CardSlideToTemplateDuration { get; private set; }
		//카드가 자기 자리로 슬라이딩할 때 이동의 Ease
		[JsonProperty][JsonConverter(typeof(StringEnumConverter))][LineHeader("카드가 자기 자리로 슬라이딩할 때, 이동의 Ease")]
		public Ease CardSlideToTemplateEase { get; private set; }

		//카드를 열고 디테일 카드가 보이기 까지의 딜레이
		[JsonProperty][LineHeader("카드를 열고 디테일 카드가 보이기 까지의 딜레이")]
		public float ShowDetailCardDelay { get; private set; }

		//이펙트의 등급별 색상
		[JsonProperty(ItemConverterType = typeof(ColorJsonConverter))][LineHeader("이펙트의 등급별 색상")]
		public Dictionary<string, Color> EffectColors { get; private set; }

		/// <summary>
		/// EffectColors is keyed by rarity string, and each colour value is read through
		/// ColorJsonConverter.
		/// </summary>
		public RandomBoxGetPresentationData()
		{
			// Starts as an empty map so that when the JSON has no EffectColors entry, readers see
			// an empty dictionary instead of null. A rarity missing from the JSON is still absent
			// here, so lookups should tolerate a missing key.
			EffectColors = new Dictionary<string, Color>();
		}
	}
}
