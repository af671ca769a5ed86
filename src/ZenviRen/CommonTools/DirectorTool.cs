/*
 * Spawns timeline effect prefabs from EffectPrefabPool, plays them through a
 * PlayableDirectorHelper, and either returns them to the pool or destroys them. Each public Play
 * method wraps its spawn call in a function and hands it, along with an init callback, to
 * PlayInternal. PlayInternal activates the object, runs EffectPolisher, requires a
 * PlayableDirector, registers the helper with Holder and starts playback. Destroy is the
 * counterpart: it removes the helper from Holder, kills DOTween tweens that target the object, and
 * then despawns or destroys it.
 */
using System;
using System.Runtime.CompilerServices;
using ZenviRen.Presentation;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.CommonTools
{
    /// <summary>
    // 연출 오브젝트를 생성하거나 삭제, 재생 시킬 수 있는 메소드들로 구성된 스태틱 클래스입니다.
    // 오브젝트 풀링을 이용하여 프리팹 이름을 키값으로 사용하여 액세스하며 생성 비용을 최소화시킵니다.
    /// </summary>
    public static class DirectorTool
    {
        #region 메서드-Presentation

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PlayableDirectorHelper PlayOnceDelayed(string prefabPath, Transform parent, float delay, Action<GameObject> initAction = null, Action onComplete = null, bool autoDestroy = true)
        {
            // Spawning is deferred inside a lambda so that PlayInternal controls exactly when the
            // object is taken from the pool.
            Func<GameObject> spawnFromPoolFunc = () => EffectPrefabPool.Spawn(prefabPath, parent, null);
            Action<GameObject> initActionWrapper = (GameObject obj) =>
            {
                ParticleSystem[] particleSystems = obj.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particle in particleSystems)
                {
                    // Pooled instances may keep particle time from an earlier play, so every child
                    // particle system is rewound to zero before the caller's init runs.
                    particle.time = 0.0f;
                }
                if (initAction != null)
                {
                    initAction(obj);
                }
            };

            return PlayInternal(spawnFromPoolFunc, initActionWrapper, onComplete, autoDestroy, isDelayed: true, delay: delay);
        }
        

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PlayableDirectorHelper PlayOnce(string prefabPath, Transform parent, Action<GameObject> initAction = null, Action onComplete = null, bool autoDestroy = true)
        {
            Func<GameObject> spawnFromPoolFunc = () => EffectPrefabPool.Spawn(prefabPath, parent, null);

            return PlayInternal(spawnFromPoolFunc, initAction, onComplete, autoDestroy);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PlayableDirectorHelper PlayOnce(string prefabPath, Vector3 worldPosition, Quaternion rotation, Action<GameObject> initAction = null, Action onComplete = null, bool autoDestroy = true)
        {
            // This overload passes empty strings and a world position and rotation to the pool
            // instead of a parent transform.
            Func<GameObject> spawnFromPoolFunc = () => EffectPrefabPool.Spawn(prefabPath, string.Empty, string.Empty, worldPosition, rotation);

            return PlayInternal(spawnFromPoolFunc, initAction, onComplete, autoDestroy);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PlayableDirectorHelper PlayLoop(string prefabPath, Transform parent, Action<GameObject> initAction = null, Action onComplete = null)
        {
            Func<GameObject> spawnFromPoolFunc = () => EffectPrefabPool.Spawn(prefabPath, parent, null);
            Action<GameObject> initActionWrapper = (GameObject obj) =>
            {
                if (initAction != null)
                {
                    initAction(obj);
                }
                // The Loop wrap mode is set after the caller's init, so it overrides any wrap mode
                // that init chose.
                PlayableDirector director = obj.GetComponent<PlayableDirector>();
                if (director != null)
                {
                    director.extrapolationMode = DirectorWrapMode.Loop;
                }
            };

            // autoDestroy is false, so a looping effect stays alive until Destroy is called
            // explicitly.
            return PlayInternal(spawnFromPoolFunc, initActionWrapper, onComplete, false);
        }

        #endregion 메서드-Presentation

        #region 메서드-내부

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static PlayableDirectorHelper PlayInternal(Func<GameObject> spawnFromPoolFunc, Action<GameObject> initAction, Action onComplete, bool autoDestroy, bool isDelayed = false, float delay = 0.0f)
        {
            GameObject obj = spawnFromPoolFunc();

            // The object is activated before EffectPolisher and the init callback run, so they
            // always see it active.
            obj.SetActive(true);
            EffectPolisher.Process(ref obj);

            if (obj.GetComponent<PlayableDirector>() == null)
            {
                DLogManager.LogError(obj.transform.name + "는 타임라인을 갖지 않습니다.");
                // The caller receives null here, and no helper or completion callback is set up.
                return null;
            }

            if (initAction != null)
            {
                initAction(obj);
            }

            // A pooled object can still carry the helper from an earlier spawn, and Reset is
            // called on it before the new completion callback is attached.
            PlayableDirectorHelper helper = obj.GetOrAddComponent<PlayableDirectorHelper>();

            Holder.Add(helper);
            helper.Reset();
            helper.SetOnComplete(() =>
            {
                // When autoDestroy is true, the object goes back through Destroy before the
                // caller's onComplete runs.
                if (autoDestroy)
                {
                    Destroy(obj);
                }
                if (onComplete != null)
                {
                    onComplete();
                }
            });

            if (isDelayed)
            {
                // For a delayed play, the object is hidden and paused, then reactivated and played
                // once the delay passes.
                obj.SetActive(false);
                helper.Pause();

                // SetTarget(obj) ties the delayed call to the object, so DOTween.Kill(timelineObj)
                // in Destroy also cancels a start that is still pending.
                DOVirtualEx.DelayedCallFix(delay, () =>
                {
                    obj.SetActive(true);
                    helper.Play();
                }).SetTarget(obj);
            }
            else
            {
                helper.Play();
            }

            return helper;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetDuration(string path)
        {
            // The duration is read from the original prefab rather than a spawned instance, and a
            // helper is added to that original if it lacks one.
            GameObject original = EffectPrefabPool.GetOriginal(path);

            return original.GetOrAddComponent<PlayableDirectorHelper>().Duration;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(GameObject timelineObj)
        {
            if (timelineObj == null)
            {
                return;
            }

            PlayableDirectorHelper helper = timelineObj.GetComponent<PlayableDirectorHelper>();

            Holder.Remove(helper);
            DOTween.Kill(timelineObj);
            
            // Objects with a PrefabTag whose UsePool is set go back to the pool; everything else,
            // including objects without a tag, is destroyed outright.
            PrefabTag prefabTag = timelineObj.GetComponent<PrefabTag>();

            if (prefabTag != null && prefabTag.UsePool)
            {
                EffectPrefabPool.Despawn(timelineObj);
            }
            else
            {
                UnityEngine.Object.Destroy(timelineObj);
            }
        }

        #endregion 메서드-내부
    }
}
