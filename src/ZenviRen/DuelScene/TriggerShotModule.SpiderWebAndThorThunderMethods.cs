/*
 * Turns battle trigger messages into timed visual effects: frenzy and full-charge effects on
 * slots, a UI effect over the HP gauge, web binds on slots, a web rock that hands out resources,
 * thunder from several slots to one target, and delayed weakness after a damage calculation. Each
 * handler reads effect prefabs and timing values by string key from the two dictionaries it is
 * given, and the dictionary indexer throws KeyNotFoundException for any key that is not present.
 * Ordering comes from DOVirtualEx.DelayedCallFix and DOTween sequences, so the order the effects
 * appear in depends on the timing values rather than on the order of the statements.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using Melvezo;
using IxmeZa;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.CommonTools;
using UiParticles;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 撃発モジュール
    /// </summary>
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region ドゥームズデイ
        /// <summary>
        /// Runs two passes over msg.Targets, skipping slots without a character in both. The first
        /// pass starts every effect and the second starts every shake, so all figures shake
        /// together after all effects have begun in the same frame.
        /// </summary>
        private void DoomsdayMethod(DraxFranzyTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            foreach (var slot in msg.Targets)
            {
                var character = slot.Character;
                if (character == null)
                    continue;

				// FrenzyEffect is optional and is checked with ContainsKey. Timeline entries go
				// through EffectFactory.Frenzy with the card name, Effect entries go through
				// EffectTool.PlayOnce, and any other EffectType plays nothing here.
				if (prefab.ContainsKey("FrenzyEffect"))
				{
					var TriggerPrefab = prefab["FrenzyEffect"];
					if(TriggerPrefab.EffectType == EffectType.Timeline)
					{
						var cardName = character.Card.Name;
						EffectFactory.Frenzy(character.BillboardTransform, cardName, prefab["FrenzyEffect"].Prefab);
					}
					else if(TriggerPrefab.EffectType == EffectType.Effect)
					{
						// The setup callback swaps the UI particle texture for the texture of the
						// character's figure sprite, so the particles show the character image. If
						// the Fx_BuffImage child has no UiParticles component, the prefab's own
						// texture is kept.
						var effect = EffectTool.PlayOnce(prefab["FrenzyEffect"].Prefab, GetEffectPositionTransform(slot, prefab["FrenzyEffect"].EffectLocation, slot.transform), true,
						(go) =>
						{
							var buffEffect = go.FindChild("Fx_BuffImage");
							//Uiパーティクルの画像ソースをBillboard用に変更
							var uiParticle = buffEffect.GetComponent<UiParticles.UiParticles>();
							if (uiParticle == null)
								return;
							uiParticle.material.mainTexture = character.FigureImageTransform.GetComponent<Image>().sprite.texture;
						});
						ProcessColorVariation(effect, prefab["FrenzyEffect"]);
					}
				}
				// FrenzySlotEffect is read with the indexer even when FrenzyEffect is absent, so
				// that key must always be supplied. It plays for every occupied slot whatever the
				// EffectType is.
				PlayTriggerPrefab(slot,prefab["FrenzySlotEffect"], null);

			}

            foreach (var slot in msg.Targets)
            {
                var character = slot.Character;
                if (character == null)
                    continue;

                // ShakeVibrato is stored as a float and rounded to an int, for example 10.6
                // becomes 11. The remaining arguments are randomness 90, no snapping and fade-out
                // on.
                character.FigureImageTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]), 90, false, true);
            }
		}
		#endregion

        #region キワメ＝ヒミコ
        /// <summary>
        /// Plays only the FullChargeSlotEffect entry on each occupied target slot, and skips slots
        /// whose Character is null.
        /// </summary>
        private void KimewazaHimikoMethod(HimikoKimewazaTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            foreach (var slot in msg.Targets)
            {
                var character = slot.Character;
                if (character == null)
                    continue;

                //エフェクト再生
				PlayTriggerPrefab(slot, prefab["FullChargeSlotEffect"],null);
			}

        }
        #endregion

        #region BloodSurfaceFrameMethod
        /// <summary>
        /// Plays the Ui prefab as a child of the HP container's parent and then moves it onto the
        /// container.
        /// </summary>
        private void BloodSurfaceFrameMethod(LookyLucyDemonTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            //Uiモードでのエフェクト表示
            RectTransform myUi = msg.BattlefieldBoard.MyHPContainer.transform.parent.GetComponent<RectTransform>();
            // The local position is read before the effect exists. Because the effect and the
            // container share the same parent, copying this local position puts the effect exactly
            // over the HP gauge.
            var hpUiPosition = msg.BattlefieldBoard.MyHPContainer.transform.localPosition;
            var effect = EffectTool.PlayOnce(prefab["Ui"].Prefab, myUi, true, (go) =>
            {
                //他エフェクトからの干渉を避けるためスケールを調整
                //通常シーンの 0.01f(ゼロイチ)に戻す場合は内部のエフェクト次第
                go.transform.localScale = Vector3.one * 100;
            });

            //HPゲージの位置にエフェクトを合わせる
            effect.transform.localPosition = hpUiPosition;
        }
        #endregion

        #region シルクウェブショット系
        /// <summary>
        /// Holds the arguments for SpiderWebToCharacterMethod: the source message, the firing
        /// billboard, hit data, prefabs and timing.
        /// </summary>
        private class SpiderWebToCharacterMessage
        {
            // 通常のキャラクターへの飛翔体
            public DataPresentationTriggerShotMessageBase msg;

            // 発射位置
            public RectTransform fromBillboard;

            // ヒットデータ
            public CharacterHitData hitData;

            //エフェクト
            public Dictionary<string, TriggerPrefab> prefab;

            //タイムライン
            public Dictionary<string, float> timing;

        }

        /// <summary>
        /// Fires a spiderweb projectile from the firing billboard to the target index's transform.
        /// On hit it plays damage, starts the Bind loop on the character's billboard and despawns
        /// it after HoldDuration. BindFade starts 0.05 s earlier so the fade overlaps the end of
        /// the loop.
        /// </summary>
        private void SpiderWebToCharacterMethod(SpiderWebToCharacterMessage msg)
        {
            var transform = BaseProjectile.GetTargetTransform(msg.msg.TargetIndex);
            var character = msg.msg.TargetCharacter;

            var projectile = ProjectileFactory.CreateProjectile(ProjectileType.Spiderweb, null, msg.msg.PresentationData);
            // The projectile is parented to the firing billboard, so it is placed within that
            // billboard's hierarchy while it flies.
            projectile.Transform.SetParent(msg.fromBillboard);

            projectile.Fire(msg.fromBillboard.position, transform.position, () =>
            {
                // 当たったわん！
                CharacterPlayDamaged(character, msg.hitData, null);

                var helper = DirectorTool.PlayLoop(msg.prefab["Bind"].Prefab, character.BillboardTransform, null, null);
                DOVirtualEx.DelayedCallFix(msg.timing["HoldDuration"], () =>
                {
                    EffectPrefabPool.Despawn(helper, true);
                });

                // With HoldDuration 1.2, the fade starts at 1.15 s and the loop despawns at 1.2 s.
                // With HoldDuration 0.03, the fade is clamped to 0 and starts immediately.
                float delay = msg.timing["HoldDuration"] - 0.05f;
                delay = (delay < 0) ? 0 : delay;
                DOVirtualEx.DelayedCallFix(delay, () =>
                {
                    PlayTriggerPrefab(character, msg.prefab["BindFade"], null);
                });
            });

        }

        // 敵スロットにビームが届いた場合のメッセージ構造
        private class SpiderWebToSlotMessage
        {
            // 対象スロット
            public Slot slot;

            // ヒットデータ
            public CharacterHitData hitData;

            //エフェクト
            public Dictionary<string, TriggerPrefab> prefab;

            //タイムライン
            public Dictionary<string, float> timing;

        }

        /// <summary>
        /// Uses the same bind and fade timing as the character version, but plays both on the slot
        /// transform at 1.3 times scale, because there is no character billboard to attach to.
        /// </summary>
        private void SpiderWebToSlotMethod(SpiderWebToSlotMessage msg)
        {
            var slot = msg.slot;

            //暫定対応
            var helper = DirectorTool.PlayLoop(msg.prefab["Bind"].Prefab, slot.transform, null, null);
            helper.transform.localScale = Vector3.one * 1.3f; //少し大きめに

            DOVirtualEx.DelayedCallFix(msg.timing["HoldDuration"], () =>
            {
                // The scale is reset before Despawn so the instance handed over to
                // EffectPrefabPool carries the default scale.
                helper.transform.localScale = Vector3.one;  //戻しておく
                EffectPrefabPool.Despawn(helper, true);
            });

            float delay = msg.timing["HoldDuration"] - 0.05f;
            delay = (delay < 0) ? 0 : delay;
            DOVirtualEx.DelayedCallFix(delay, () =>
            {
                //バインドの解除
                var fade = DirectorTool.PlayOnce(msg.prefab["BindFade"].Prefab, slot.transform, null, null, true);

                // The completion handler is registered first and the 1.3 scale is applied right
                // after. On completion the fade object is destroyed and its scale is set back to
                // one.
                fade.SetOnComplete(() =>
                {
                    DirectorTool.Destroy(fade.gameObject);
                    fade.transform.localScale = Vector3.one;  //戻しておく
                });
                fade.transform.localScale = Vector3.one * 1.3f; //少し大きめに
            });

        }

        /// <summary>
        /// A slot holding a character only plays the weaken reaction and returns, with no bind
        /// effect. Any other slot state plays the bind and fade effects on the slot itself.
        /// </summary>
        private void SpiderWebShotMessage(DurgalThreadTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            // キャラ
            if (msg.TargetSlot.State == ZenviRen.Data.SlotState.Character)
            {
                CharacterPlayWeaken(msg.TargetSlot.Character, msg.Trigger.HitData);
                return;
            }

            // スロット にエフェクトを逃がす
            var m = new SpiderWebToSlotMessage()
            {
                slot = msg.TargetSlot,
                hitData = msg.Trigger.HitData,
                prefab = prefab,
                timing = timing,
            };
            SpiderWebToSlotMethod(m);
        }
        #endregion

        #region BattleSFireMethod
        /// <summary>
        /// Needs at least one entry in msg.Targets, because both the rock position and the resource
        /// gathering use Targets[0].DropCenter. The WebRock_Loop instance is created hidden and
        /// shown after GenerateRockInterval.
        /// </summary>
        private void BattleSFireMethod(SpiderGwenTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            var webPos = msg.Targets[0].DropCenter;
            GameObject web = EffectTool.PlayOnce(prefab["WebRock_Loop"].Prefab, webPos).gameObject;
            web.SetActive(false);

            DOVirtualEx.DelayedCallFix(timing["GenerateRockInterval"], () =>
            {
                web.SetActive(true);
            });

            ///着弾エフェクト---------------------------------------------------------
            //tips//ヒットエフェクト表示制御コード　他に使いたくなった場合はメソッド化
            var webHit = prefab["WebHit"].Prefab.Root.transform;
            Transform lensGlow = webHit.Find("Fx_Robot_AI_Ultimate_Active_Web_Rock_Hit");
            Transform resource = webHit.Find("Fx_Robot_AI_Ultimate_Active_Web_Rock_Resource");

            webHit.SetActive(false);
            lensGlow.gameObject.SetActive(false);
            resource.gameObject.SetActive(false);

            // The child delays count from the moment the base hit is shown. For example,
            // OnHitBaseEffectDelay 0.5 and OnHitLensFlareDelay 0.2 show the lens glow at 0.7 s.
            DOVirtualEx.DelayedCallFix(timing["OnHitBaseEffectDelay"], () =>
            {
                webHit.SetActive(true);

                DOVirtualEx.DelayedCallFix(timing["OnHitLensFlareDelay"], () =>
                {
                    lensGlow.gameObject.SetActive(true);
                });

                DOVirtualEx.DelayedCallFix(timing["OnHitResourceDelay"], () =>
                {
                    resource.gameObject.SetActive(true);
                });
            });

            // The outer sequence holds a single callback that runs when the sequence starts. The
            // web rock despawn is scheduled 3 s after that point, independently of
            // GenerateRockInterval.
            DOTween.Sequence().
                 AppendCallback(() =>
                 {
                    //3fは謎のディレイ
                    DOVirtualEx.DelayedCallFix(3f, () =>
                    {
                         EffectPrefabPool.Despawn(web, true);
                     });

                    var sequence = DOTween.Sequence();
                    var hud = msg.BattlefieldBoard;
                    // The OnScreen projectile duration is used as the wait, so SetResource applies
                    // the final counts only after the gather animation has had that long to play.
                    var projectileData = DefaultProjectileData.GetData(ProjectileType.OnScreen, false);
                    sequence.AppendCallbackFix(() =>
                    {
                        hud.GatherResource(webPos, msg.ShardCount, msg.ChangeShardCount, msg.IsBattleLineAttack);
                    });
                    sequence.AppendIntervalFix(projectileData.Duration);
                    sequence.AppendCallbackFix(() =>
                    {
                        hud.SetResource(msg.ShardCount, msg.ChangeShardCount);
                    });
                 });
        
        }
        #endregion

        #region ThorThunder
        /// <summary>
        /// Each source slot gets its own back and front effects, shake and lightning bolt toward
        /// the single toSlot. The damage and HitEffect are also scheduled once per source, so N
        /// sources play them N times after TransferHitDelay.
        /// </summary>
        private void ThorThunderMethod(ThorThunderMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            foreach (var fromSlot in msg.FromSlots)
            {
                var fromCharacter = fromSlot.Character;
                var toSlot        = msg.Trigger.toSlot;
                var toCharacter   = toSlot.Character;

                {
                    var effect = EffectTool.PlayOnce(prefab["BackEffect"].Prefab, fromCharacter.BillboardTransform, true, (go) =>
                    {
                    });
                    EffectTool.PlayOnce(prefab["FrontEffect"].Prefab, fromCharacter.BillboardTransform, true, (go) =>
                    {
                    });
                    // Moving the back effect to the first sibling makes it draw before the other
                    // children of the billboard, so it appears behind the character.
                    effect.transform.SetAsFirstSibling();
                }
                DOVirtualEx.DelayedCallFix(timing["TransferHitDelay"], () =>
                {
                    // 対象を守った防御力でダメージ処理
                    CharacterPlayDamaged(toCharacter, msg.Trigger.HitData, null);

                    // 対象にサンダーエフェクトを演出
                    PlayTriggerPrefab(toCharacter, prefab["HitEffect"]);
                });

                {
                    // The row difference sets the bolt length. Rows 3 and 1 give 2, rows 1 and 3
                    // give -2, and Abs makes that 2 as well. Sources on the same row get a length
                    // scale of 0.
                    var distance = fromSlot.Row - toSlot.Row;
                    var absDistance = Mathf.Abs(distance);
                    var triggerTiming = msg.Trigger.TriggerTiming;
                    // Shake settings come from msg.Trigger.TriggerTiming rather than the timing
                    // parameter, and vibrato is fixed at 60.
                    fromCharacter.FigureImageTransform.DOShakePosition(triggerTiming["ShakeDuration"], triggerTiming["ShakeStrength"], 60, 90, false ,true);

                    var effect = EffectTool.PlayOnce(prefab["Thunder"].Prefab, fromSlot.transform, true, (go) =>
                    {
                       
                        go.transform.localScale = Vector3.one;
                       
                        // Reparenting to Root keeps the bolt's world position at the source slot
                        // while taking it out of the slot's hierarchy. It is then aimed at
                        // msg.Targets[0], not at toSlot.
                        go.transform.SetParent(Root);
                        go.transform.LookAt(msg.Targets[0].transform);

                        var rotate = go.transform.localEulerAngles;
                        go.transform.localEulerAngles = rotate.OverrideX(90.0f);
                        
                        var thunder = go.transform.FindChildByName("Fx_Dule_Thor_Lightning_Default");
                        thunder.localScale = new Vector3(1.0f, absDistance, 1.0f);
                      
                    });

                }
            }
        }
        #endregion

        #region ワスールブレイズ系
        /// <summary>
        /// For each trigger, starts the damage calculation with a 0 start delay and a total span of
        /// DamageCalcDuration plus DamageCalcFadeDuration, for example 0.8 + 0.2 = 1.0.
        /// </summary>
        private void VasuerlBleedMethod(GravityMineMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            foreach (var trigger in msg.Triggers)
            {
                var slot = trigger.target;

                CalcStart(slot, 0.0f, timing["DamageCalcDuration"] + timing["DamageCalcFadeDuration"], trigger.HitData);

                DOVirtualEx.DelayedCallFix(timing["DamageCalcDuration"], () =>
                {
                    // The slot state is checked when the delayed call fires, not when it is
                    // scheduled, so a slot that no longer holds a character at that point gets no
                    // weakness effect.
                    if (slot.State == SlotState.Character)
                    {
                        CharacterPlayWeakness(slot.Character, trigger.HitData);
                    }
                });
            }
        }
        #endregion
    }
}
