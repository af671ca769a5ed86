/*
 * Shared lifecycle for pooled projectile effects. Initialize resolves the presentation data,
 * prefab path and duration. Fire then fetches the pooled object, resets its trails at the start
 * point, lets the subclass's MakePath animate it and plays its tagged sound. The object is spawned
 * lazily on first access and cached, and subclasses call Despawn when their path ends. Initialize
 * has to run before Fire or any GameObject access, because spawning uses PrefabPath.
 */
using System;
using ZenviRen.Sound;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public abstract partial class BaseProjectile
    {
        public float Duration { get; set; }
        public GameObject GameObject { get => GetObject(); } 
        public Transform Transform { get => GameObject.transform; }

        protected ProjectileType CurrentType;
        protected string PrefabPath;
        protected ProjectileBaseData ProjectileData;

        // 풀에서 한 번 꺼내어 재사용하는 투사체 오브젝트
        private GameObject gameObject;

        /// <summary>
        /// Moves obj from fromPosition to toPosition over duration and calls onArrive on arrival;
        /// each projectile kind draws its own path.
        /// </summary>
        protected abstract void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration);

        protected BaseProjectile(ProjectileType type)
        {
            CurrentType = type;
        }

        protected void Despawn()
        {
            while (true)
            {
                var go = GetObject();
                var projectController = go.GetComponent<ProjectileController>();

                // An object carrying a ProjectileController is finished through that controller
                // instead of being returned to EffectPrefabPool here.
                if (projectController != null)
                {
                    projectController.CompleteAction();
                    break;
                }

                EffectPrefabPool.Despawn(go);
                break;
            }
        }

        protected void SetTrailRendererStartPosition(GameObject obj, Vector3 fromPosition)
        {
            while (true)
            {
                // Includes inactive children and clears their old points, so a reused object does
                // not draw a trail from where it last was to the new start.
                var trailRenderers = obj.GetComponentsInChildren<TrailRenderer>(true);
                foreach (var trail in trailRenderers)
                    trail.Clear();
                break;
            }

            obj.transform.position = fromPosition;
        }
        public void Initialize(string prefabPath, ProjectileBaseData data = null)
        {
            // A null data argument falls back to the repository entry for this projectile's type,
            // and a null prefab path falls back to that data's prefab.
            ProjectileData = data ?? GetDefaultProjectileData(CurrentType);
            PrefabPath = prefabPath != null ? prefabPath : ProjectileData.ProjectilePrefab;
            Duration = ProjectileData.Duration;
        }

        public void Fire(Vector3 fromPosition, Vector3 toPosition, Action onArrive)
        {
            while (true)
            {
                var obj = GetObject();
                SetTrailRendererStartPosition(obj, fromPosition);
                MakePath(obj, fromPosition, toPosition, onArrive, Duration);
                SoundModule.PlayTagSound(obj);
                break;
            }
        }

        private GameObject GetObject()
        {
            while (true)
            {
                if (gameObject != null)
                    break;

                gameObject = EffectPrefabPool.Spawn(PrefabPath);
                break;
            }

            // Runs on every access, not only after spawning, and may replace the cached reference
            // since it is passed by ref.
            EffectPolisher.Process(ref gameObject);

            return gameObject;
        }

        private ProjectileBaseData GetDefaultProjectileData(ProjectileType type)
        {
            return PresentationDataRepository.Data.ProjectileData.GetData(type);
        }
    }
}
