/*
 * Plays the duel scene's trigger effects for board slots and leaders. PlayTriggerPrefab is the
 * main path: it resolves a parent Transform from a slot or leader and an EffectPosition, then
 * plays the prefab as a particle system or a timeline through PlayOnceInternal. It then applies
 * any colour variation and finally adjusts parenting or sort order in a post-process step. The
 * private message handlers schedule delayed white and red blinks on slots or leaders, and they
 * play a groggy timeline that can destroy itself when its card is removed. One query object is
 * shared by all damage-shake checks and is overwritten on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

/// <summary>
/// 土台となる発動演出モジュール。DuelSceneで使うためこれを継承することをおすすめ。
/// </summary>
// ReSharper disable once CheckNamespace
namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Derived modules build their sequences from these protected helpers. Each helper returns null
    /// instead of throwing when it has nothing to play on, so callers should check the returned
    /// GameObject.
    /// </summary>
    internal class TriggerShotModuleBase : Melvezo.Module
    {
        /// <summary>
        /// Parent used by PostProcessObject for world-position effects, so that they stop following
        /// the slot they were spawned under.
        /// </summary>
        [SceneObject("Root")] [UsedImplicitly]
        protected Transform Root;
        
        [SceneObject("Root/UILayers")] [UsedImplicitly]
        protected Transform UiLayers;
        
        [SceneObject("Root/CharacterLayer")] [UsedImplicitly]
        protected Transform CharacterLayer;
        
        [SceneObject("Root/Front Layers")] [UsedImplicitly]
        protected Canvas FrontLayerCanvas;
        
        [SceneObject("Root/Front UI Layer")] [UsedImplicitly]
        protected Transform FrontUILayer;
        
        [SceneObject("Root/GameCamera")] [UsedImplicitly]
        protected Camera GameCamera;

        [SceneObject("Root/MyPlayerHandLayer/RemoveRoot")] [UsedImplicitly]
        protected Transform RemoveRoot;
        
        /// <summary>
        /// Injected by the module framework.
        /// </summary>
        [Injection] [UsedImplicitly]
        protected DuelSceneMainModule DuelSceneMainModule;

        /// <summary>
        /// A single instance reused by IsDamageShakeIgnored, which writes its CardID before every
        /// query, so the value is only meaningful for the duration of one check.
        /// </summary>
        private readonly IgnoreDamageShakeRequestQuery ignoreDamageShakeRequestQuery = new IgnoreDamageShakeRequestQuery();
        protected readonly DynamicPresentationHandler DynamicPresentationHandler = new DynamicPresentationHandler();

        #region キャラクター系

        /// <summary>
        /// キャラクターがダメージを受けた際に呼ぶ
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CharacterPlayDamaged(Character character, CharacterHitData hitData, TriggerPrefab prefab = null)
        {
            // A null character makes the whole call a no-op. The hit broadcast goes out first,
            // then the shake (unless a listener asks to ignore it), then the optional prefab.
            if (character != null)
            {
                // ダメージ表示, エフェクト再生, SE再生 実施
                var cardID = character.Card.CardId;

                // ダメージ表示促進フラグON
                BroadcastCharacterHitByTrigger(cardID);

                // 揺らし
                if (!IsDamageShakeIgnored(cardID))
                {
                    character.PlayDamaged(hitData, 0);
                }

                // プレフォームが登録されていたら再生
                if (prefab != null)
                {
                    PlayTriggerPrefab(character, prefab);
                }
            }
        }

        #endregion

        #region ターゲット位置を得る系

        /// <summary>
        /// Works out the world position at which the prefab's pivot would land when parented under
        /// the character's effect transform. The billboard is the fallback when the slot has no
        /// character for a character-based location.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Vector3 GetPivotPositionAt(Character character, TriggerPrefab pivot)
        {
            var t = GetEffectPositionTransform(character.Slot, pivot.EffectLocation, character.BillboardTransform);
            return GetPivotPositionAt(t, pivot.Prefab);
        }
        
        /// <summary>
        /// Does the same for a leader. The billboard argument is passed but never reaches the
        /// leader overload's result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Vector3 GetPivotPositionAt(Leader leader, TriggerPrefab pivot)
        {
            var t = GetEffectPositionTransform(leader, pivot.EffectLocation, leader.BillboardTransform);
            return GetPivotPositionAt(t, pivot.Prefab);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Vector3 GetPivotPositionAt(Transform transform, TriggerPrefab pivot)
        {
            return GetPivotPositionAt(transform, pivot.Prefab);
        }

        /// <summary>
        /// Finds the position by really spawning the prefab under the transform, reading its
        /// position, and despawning it at once. It costs a pool round trip, but the result includes
        /// any offset baked into the prefab root.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Vector3 GetPivotPositionAt(Transform transform, string prefabPath)
        {
            var ob = EffectPrefabPool.Spawn(prefabPath, transform, null);
            var pivotPosition = ob.transform.position;
            EffectPrefabPool.Despawn(ob, true);
            return pivotPosition;
        }

        #endregion

        #region 再生機能

        /// <summary>
        /// Only the character's slot is used, so the effect is placed by the slot lookup, and no
        /// completion callback is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected GameObject PlayTriggerPrefab(Character character, TriggerPrefab prefab)
        => character == null ? null: PlayTriggerPrefab(character.Slot, prefab, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected GameObject PlayTriggerPrefab(Slot slot, TriggerPrefab prefab, Action onComplete = null)
        {
            if (slot == null)
            {
                return null;
            }
            // EffectType.None means the entry has nothing to play, so it is rejected before the
            // path is even read.
            if (prefab.EffectType == EffectType.None)
            {
                return null;
            }

            var path = prefab.Prefab;
            var location = prefab.EffectLocation;
            var effectType = prefab.EffectType;
            GameObject obj;

            if (path.IsNullOrEmpty())
            {
                return null;
            }
            // ReSharper disable once HeuristicUnreachableCode
            var t = GetEffectPositionTransform(slot, location, null);
            // The lookup was given a null default, so a character-based location on an empty slot
            // ends here with null.
            if (t == null)
            {
                return null;
            }

            // From here each step may return a replaced object, which is why obj is reassigned
            // after every call.
            obj = PlayOnceInternal(path, t, onComplete, effectType, location);
            if (obj == null)
            {
                // 再生できなかったのでキャンセル
                return null;
            }

            // カラーバリエーションが可能であれば
            obj = ProcessColorVariation(obj, prefab);

            // 位置位置を指定し直す、ソートオーダーを奥にするなどの調整をする
            obj = PostProcessObject(obj, location);

            return obj;
        }

        /// <summary>
        /// リーダー（ヒーロー）向けの発動演出再生
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected GameObject PlayTriggerPrefab(Leader leader, TriggerPrefab prefab, Action onComplete = null)
        {
            // Same pipeline as the slot version, but it ends in the leader post-process, which
            // also adjusts sort order and billboard rotation.
            GameObject obj;

            if (leader == null)
            {
                return null;
            }

            if (prefab.EffectType == EffectType.None)
            {
                return null;
            }

            var path = prefab.Prefab;
            var location = prefab.EffectLocation;
            var effectType = prefab.EffectType;

            if (path.IsNullOrEmpty())
            {
                return null;
            }

            // ReSharper disable once HeuristicUnreachableCode
            var t = GetEffectPositionTransform(leader, location, null);
            // Defensive only: the leader lookup always returns a leader transform for a non-null
            // leader.
            if (t == null)
            {
                return null;
            }

            obj = PlayOnceInternal(path, t, onComplete, effectType, location);
            if (obj == null)
            {
                // 再生できなかったのでキャンセル
                return null;
            }

            // カラーバリエーションが可能であれば
            obj = ProcessColorVariation(obj, prefab);

            // 位置位置を指定し直す、ソートオーダーを奥にするなどの調整をする
            obj = PostProcessObject_Leader(obj, location, leader, effectType);

            return obj;
        }
        #endregion

        #region 親Transform決め、再生呼び出し

        /// <summary>
        /// Character-based positions need slot.Character. When it is missing, the caller's default
        /// is returned, which may be null. WorldPosition is deliberately left out of that list:
        /// with no character it falls back to the slot transform. For example, a WorldPosition
        /// request on an empty slot yields slot.transform, while Billboard on the same slot yields
        /// defaultTransform.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Transform GetEffectPositionTransform(Slot slot, EffectPosition position, Transform defaultTransform = null)
        {
            var character = slot.Character;
            var needsCharacter = position == EffectPosition.Billboard
                            || position == EffectPosition.CharacterCenter
                            || position == EffectPosition.Figure 
                            || position == EffectPosition.FigureImage
                            || position == EffectPosition.LeaderBillboard
                            || position == EffectPosition.LeaderFigure
                            || position == EffectPosition.LeaderFigureImage;
            if (character == null && needsCharacter)
            {
                // キャラクターが見つからないとき、エフェクトを出す位置が決めれないので終了
                return defaultTransform;
            }

            // The Leader* positions also resolve here, to the character's own transforms, when a
            // slot-based call carries a leader location.
            return position switch
            {
                EffectPosition.Billboard => character.BillboardTransform,
                EffectPosition.LeaderBillboard => character.BillboardTransform,
                EffectPosition.CharacterCenter => character.FigureTransform,
                EffectPosition.Figure => character.FigureTransform,
                EffectPosition.LeaderFigure => character.FigureTransform,
                EffectPosition.FigureImage => character.FigureImageTransform,
                EffectPosition.LeaderFigureImage => character.FigureImageTransform,
                EffectPosition.WorldPosition => character != null ? character.CharacterCenterTransform : slot.transform,
                EffectPosition.SlotTransform => slot.transform,
                EffectPosition.SlotWorldPosition => slot.transform,
                EffectPosition.SlotBack => slot.Back,
                _ => slot.transform,
            };
        }
        
        /// <summary>
        /// defaultTransform is not consulted. Any position other than the three leader ones
        /// resolves to the leader's root transform.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Transform GetEffectPositionTransform(Leader leader, EffectPosition position, Transform defaultTransform = null)
        {
            return position switch
            {
                EffectPosition.LeaderBillboard => leader.BillboardTransform,
                EffectPosition.LeaderFigure => leader.FigureTransform,
                EffectPosition.LeaderFigureImage => leader.FigureImage.transform,
                _ => leader.transform,
            };
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected GameObject PlayOnceInternal(
                               string prefabPath,
                               Transform transform,
                               Action onComplete,
                               EffectType effectType,
                               EffectPosition effectPosition)
        {
            // Stays null for any effect type other than ParticleSystem or Timeline, which callers
            // treat as "could not play".
            GameObject obj = null;
            switch (effectType)
            {
                case EffectType.ParticleSystem:
                    // For WorldPosition the effect is spawned at the transform's position and
                    // rotation without a parent. Every other location plays it parented under the
                    // transform. SlotWorldPosition takes the parented branch here and is only
                    // re-parented to Root later.
                    obj = effectPosition == EffectPosition.WorldPosition ?
                        EffectTool.PlayOnce(prefabPath, transform.position, transform.rotation, true, null, onComplete) :
                        EffectTool.PlayOnce(prefabPath, transform, true, null, onComplete, false);
                    break;
                case EffectType.Timeline:
                    var playableDirector = effectPosition == EffectPosition.WorldPosition ? 
                        DirectorTool.PlayOnce(prefabPath, transform.position, transform.rotation, null, onComplete, true) : 
                        DirectorTool.PlayOnce(prefabPath, transform, null, onComplete, true);
                    // The timeline tool returns its director component, so the GameObject is taken
                    // from it to give both branches the same return type.
                    obj = playableDirector.gameObject;
                    break;
            }

            return obj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected GameObject ProcessColorVariation(GameObject obj, TriggerPrefab prefab)
        {
            // ColorSetName takes priority over the per-particle ColorVariation table. If neither
            // is set, or UseColorVariation is false, the object comes back unchanged.
            if (prefab.UseColorVariation)
            {
                // 複数のエフェクトを持つプレフォームは確実にカラーをつけることができないので、
                // 色の変身を行う場合は条件付けでアセコンマスターレベルで指定できるようにしておかないと不安定。
                if (prefab.ColorSetName != null)
                {
                    // アセコン側でカラーセットを決定する
                    ColorSelector.Set(obj, prefab.ColorSetName);
                }
                else if (prefab.ColorVariation != null)
                {
                    // 旧式（アセコン側で指定するようにしたほうがいい）
                    ProcessColorVariation_Old(obj, prefab);
                }
            }

            return obj;
        }
        #endregion

        #region PostProcess系=再生後の処理

        /// <summary>
        /// Only SlotTransform, WorldPosition and SlotWorldPosition change anything. Unlisted
        /// positions also fall through untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected GameObject PostProcessObject(GameObject obj, EffectPosition effectPosition)
        {
            switch (effectPosition)
            {
                case EffectPosition.Billboard:
                case EffectPosition.CharacterCenter:
                case EffectPosition.Figure:
                case EffectPosition.FigureImage:
                case EffectPosition.SlotBack:
                case EffectPosition.LeaderFigure:
                case EffectPosition.LeaderFigureImage:
                case EffectPosition.LeaderBillboard:
                    // 何もしない。Transform親指定でそれぞれの位置で描画される
                    break;
                case EffectPosition.SlotTransform:
                    // なぜかToSlotPositionモードだとエフェクトがスロットの下に出るので、それを防ぐための調整
                    obj.gameObject.GetOrAddComponent<SortingGroup>().sortingOrder = -1;
                    break;
                case EffectPosition.WorldPosition:
                case EffectPosition.SlotWorldPosition:
                    // スロットの中心のTransformで親指定していると、ワールドポジション指定であるこのモードでもちゃんと効いてしまう。
                    // よって、親指定を汚染してはいけないため、Root配下に配置する。
                    obj.transform.localScale = Vector3.one;
                    // SetParent with one argument keeps the world position, so the effect stays
                    // where it spawned but no longer moves with the slot.
                    obj.transform.SetParent(Root);
                    break;
            }

            return obj;
        }
        
        /// <summary>
        /// Runs after colour variation, and unlike the slot post-process it also needs the leader
        /// and the effect type. The effect type picks which completion hook restores the sort
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected GameObject PostProcessObject_Leader(GameObject obj, EffectPosition effectPosition, Leader leader, EffectType effectType)
        {
            SortingGroup group = null;
            //リーダーが予め持っているSortingGroupと被らないよう、描画順を一時的に前面に持っていくための処理
            if ((group = obj.GetComponent<SortingGroup>()) != null && group.sortingOrder < 5 )
            {
                var formerOrder = group.sortingOrder;
                group.sortingOrder = 5;

                if (effectType == EffectType.ParticleSystem)
                {
                    var controller = obj.GetComponent<EffectController>();
                    // The lambda captures both group and formerOrder, so the restore applies to
                    // this object's group even if later calls raise other groups.
                    controller.OnComplete += ()=> group.sortingOrder = formerOrder;
                }
                else if (effectType == EffectType.Timeline)
                {
                    var director = obj.GetComponent<PlayableDirectorHelper>();
                    director.AddOnComplete(()=> group.sortingOrder = formerOrder);
                }
            }

            switch (effectPosition)
            {
                case EffectPosition.LeaderBillboard:
                    // ビルボード方向に固定しているので解除する必要がある。
                    obj.transform.localEulerAngles = -leader.FigureTransform.localEulerAngles;
                    break;
            }

            return obj;
        }
        #endregion
        
        #region 早見知らずな工程部分

        /// <summary>
        /// Empty slots are dropped, so the list can be shorter than targetSlots. The order of the
        /// remaining characters follows the slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected List<Character> GetCharacterFromTargetSlots(List<Slot> targetSlots)
        {
            var list = new List<Character>();
            foreach (var t in targetSlots)
            {
                list.AddIfNotNull(t.Character);
            }

            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void CombatStartEffectHandle(
            CombatStartEffect msg
        )
        {
            // SetTiming runs before StartEffectInner reads the message's three start times.
            msg.SetTiming();
            StartEffectInner(msg, msg.From);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void TriggerStartEffectHandle(
            TriggerStartEffect msg
        )
        {
            msg.SetTiming();
            StartEffectInner(msg, msg.From);
        }

        /// <summary>
        /// Leader variant of the start effect: it uses the same three delayed phases as
        /// StartEffectInner, but works on leader lists and does not add the sender to the white
        /// list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void TriggerStartEffectHandle(
            TriggerStartLeaderEffect msg
        )
        {
            // リーダートリガーなのでリーダーを点滅させる
            DOVirtualEx.DelayedCallFix(msg.TriggerBlinkStartTime,
                () => ForEachLeader(msg.WhiteBlinkList, EffectFactory.WhiteBlinkLeader), false);
            DOVirtualEx.DelayedCallFix(msg.HitBlinkStartTime,
                () => ForEachLeader(msg.HitBlinkList, EffectFactory.RedBlinkLeader), false);
            DOVirtualEx.DelayedCallFix(msg.EffectBlinkStartTime,
                () => ForEachLeader(msg.EffectBlinkList, EffectFactory.WhiteBlinkLeader), false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void TriggerStartEffectHandle(
            TriggerGroggyEffect msg
        )
        {
            // The character is looked up when the timer fires, not when the message arrives, so a
            // character removed during the delay simply gets no groggy effect.
            DOVirtualEx.DelayedCallFix(msg.TriggerGroggyStartTime,
                () =>
                {
                    // エフェクト再生
                    var character = msg.From.Character;
                    if (character == null)
                    {
                        return;
                    }

                    // グロッギーバック用スプライトを読み込む
                    var sprite = AssetBundleManager
                        .LoadCardAsset<Sprite>(character.Card.Name, "billboard");

                    // 再生
                    var helper = DirectorTool.PlayOnce
                    (
                        "Prefabs/FX/Fx_Duel_Groggy_TypeA",
                        character.FigureTransform,
                        null,
                        null,
                        false
                    );

                    // バックサムネイルを設定
                    helper.GetComponent<MainTextureTargetContainer>().Apply(sprite);

                    // キャラクターが消滅したら破棄する
                    if (msg.SelfDestroy)
                    {
                        // Hands the helper to a chore that outlives this callback and destroys the
                        // effect once this card's removal message arrives.
                        Chore.Execute<int, PlayableDirectorHelper>(DestroyGroggyEffectChore, character.Card.CardId, helper);
                    }
                }, false
            );
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDamageShakeIgnored(int cardID)
        {
            // Overwrites the shared query's card before asking, so concurrent checks would see
            // each other's IDs if calls ever interleaved.
            ignoreDamageShakeRequestQuery.CardID = cardID;
            return ignoreDamageShakeRequestQuery.Query(null);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BroadcastCharacterHitByTrigger(int cardId)
        {
            var message = new OnTriggerHit(cardId);
            // Dispatched for every hit, including hits whose shake is later suppressed.
            message.Dispatch(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartEffectInner
        (
            BaseStartEffect msg,
            Slot from
        )
        {
            // 発動演出者本人を白点滅対象に追加する
            // この行がもし2度実行された場合、1対多攻撃の時と同じ色で点滅し、その後破綻する。
            // ターゲット演出で兼用できず、発動者向け演出を特別に編成しているのはそのため。
            msg.WhiteBlinkList.AddIfNotNull(from);

            // The lambdas capture msg, so each list is read when its timer fires. Slots added to a
            // list before then still blink.
            DOVirtualEx.DelayedCallFix(msg.TriggerBlinkStartTime,
                () => ForEachSlot(msg.WhiteBlinkList, EffectFactory.WhiteBlink), false);
            DOVirtualEx.DelayedCallFix(msg.HitBlinkStartTime,
                () => ForEachSlot(msg.HitBlinkList, EffectFactory.RedBlink), false);
            DOVirtualEx.DelayedCallFix(msg.EffectBlinkStartTime,
                () => ForEachSlot(msg.EffectBlinkList, EffectFactory.WhiteBlink), false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ForEachSlot(List<Slot> list, Action<Character> func)
        {
            // A null or empty list is allowed and simply does nothing.
            if (list == null || list.Count == 0)
            {
                return;
            }

            foreach (var slot in list)
            {
                // Slotはめくれないし、他のところで削除もされないので、キャラクターがnullかどうかで検査する必要がある
                var blinker = slot.Character;
                if (blinker == null)
                {
                    continue;
                }

                // func receives the character, not the slot, so a slot emptied between scheduling
                // and firing is skipped silently.
                func.Invoke(blinker);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ForEachLeader(List<Leader> list, Action<Leader> func)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }

            foreach (var leader in list)
            {
                // Unlike ForEachSlot, entries are not null-checked before func is invoked.
                func.Invoke(leader);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator DestroyGroggyEffectChore(int cardID, PlayableDirectorHelper helper)
        {
            // This waits for RemoveCharacterMessage until one arrives for this card, then destroys
            // the groggy effect and ends. Removals of other cards are skipped.
            while (true)
            {
                var message = WaitFor.Message<RemoveCharacterMessage>(null);
                yield return message;
                // Removals for other cards only restart the wait. If this card is never removed,
                // the chore keeps waiting.
                if (message.Message.CardID == cardID)
                {
                    DirectorTool.Destroy(helper.gameObject);
                    yield break;
                }
            }
        }

        #endregion

        #region 旧カラバリ処理

        /// <summary>
        /// Colours individual particle systems by name. A key named X sets a fixed start colour,
        /// and adding X_MIN makes it a random range between the two.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessColorVariation_Old(GameObject obj, TriggerPrefab prefab)
        {
            var variations = prefab.ColorVariation;
            var particles = obj.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < particles.Length; i++)
            {
                var ps = particles[i];
                // Pooled or instantiated children may carry a "(Clone)" suffix. It is stripped so
                // names match the table keys, e.g. "Spark(Clone)" looks up "Spark".
                var name = !ps.name.Contains("(Clone)") ? ps.name : ps.name.Replace("(Clone)", string.Empty);
                // main is a module handle; writing startColor through it changes the particle
                // system itself.
                var main = ps.main;
                if (variations.ContainsKey(name))
                {
                    var value = variations[name];

                    if (variations.ContainsKey(name + "_MIN"))
                    {
                        // Min-Max
                        var minValue = variations[name + "_MIN"];
                        // The two-colour MinMaxGradient takes the minimum first, so the _MIN entry
                        // is the lower bound and the plain entry the upper.
                        main.startColor = new ParticleSystem.MinMaxGradient(minValue, value);
                    }
                    else
                    {
                        // 変更後の色の指定
                        main.startColor = new ParticleSystem.MinMaxGradient(value);
                    }
                }
            }
        }
        #endregion
    }
}
