/*
 * Shows and hides flame and frozen ground effects on the battlefield in response to presentation
 * messages, following the battlefield-effect graphics setting. The requested type is kept in
 * currentEffectType even while the setting is off, so turning the setting on later can spawn it.
 * Turning the setting off despawns the instances but keeps the type. Each spawn first despawns any
 * previous instances, then takes up to two objects from EffectPrefabPool: a front effect under
 * frontLayer and a background effect under the battlefield background's transform. Registration
 * with GameSystem is tracked by isRegistered, so unregistering does nothing unless registration
 * went through.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using Melvezo;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 戦場エフェクト
    /// </summary>
    partial class BattlefieldEffect
    {
        // エフェクト再生用レイヤー
        Transform frontLayer;

        // 戦場背景
        BattlefieldBackground battlefieldBackground;
        /// <summary>
        /// Pooled instances currently shown; null when nothing of that layer is active, which is
        /// what DespawnExistingEffects checks before returning them.
        /// </summary>
        GameObject frontEffectGameObject;
        GameObject backgroundEffectGameObject;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BattlefieldEffect(BattlefieldBackground battlefieldBackground, Transform frontLayer)
        {
            // Both references become spawn parents later; the constructor neither registers nor
            // spawns anything.
            this.battlefieldBackground = battlefieldBackground;
            this.frontLayer = frontLayer;
        }

        // 登録済みフラグ
        bool isRegistered;

        // 現在のパーティクルタイプ
        BattlefieldEffectType currentEffectType;

        /// <summary>
        /// Reacts only to the battlefield-effect setting. On true it respawns the remembered type,
        /// and if that type is None it just clears anything shown. On false it removes instances
        /// but leaves currentEffectType intact for a later re-enable.
        /// </summary>
        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnHandle(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg)
        {
            if (msg.ConfigType != GraphicsConfigModule.ConfigType.BattlefieldEffect)
            {
                return;
            }

            if (msg.ConfigValue.GetValueBool())
            {
                ResetAndSpawnBattlefieldEffect(currentEffectType);
            }
            else
            {
                DespawnExistingEffects();
            }
        }

        /// <summary>
        /// 戦場エフェクトを使用するか
        /// If GraphicsConfig's 戦場エフェクト is false, return false
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool UseBattlefieldEffect()
        {
            // Read fresh on every call rather than cached, so show messages always follow the
            // current setting.
            return GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.BattlefieldEffect).GetValueBool();
        }

        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnHandle(ShowFlameBattlefieldMessage msg)
        {
            // With effects disabled only the type is recorded, so no object is spawned now but a
            // later config change to on shows flame.
            if (!UseBattlefieldEffect())
            {
                currentEffectType = BattlefieldEffectType.FlameGround;
                return;
            }
            ResetAndSpawnBattlefieldEffect(BattlefieldEffectType.FlameGround);
        }

        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnHandle(HideFlameBattlefieldMessage msg)
        {
            // Only despawn and clear the type when flame is the active type, so a hide-flame
            // message never removes a frost effect that replaced it, nor the type that lets a later
            // hide-frost message remove it.
            if (currentEffectType == BattlefieldEffectType.FlameGround)
            {
                DespawnExistingEffects();
                currentEffectType = BattlefieldEffectType.None;
            }
        }

        /// <summary>
        /// 凍結エフェクト表示
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Onhandle(ShowFrozenBattlefieldMesage msg)
        {
            // Same as flame: record frost as the active type without spawning while the setting is
            // off.
            if (!UseBattlefieldEffect())
            {
                currentEffectType = BattlefieldEffectType.FrozenGround;
                return;
            }

            ResetAndSpawnBattlefieldEffect(BattlefieldEffectType.FrozenGround);
        }

        /// <summary>
        /// 凍結エフェクト非表示
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnHandle(HideFrozenBattlefieldMesage msg)
        {
            // Despawn and reset the type to None only when frost is active, as for flame.
            if (currentEffectType == BattlefieldEffectType.FrozenGround)
            {
                DespawnExistingEffects();
                currentEffectType = BattlefieldEffectType.None;
            }
        }

        /// <summary>
        /// インスタンス注册
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RegisterSelf()
        {
            // Before GameSystem is initialized nothing is registered and isRegistered stays false.
            if (GameSystem.IsInitialized == false) return;
            GameSystem.RegisterObject(this);
            isRegistered = true;
        }

        /// <summary>
        /// インスタンス注销
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnregisterSelf()
        {
            // Skips objects that were never registered or were already unregistered, so repeated
            // calls are harmless.
            if (isRegistered == false) return;
            GameSystem.UnregisterObject(this);
            isRegistered = false;
        }

        /// <summary>
        /// 戦場エフェクトをリセットして再生成する
        /// </summary>
        /// <param name="effectType"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ResetAndSpawnBattlefieldEffect(BattlefieldEffectType effectType)
        {
            // 戦場エフェクトタイプを保持しておく
            currentEffectType = effectType;

            // 既に生成されている戦場エフェクトを削除する
            DespawnExistingEffects();
            
            // 戦場エフェクトを生成する
            SpawnBattlefieldEffect();
        }

        /// <summary>
        /// 戦場エフェクトを生成する
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SpawnBattlefieldEffect()
        {
            // Reached when the setting is turned on with no active type, for example after a hide
            // message reset it to None.
            if (currentEffectType == BattlefieldEffectType.None) return;

            // Either path from BattlefieldEffectPrefabPath may be empty; that layer is then
            // skipped and its field stays null.
            BattlefieldEffectPrefabPath prefabPath = new BattlefieldEffectPrefabPath(currentEffectType);

            // 前エフェクト
            SpawnFrontEffect(prefabPath.FrontEffectPrefabPath);

            // 背景エフェクト
            SpawnBattlefieldBackgroundEffect(prefabPath.BackgroundEffectPrefabPath);
        }

        /// <summary>
        /// 戦場背景エフェクト生成
        /// </summary>
        /// <param name="prefabPath"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SpawnBattlefieldBackgroundEffect(string prefabPath)
        {
            // With no path, backgroundEffectGameObject is left as it was, which is null after the
            // despawn in ResetAndSpawnBattlefieldEffect.
            if (prefabPath.IsNullOrEmpty()) return;

            // Parented under the background so the effect sits with the battlefield image rather
            // than the front layer.
            backgroundEffectGameObject = EffectPrefabPool.Spawn(prefabPath, battlefieldBackground.transform);
        }

        /// <summary>
        /// プレハブ経由で前エフェクト生成
        /// </summary>
        /// <param name="prefabPath"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SpawnFrontEffect(string prefabPath)
        {
            if (prefabPath.IsNullOrEmpty()) return;

            // Parented under frontLayer, the layer passed to the constructor.
            frontEffectGameObject = EffectPrefabPool.Spawn(prefabPath, frontLayer);
        }

        /// <summary>
        /// 戦場エフェクトを破棄する
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DespawnExistingEffects()
        {
            // 戦場背景エフェクト
            if (backgroundEffectGameObject != null)
            {
                // Each field is cleared after despawning, so a second call (hide after a
                // config-off, for example) does not hand the same pooled object back twice.
                EffectPrefabPool.Despawn(backgroundEffectGameObject);
                backgroundEffectGameObject = null;
            }

            // 背景前エフェクト
            if (frontEffectGameObject != null)
            {
                EffectPrefabPool.Despawn(frontEffectGameObject);
                frontEffectGameObject = null;
            }
        }
    }
}
