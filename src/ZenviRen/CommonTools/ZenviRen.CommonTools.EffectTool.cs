using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Melvezo;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace ZenviRen.CommonTools
{
	/// <summary>
	/// 특효 구조
	/// Root : EffectController, SoundTag, 특수효과 스크립트
	/// Else : EffectBase, 각종 부가 효과 스크립트
	/// </summary>
	public static class EffectTool
	{
		#region Public Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static GameObject PlayInternal(Func<GameObject> spawnFromPoolFunc, bool autoDestroy = true,
			Action<GameObject> initAction = null, Action onComplete = null, MusicLane lane = MusicLane.Center,
			bool muteSound = false, bool isDelayed = false, float delay = 0f)
		{
			// 이펙트 객체 생성
			var effectObject = spawnFromPoolFunc();
			// Activated before EffectPolisher.Process and the controller setup, so both work on a
			// live object; the delayed path below hides it again.
			effectObject.SetActive(true);

			// 이펙트 딜레이 초기화
			EffectPolisher.Process(ref effectObject);

			var effectController = effectObject.GetOrAddComponent<EffectController>();
			// Loop effects pass false here, so they stay alive until Destroy is called on them.
			effectController.SelfDestroyAfterComplete = autoDestroy;
			effectController.OnComplete = onComplete;

			// 생성된 이펙트를 홀더에 저장
			Holder.Add(effectController);

			// 딜레이 설정 시 딜레이 후 특효 플레이
			if (isDelayed)
			{
				// Kept hidden until the delay passes, but already registered in Holder and
				// returned to the caller at once, so the caller can keep or destroy it during the
				// delay; the delayed call targets the object, so Destroy and Despawn cancel it.
				effectObject.SetActive(false);
				DOVirtualEx.DelayedCallFix(delay, () =>
				{
					effectObject.SetActive(true);
					// Enabling the controller cleared its completion callback, so it is set again.
					effectController.OnComplete = onComplete;

					// In the delayed path initAction and sounds run only when the delay fires, not
					// at call time.
					initAction?.Invoke(effectObject);

					var soundTag = effectObject.GetComponent<SoundTag>();
					if (!muteSound && soundTag != null)
					{
						// Both the one-shot and the loop sound groups play in the lane given,
						// unless muteSound is set or the object has no SoundTag.
						soundTag.PlaySoundGroup(SoundType.Particle, lane);
						soundTag.PlaySoundGroup(SoundType.ParticleLoop, lane);
					}
				}, false).SetTarget(effectObject);

				return effectObject;
			}

			// 이펙트 초기화
			initAction?.Invoke(effectObject);

			// 이펙트 소리 재생
			var effectSoundTag = effectObject.GetComponent<SoundTag>();
			if (!muteSound && effectSoundTag != null)
			{
				effectSoundTag.PlaySoundGroup(SoundType.Particle, lane);
				effectSoundTag.PlaySoundGroup(SoundType.ParticleLoop, lane);
			}

			return effectObject;
		}

		/// <summary>
		/// Removes the effect from Holder and stops any looping sound before the object leaves, so
		/// a loop sound never outlives its effect.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Destroy(GameObject effectObj)
		{
			// 생성된 이펙트를 홀더에서 제거
			Holder.Remove(effectObj.GetComponent<EffectController>());
			DOTween.Kill(effectObj);

			var soundTag = effectObj.GetComponent<SoundTag>();
			if (soundTag != null) soundTag.StopLoop();

			var prefabTag = effectObj.GetComponent<PrefabTag>();

			// Objects whose PrefabTag sets UsePool go back to EffectPrefabPool; all others,
			// including ones with no PrefabTag, are destroyed outright.
			if (prefabTag != null && prefabTag.UsePool)
			{
				EffectPrefabPool.Despawn(effectObj, true);
			}
			else
			{
				Object.Destroy(effectObj);
			}
		}

		/// <summary>
		/// Like Destroy, but the effect always goes back to EffectPrefabPool; wash is passed on to
		/// the pool.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Despawn(GameObject effectObj, bool wash = true)
		{
			Holder.Remove(effectObj.GetComponent<EffectController>());
			DOTween.Kill(effectObj);

			var soundTag = effectObj.GetComponent<SoundTag>();
			if (soundTag != null) soundTag.StopLoop();

			EffectPrefabPool.Despawn(effectObj, wash);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float GetTotalDuration(GameObject gameObject)
		{
			// GetOrAddComponent adds an EffectController when the object lacks one, so this call
			// can change the object.
			var effectController = gameObject.GetOrAddComponent<EffectController>();
			return effectController.Duration;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float GetDuration(string path)
		{
			var original = EffectPrefabPool.GetOriginal(path);
			// Reads the pool's original prefab, so the duration is known without spawning; a
			// controller may be added to that original.
			var effectController = original.GetOrAddComponent<EffectController>();
			return effectController.Duration;
		}

		/// <summary>
		/// 이펙트 계속 재생, 각종 광원 이펙트 등에 주로 사용됨
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static GameObject PlayLoop(string effectPrefabName, Transform parent = null, Action<GameObject> initAction = null)
		{
			// The lane comes from the Character above the parent when it has a Slot, else from a
			// Slot above the parent, else Center. With no parent it is always Center.
			var lane = parent == null
				? MusicLane.Center
				: parent.GetComponentInParent<Character>() != null && parent.GetComponentInParent<Character>().Slot != null
					? (MusicLane)parent.GetComponentInParent<Character>().Slot.Column
					: parent.GetComponentInParent<Slot>() != null
						? (MusicLane)parent.GetComponentInParent<Slot>().Column
						: MusicLane.Center;

			// Loop effects never auto-destroy and have no onComplete callback.
			return PlayInternal(() => EffectPrefabPool.Spawn(effectPrefabName, parent, null),
				false, initAction, null, lane);
		}

		/// <summary>
		/// 이펙트 계속 재생, 각종 광원 이펙트 등에 주로 사용됨
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static GameObject PlayLoop(string effectPrefabName, Vector3 position, Quaternion rotation, Action<GameObject> initAction = null)
		{
			// With no parent, the lane is worked out from the world position instead.
			return PlayInternal(() => EffectPrefabPool.Spawn(effectPrefabName, string.Empty, string.Empty, position, rotation),
				false, initAction, null, SoundModule.CalculateLaneByPosition(position));
		}

		/// <summary>
		/// 0.xx초 이후 한번만 재생
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static GameObject PlayOnceDelayed(string effectPrefabName, float delay, Transform parent = null, bool autoDestroy = true,
			Action<GameObject> initAction = null, Action onComplete = null, bool muteSound = false)
		{
			var lane = parent == null
				? MusicLane.Center
				: parent.GetComponentInParent<Character>() != null && parent.GetComponentInParent<Character>().Slot != null
					? (MusicLane)parent.GetComponentInParent<Character>().Slot.Column
					: parent.GetComponentInParent<Slot>() != null
						? (MusicLane)parent.GetComponentInParent<Slot>().Column
						: MusicLane.Center;

			// Same lane rule as PlayLoop; passes isDelayed true so the effect is held hidden for
			// delay seconds.
			return PlayInternal(() => EffectPrefabPool.Spawn(effectPrefabName, parent, null),
				autoDestroy, initAction, onComplete, lane, muteSound, true, delay);
		}

		/// <summary>
		/// 한번만 재생
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static GameObject PlayOnce(string effectPrefabName, Transform parent = null, bool autoDestroy = true,
			Action<GameObject> initAction = null, Action onComplete = null, bool muteSound = false)
		{
			var lane = parent == null
				? MusicLane.Center
				: parent.GetComponentInParent<Character>() != null && parent.GetComponentInParent<Character>().Slot != null
					? (MusicLane)parent.GetComponentInParent<Character>().Slot.Column
					: parent.GetComponentInParent<Slot>() != null
						? (MusicLane)parent.GetComponentInParent<Slot>().Column
						: MusicLane.Center;

			return PlayInternal(() => EffectPrefabPool.Spawn(effectPrefabName, parent, null),
				autoDestroy, initAction, onComplete, lane, muteSound);
		}

		/// <summary>
		/// 한번만 재생
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static GameObject PlayOnce(string effectPrefabName, Transform parent, Vector3 position, Quaternion rotation,
			bool autoDestroy = true, Action<GameObject> initAction = null, Action onComplete = null)
		{
			var lane = parent == null
				? MusicLane.Center
				: parent.GetComponentInParent<Character>() != null && parent.GetComponentInParent<Character>().Slot != null ? (MusicLane)parent.GetComponentInParent<Character>().Slot.Column :
				parent.GetComponentInParent<Slot>() != null ? (MusicLane)parent.GetComponentInParent<Slot>().Column :
				MusicLane.Center;

			// This overload does not take muteSound, so its sound always plays when a SoundTag is
			// present.
			return PlayInternal(() => EffectPrefabPool.Spawn(effectPrefabName, parent, string.Empty, position, rotation),
				autoDestroy, initAction, onComplete, lane);
		}

		/// <summary>
		/// 한번만 재생
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static GameObject PlayOnce(string effectPrefabName, Vector3 position, Quaternion rotation,
			bool autoDestroy = true, Action<GameObject> initAction = null, Action onComplete = null)
		{
			// position to lane
			return PlayInternal(() => EffectPrefabPool.Spawn(effectPrefabName, string.Empty, string.Empty, position, rotation),
				autoDestroy, initAction, onComplete, SoundModule.CalculateLaneByPosition(position));
		}

		#endregion //Public Methods
	}
}
