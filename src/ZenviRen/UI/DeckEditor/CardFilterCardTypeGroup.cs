using System;

using UnityEngine;
using UnityEngine.UI;


namespace ZenviRen.UI.DeckEditor
{
	/// <summary>
	/// 캐릭터, 인챈트, 시설, 주문 ContentSizeFitter과 HorizontalLayoutGroup를 조정해주는 필터 그룹
	/// </summary>
	public class CardFilterCardTypeGroup : CardFilterGroup
	{
		//********************************************************************************
		// Public
		//********************************************************************************
		#region Public
		/// <summary>
		/// 필터 유형
		/// </summary>
		public override FilterType		FilterType
		{
			get
			{
				return FilterType.CardType;
			}
		}

		/// <summary>
		/// 토글이 모두 체크가 되었는지의 여부
		/// </summary>
		public override bool			IsAllOn
		{
			get
			{
				// 캐릭터, 인챈트, 시설, 주문이 모두 On이어야 True를 반환한다.
				return toggleList[0].isOn;
			}
		}
		#endregion


		//********************************************************************************
		// 메시지 핸들러
		//********************************************************************************
		#region 메시지 핸들러
		/// <summary>
		/// 초기화 합니다. <see cref="MonoBehaviour.Awake"/>를 참조 모세요.
		/// </summary>
		protected override void		Awake()
		{
			// The layout group and size fitters are turned off and back on to force a size refresh
			// for the text before the base Awake runs.
			var	horizontalLayoutGroup = GetComponentInChildren<HorizontalLayoutGroup>();
			horizontalLayoutGroup.enabled = false;

			foreach (var item in toggleList)
			{
				ContentSizeFitter	toggleSizeFitter = item.GetComponent<ContentSizeFitter>();
				ContentSizeFitter	textSizeFitter = item.GetComponentInChildren<Text>().transform.GetComponent<ContentSizeFitter>();

				toggleSizeFitter.enabled = false;
				
				// 강제로 즉시 갱신
				textSizeFitter.enabled = false;
				// Re-enabling the text fitter makes it measure again right away.
				textSizeFitter.enabled = true;
				
				toggleSizeFitter.enabled = true;
			}

			horizontalLayoutGroup.enabled = true;

			// Runs after the layout refresh, unlike CardFilterAbility, which calls base.Awake
			// first.
			base.Awake();
		}
		#endregion


		//********************************************************************************
		// Property
		//********************************************************************************
		#region Property
		/// <summary>
		/// 초기화 한다.
		/// </summary>
		public override void	Initialize()
		{
			// Card Type 전체 선택으로 고정
			toggleList[0].isOn = true;
		}

		/// <summary>
		/// 현재 필터 값 가져오기
		/// 각 Bit 단위로 다른 의미를 가지므로, 직접 연산을 해서 구해준다.
		/// </summary>
		/// <returns>현재 필터 값을 반환한다.</returns>
		public override int		GetFilter()
		{
			int		filter = 0;
			
			// Toggles map to bit groups: index 0 gives 1|2|4 = 7, index 1 gives 1|2 = 3, and any
			// other index gives 4. The bits are OR'd, so toggles 1 and 2 together also give 7.
			for (int i = 0; i < toggleList.Count; ++i)
			{
				// 체크가 되어 있지 않은 경우는 pass
				if (toggleList[i].isOn == false)
					continue;

				if (i == 0)
				{
					filter |= 1;	// 캐릭터 Bit
					filter |= 2;	// 인챈트 Bit
					filter |= 4;	// 시설 Bit
				}
				else
				{
					if (i == 1)
					{
						filter |= 1;	// 캐릭터 Bit
						filter |= 2;	// 인챈트 Bit
					}
					else
						filter |= 4;	// 시설 Bit
				}
			}
			
			return filter;
		}

		/// <summary>
		/// 필터 값 설정하기 
		/// </summary>
		/// <param name="filter">설정할 필터</param>
		public override void	SetFilter(int filter)
		{
			// A zero mask leaves the toggles unchanged.
			if (filter == 0)
				return;

			int		checkBits;
			
			for (int i = 0; i < toggleList.Count; ++i)
			{
				checkBits = 0;

				// Uses the same index-to-bits table as GetFilter; the two must be kept in step.
				if (i == 0)
				{
					checkBits |= 1;
					checkBits |= 2;
					checkBits |= 4;
				}
				else
				{
					if (i == 1)
					{
						checkBits |= 1;
						checkBits |= 2;
					}
					else
						checkBits |= 4;
				}

				// filter에 위치하고 있는 Bit가 true라면 On 처리
				toggleList[i].isOn = filter == checkBits ? true : false;
			}
		}
		#endregion
	}
}
