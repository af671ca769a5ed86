using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using ZenviRen.Data;
using EvtaRel.Data;
using ZenviRen.Sound;
using static ZenviRen.Data.DB;


namespace ZenviRen.UI.DeckEditor
{
	/// <summary>
	/// 카드 필터 Ability
	/// </summary>
	public class CardFilterAbility : CardFilterGroup
	{
		/// <summary>
		/// 토글 형식의 Sample (오브젝트 복제로 사용 됨)
		/// </summary>
		[SceneObject("./ToggleItem_Sample")]
		private Toggle	toggleItemSample;

		/// <summary>
		/// 토글 그룹
		/// </summary>
		[SceneObject("./ToggleGroup")]
		private ToggleGroup	toggleGroup;

		/// <summary>
		/// 선택된 토글 유형
		/// </summary>
		[SceneObject("./ToggleSelectType")]
		private Toggle	toggleSelectType;


		/// <summary>
		/// OnValueChanged를 처리할지 할지의 여부 (내부적으로 동시 접근 방지용)
		/// </summary>
		private bool	isStopOnValueChanged;


		


		/// <summary>
		/// Ability 번역값 테이블
		/// </summary>
		private Dictionary<AbilityTag, string> localizedByAbility = 
		new Dictionary<AbilityTag, string>() {
			{ AbilityTag.None, "AbilityTag/None" },
			{ AbilityTag.AttackOnEntered, "AbilityTag/AttackOnEntered" },
			{ AbilityTag.MultiAttackOnEntered, "AbilityTag/MultiAttackOnEntered" },
			{ AbilityTag.AttackOnTurnEnded, "AbilityTag/AttackOnTurnEnded" },
			{ AbilityTag.AbilityOnTurnEnded, "AbilityTag/AbilityOnTurnEnded" },
			{ AbilityTag.DenialOnEntered, "AbilityTag/DenialOnEntered" },
			{ AbilityTag.MultiDenialOnEntered, "AbilityTag/MultiDenialOnEntered" },
			{ AbilityTag.Etc, "AbilityTag/Etc" },
			{ AbilityTag.AttackOnKnockOut, "AbilityTag/AttackOnKnockOut" },
			{ AbilityTag.AbilityOnKnockOut, "AbilityTag/AbilityOnKnockOut" },
			{ AbilityTag.EnhanceCharacter, "AbilityTag/EnhanceCharacter" },
			{ AbilityTag.CallReinforcement, "AbilityTag/CallReinforcement" },
			{ AbilityTag.Transform, "AbilityTag/Transform" }
		};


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
				return FilterType.Ability;
			}
		}
		
		/// <summary>
		/// 토글이 모두 체크가 되었는지의 여부
		/// </summary>
		public override bool			IsAllOn
		{
			get
			{
				// Treats an empty toggle list as all on, since no toggle is off.
				return toggleList.FindAll(x => x.isOn == false).Count == 0;
			}
		}
		#endregion


		//********************************************************************************
		// 메시지 핸들러
		//********************************************************************************
		#region 메시지 핸들러
		/// <summary>
		/// 초기화 합니다. <see cref="MonoBehaviour.Awake"/>를 참조 하세요.
		/// </summary>
		protected override void		Awake()
		{
			base.Awake();

			// 그룹 내에서 토글 리스트 관리에서 제거
			toggleList.Remove(toggleSelectType);
			// The select-all toggle and the hidden sample are removed so that toggle index i
			// matches bit i in GetFilter and SetFilter.
			toggleList.Remove(toggleItemSample);
			
			// 기본 토글 Sample은 비활성화
			toggleItemSample.SetActive(false);
			
			// Clears any listener wired before Awake so the select-all handler runs once per
			// change.
			toggleSelectType.onValueChanged.RemoveAllListeners();
			toggleSelectType.onValueChanged.AddListener(OnValueChangedSelectType);	
		}

		/// <summary>
		/// 토글들을 생성합니다.
		/// </summary>
		protected override void		CreateToggles()
		{
			// Enum 소스가 순서대로 정의되어 있기 때문에, 순차적으로 GetValues를 읽어서 토글을 생성한다.

			var	list = Enum.GetValues(typeof(AbilityTag)).Cast<AbilityTag>();

			// Toggles are created in enum declaration order, so an ability's bit position depends
			// on its order in AbilityTag; reordering the enum changes saved masks.
			foreach (var item in list)
			{
				// 토글 생성 후 Text_Type 값 설정
				var	toggle = UnityEngine.Object.Instantiate(toggleItemSample, toggleGroup.transform);
				toggle.SetActive(true);
				toggle.onValueChanged.AddListener(OnValueChangedAbility);
				
				// Every AbilityTag value needs an entry in localizedByAbility, or this lookup
				// throws KeyNotFoundException.
				var	localizedName = localizedByAbility[item];
				// Falls back to showing the raw key when no translation exists.
				if (LocalizationDataRepository.Contains(localizedName))
					toggle.transform.FindChildByName<Text>("Text_Type").text = LocalizationDataRepository.TranslateText(localizedName);
				else
					toggle.transform.FindChildByName<Text>("Text_Type").text = localizedName;
			}
		}
		#endregion


		//********************************************************************************
		// Property
		//********************************************************************************
		#region Property
		/// <summary>
		/// 초기화를 합니다.
		/// </summary>
		public override void		Initialize()
		{
			// The guard keeps the handlers from playing click sounds and resetting the select-all
			// toggle while values are set in bulk.
			isStopOnValueChanged = true;
			
			toggleList.ForEach(x => x.isOn = true);
			toggleSelectType.isOn = true;

			isStopOnValueChanged = false;
		}

		/// <summary>
		/// 현재 필터 값 가져오기
		/// </summary>
		/// <returns>현재 필터 값을 반환한다.</returns>
		public override int		GetFilter()
		{
			// Bit i is set when toggle i is on; with all 13 tags on the mask is 0x1FFF. More than
			// 31 toggles would reach the sign bit and then wrap.
			int		filter = 0;
			
			for (int i = 0; i < toggleList.Count; i++)
			{
				if (toggleList[i].isOn == true)
					filter |= (1 << i);
			}
			
			return filter;
		}

		/// <summary>
		/// 필터 값 설정하기 
		/// </summary>
		/// <param name="filter">설정할 필터</param>
		public override void	SetFilter(int filter)
		{
			// A zero mask is ignored and leaves the current toggles as they are, so "nothing
			// selected" cannot be restored through this method.
			if (filter == 0)
				return;

			// Raised before the loop so each toggle change does not recompute the select-all state
			// partway through.
			isStopOnValueChanged = true;

			for (int i = 0; i < toggleList.Count; i++)
				toggleList[i].isOn = (filter & (1 << i)) > 0 ? true : false;

			// 값이 설정되었기 때문에 bit 검증로직을 타지 않음 -> 전체 선택 여부를 체크해준다. 
			toggleSelectType.isOn = IsAllOn;
			
			isStopOnValueChanged = false;	// 내부적으로 OnValueChanged를 재진입 방지 하기 위한 방식
		}
		#endregion


		//********************************************************************************
		// Private
		//********************************************************************************
		#region Private
		/// <summary>
		/// 선택된 유형에 따른 처리
		/// </summary>
		/// <param name="value">선택된 위치값</param>
		private void	OnValueChangedSelectType(bool value)
		{
			// Skips changes made by Initialize, SetFilter or the ability handler itself.
			if (isStopOnValueChanged)
				return;

			SoundModule.PlayUISound(UISound.Click);
			// Set before changing the toggles so OnValueChangedAbility does not react to each one
			// and flip this toggle back.
			isStopOnValueChanged = true;

			if (value)
			{
				// 전체 선택이면, 모든 Toggle을 true로 변경한다.
				toggleList.ForEach(x => x.isOn = true);
			}
			else
			{
				// Turning select-all off leaves only the first toggle on, so the mask becomes 1
				// and not 0.
				toggleList.ForEach(x => x.isOn = false);
				// If toggleList is empty this index throws.
				toggleList[0].isOn = true;		// 전체인 0번째 Index를 On 처리
			}

			isStopOnValueChanged = false;
		}

		/// <summary>
		/// Ability Toggle 체크 처리
		/// </summary>
		/// <param name="value">선택된 위치값</param>
		private void	OnValueChangedAbility(bool value)
		{
			// Only user clicks reach here; bulk changes hold the guard.
			if (isStopOnValueChanged == false)
			{
				SoundModule.PlayUISound(UISound.Click);
				isStopOnValueChanged = true;

				// Syncs select-all to whether every ability is on; the guard stops
				// OnValueChangedSelectType from then changing all the toggles.
				toggleSelectType.isOn = IsAllOn;
				isStopOnValueChanged = false;
			}
		}
		#endregion
	}
}
