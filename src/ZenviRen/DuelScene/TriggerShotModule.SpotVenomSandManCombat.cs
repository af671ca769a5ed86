using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using Melvezo;
using System.Collections.Generic;
using DG.Tweening;
using System;
using UnityEngine;
using IxmeZa;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        [Handler]
        void OnHandle(BlackMambaCombatLeaderMessage msg)
        {
            Dictionary<string, float> timingPresData = msg.Data.Timing;
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;
            // The pivot position is captured once, at the moment the message arrives. If the
            // character moves before ShootStartTime, the effect still appears at the old spot.
            Vector3 pivotPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

            // Every step is scheduled from one point in time, so the timing values are absolute
            // offsets and not gaps between steps. A key missing from Timing or Prefab throws when
            // the lookup runs.
            DOVirtualEx.DelayedCallFix(timingPresData["EffectStartTime"], delegate
            {
                PlayTriggerPrefab(msg.From, prefab["Effect"]);
            });
            DOVirtualEx.DelayedCallFix(timingPresData["ShootStartTime"], delegate
            {
                GameObject shootGoesGo = PlayTriggerPrefab(msg.From, prefab["ShootGoes"], null);
                shootGoesGo.transform.position = pivotPos;
            });
            DOVirtualEx.DelayedCallFix(timingPresData["DebuffStartTime"], delegate
            {
                GameObject dynamicGo = PlayTriggerPrefab(msg.From.Character, msg.Data.DefaultPrefab);
            });
        }

        [Handler]
        void OnHandle(SpotCombatCharacterMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;

            Vector3 attackerPos = msg.From.transform.position;
            Vector3 targetPos = msg.Target.transform.position;
            float angle = CalculateXZPlaneAngle(attackerPos, targetPos);
            // An angle under 170 keeps the hand at Y 0; an angle of 170 or more mirrors it to Y
            // 180. Only the Y component of the local Euler angles is replaced.
            float xAngle = angle < 170f ? 0f : 180f;
            GameObject Handgo = PlayTriggerPrefab(msg.Target, prefab["Hand"]);
            Handgo.transform.localEulerAngles = Handgo.transform.localEulerAngles.OverrideY(xAngle);
        }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: scans through GameEntityType/BattleComponent.OverlaySpot/Slot.Team, a battle-entity model this code does not hold.
        [Handler]
        void OnHandle(SpotCombatLeaderMessage msg)
        {
            Dictionary<string, float> timingPresData = msg.Data.Timing;
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;
            // The Timing keys are required, but the prefab keys are optional: a missing Hand,
            // Shake or Flare entry just skips that effect at its scheduled time.
            DOVirtualEx.DelayedCallFix(timingPresData["HandStartTime"], delegate
            {
                if (prefab.TryGetValue("Hand", out TriggerPrefab handPresData))
                    PlayTriggerPrefab(msg.From, handPresData);
            });
            DOVirtualEx.DelayedCallFix(timingPresData["ShakeStartTime"], delegate
            {
                if (prefab.TryGetValue("Shake", out TriggerPrefab shakePresData))
                    PlayTriggerPrefab(msg.From, shakePresData);
            });
            DOVirtualEx.DelayedCallFix(timingPresData["FlareStartTime"], delegate
            {
                if (prefab.TryGetValue("Flare", out TriggerPrefab flarePresData))
                    PlayTriggerPrefab(msg.From, flarePresData);
            });

            DOVirtualEx.DelayedCallFix(timingPresData["ScanStartTime"], delegate
            {
                // The overlay is shown only when the target is a Formation or an Enemy; any other
                // target type leaves the callback early.
                switch (msg.Target.Type)
                {
                    case Melvezo.GameEntityType.Formation:
                    case Melvezo.GameEntityType.Enemy:
                        break;

                    default:
                        return;
                }

                GameObject.FindAnyObjectByType<BattleComponent>().OverlaySpot(msg.Target.Team.Slots);
            });

            DOVirtualEx.DelayedCallFix(timingPresData["HitStartTime"], delegate
            {
            });
        }
#endif

        [Handler]
        void OnHandle(ThunderBallCombatMessage msg)
        {
            Character character = msg.From.Character;
            // There is no figure to read, since the image and the card name both come from the
            // character, so the whole effect is skipped.
            if (character == null)
                return;

            Dictionary<string, float> timingPresData = msg.Data.Timing;
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;

            Vector3 attackerPos = msg.From.transform.position;
            Vector3 targetPos = msg.Defender.GetCenterPosition();
            float angle = CalculateXZPlaneAngle(attackerPos, targetPos);
            // The XZ angle is split into four sectors: Top covers (330, 360] and [0, 30], Right
            // covers (30, 150], Bottom covers (150, 220], and Left covers everything else. The
            // sectors are not of equal width. An angle of 200 counts as Bottom and 250 counts as
            // Left.
            string directionStr =
                angle > 330 || angle <= 30 ? "Top" :
                angle > 30 && angle <= 150 ? "Right" :
                angle > 150 && angle <= 220 ? "Bottom" : "Left";

            // The controller path is built from directionStr. It therefore needs an asset for each
            // of the four directions.
            RuntimeAnimatorController animatorController = BundleResources.Load<RuntimeAnimatorController>($"Animation/FxAnim_ThunderBall_{directionStr}_Attack");
            Image fromImage = character.FigureImageTransform.GetComponent<Image>();
            string fromName = character.Card.Name;

            DOVirtualEx.DelayedCallFix(timingPresData["BallStartTime"], delegate
            {
                TriggerPrefab attackPresData = prefab["Attack"];
                GameObject ballGo = GameObject.Instantiate(BundleResources.Load<GameObject>(attackPresData.Prefab), Root.transform);

                // These sectors must match the ones that pick directionStr, so the ball's Z
                // rotation agrees with the loaded animation. Top maps to 0, Right to 90, Bottom to
                // 180 and Left to 270.
                float zAngle =
                angle > 330 || angle <= 30 ? 0 :
                angle > 30 && angle <= 150 ? 90 :
                angle > 150 && angle <= 220 ? 180 : 270;

                ballGo.transform.eulerAngles = new Vector3(0, 0, zAngle);
            });
            DOVirtualEx.DelayedCallFix(timingPresData["SpriteChangeStartTime"], delegate
            {
            });
            DOVirtualEx.DelayedCallFix(timingPresData["SpriteReturnStartTime"], delegate
            {
            });
        }

        [Handler]
        void OnHandle(SpiderWebCombatLeaderMessage msg)
        {
            Slot slot = msg.Attacker.GetSlot();
            Character character = msg.Attacker.GetSlot().Character;

            Dictionary<string, float> timingPresData = msg.Data.Timing;
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;
            Dictionary<string, Ease> easingPresData = msg.Data.Easing;

            var web = EffectPrefabPool.Spawn(prefab["WebLine"].Prefab, Root);
            web.transform.localPosition = Vector3.zero;

            Action<Transform, bool> setActiveChilds = delegate (Transform tr, bool value)
            {
                if (tr == null) return;
                if (tr.childCount == 0) return;

                foreach (Transform o in tr)
                {
                    o.gameObject.SetActive(value);
                }
            };
            // The web stays hidden while its pivots are moved to the start position. This keeps it
            // from showing one frame at the pool's spawn location.
            web.SetActive(false);

            GameObject startPivot = null;
            Func<Vector3> getStartPosition;
            if (prefab.ContainsKey("Pivot"))
            {
                Transform pivotParent = GetEffectPositionTransform(slot, prefab["Pivot"].EffectLocation);
                startPivot = EffectPrefabPool.Spawn(prefab["Pivot"].Prefab, pivotParent);
                startPivot.SetActive(false);
                // The lambda reads the spawned pivot's position each time it is called, not a copy
                // taken at spawn time.
                getStartPosition = () => startPivot.transform.position;
            }
            else
            {
                getStartPosition = () => character.FigureImageTransform.position;
            }
            Transform pivot = web.transform.FindChildByName("Pivot");
            Transform movePivot = web.transform.FindChildByName("MovePivot");
            setActiveChilds(movePivot, false);

            // 이동 시작 위치
            movePivot.transform.position = getStartPosition();
            // 발사체의 기본 위치 pivot 을 시작위치로 이동
            pivot.transform.position = getStartPosition();

            web.SetActive(true);
            // Sound
            SoundTag soundTag_web = web.GetComponent<SoundTag>();
            if (soundTag_web != null)
                soundTag_web.PlaySoundGroup(SoundType.Particle, (MusicLane)character.Slot.Column);

            var bodyMove = movePivot.transform.DOMove(msg.TargetPosition, timingPresData["ShootDuration"], false);
            bodyMove.SetEase(easingPresData["ShootEasing"]);

            Sequence s = DOTween.Sequence();

            // tail move
            var tailBaesSetTween = DOTweenEx.ToFloat(0f, 0f, timingPresData["TailShootStartTime"],
                (value) =>
                {
                    pivot.transform.position = movePivot.transform.position;
                });

            var tailMove = pivot.transform.DOMove(msg.TargetPosition, timingPresData["TailShootDuration"], false);
            tailMove.SetEase(easingPresData["TailShootEasing"]);
            tailMove.OnComplete(delegate
            {
                // The scale is reset to one before the web is deactivated, so a pooled instance
                // comes back at its normal size.
                web.transform.localScale = Vector3.one;
            });

            // The head tween runs independently, outside this sequence. Only the tail timing
            // decides when the sequence finishes and the web is hidden.
            s.Append(tailBaesSetTween);
            s.Append(tailMove);

            DOTweenEx.AppendCallbackFix(s, delegate
            {
                web.SetActive(false);
            });
        }

        [Handler]
        void OnHandle(QuakeCombatLeaderMessage msg)
        {
            Dictionary<string, float> timingPresData = msg.Data.Timing;
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;

            DOVirtualEx.DelayedCallFix(timingPresData["EffectStartTime"], delegate
            {
                PlayTriggerPrefab(msg.From, prefab["Effect"]);
            });
            DOVirtualEx.DelayedCallFix(timingPresData["DistortionStartTime"], delegate
            {
                PlayTriggerPrefab(msg.From, prefab["Distortion"]);
            });
        }

        [Handler]
        void OnHandle(BlackBoltCombatLeaderMessage msg)
        {
            Dictionary<string, float> timingPresData = msg.Data.Timing;
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;

            DOVirtualEx.DelayedCallFix(timingPresData["EffectStartTime"], delegate
            {
                // 리더 이펙트 출력
                PlayTriggerPrefab(msg.From, prefab["Effect"]);
            });
            DOVirtualEx.DelayedCallFix(timingPresData["AttackStartTime"], delegate
            {
                // 필드 이펙트 출력
                PlayTriggerPrefab(msg.From, prefab["FieldEffect"]);
            });
            DOVirtualEx.DelayedCallFix(timingPresData["DistortionStartTime"], delegate
            {
                TriggerPrefab distortionPresData = prefab["Distortion"];
                GameObject go = PlayTriggerPrefab(msg.From, distortionPresData);
                // The distortion is placed at the world origin instead of at the attacker.
                go.transform.position = new Vector3(0, 0, 0);
                // An attacker that is not an Ally has the sorting order raised by 4, which draws
                // its distortion above one from an Ally.
                go.GetComponent<SpriteRenderer>().sortingOrder += msg.From.PlayerNo == DuelSceneMainModule.MyPlayerNo ? 0 : 4;
            });
        }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: sorts the return effect through EffectSortingLayering.FindFWDFigureImageTransform, a sorting-layer model this code does not hold.
        [Handler]
        void OnHandle(WaspCombatLeaderMessage msg)
        {
            Dictionary<string, float> timingPresData = msg.Data.Timing;
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;

            Character character = msg.From.Character;
            // The scale is saved before any tween runs, so the return step can restore it after
            // scaling down to zero.
            Vector3 originalScale = character.FigureImageTransform.localScale;

            DOVirtualEx.DelayedCallFix(timingPresData["EffectStartTime"], delegate
            {
                character.FigureImageTransform.DOScale(Vector3.zero, timingPresData["ScaleDownDuration"]);
            });
            DOVirtualEx.DelayedCallFix(msg.ReturnStartTime, delegate
            {
                GameObject go = PlayTriggerPrefab(msg.From, prefab["ReturnEffect"]);
                // 전방 정렬
                Transform fwdTr = EffectSortingLayering.FindFWDFigureImageTransform();
                if(fwdTr != null)
                {
                    // The return effect is moved under the front figure image so it sorts with
                    // that image. When there is no such image, it stays where PlayTriggerPrefab
                    // placed it.
                    go.transform.SetParent(fwdTr);
                    go.transform.position = fwdTr.position;
                }
                
                character.FigureImageTransform.DOScale(originalScale, timingPresData["ScaleUpDuration"]);
            });
            // UpEffect begins exactly when the scale-up tween started at ReturnStartTime is due to
            // end.
            DOVirtualEx.DelayedCallFix(msg.ReturnStartTime + timingPresData["ScaleUpDuration"], delegate
            {
                PlayTriggerPrefab(msg.From, prefab["UpEffect"]);
            });
            DOVirtualEx.DelayedCallFix(timingPresData["HideImageStartTime"], delegate
            {
                character.FigureImageTransform.gameObject.SetActive(false);
            });
            DOVirtualEx.DelayedCallFix(timingPresData["ShowImageStartTime"], delegate
            {
                character.FigureImageTransform.gameObject.SetActive(true);
            });
        }
#endif

        [Handler]
        void OnHandle(VenomCombatMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;

            GameObject go = PlayTriggerPrefab(msg.From, prefab["Start"]);
            var mainTextureTargetContainer = go.GetComponent<MainTextureTargetContainer>();
            if (mainTextureTargetContainer != null)
                mainTextureTargetContainer.ApplyBillboardImage(msg.From.Character);
        }

        [Handler]
        void OnHandle(DeathlokCombatLeaderMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;

            ProjectileBaseData missilePresData = msg.Data.ProjectileData.GetData(ProjectileType.Missile);
            float missileCount = missilePresData.FloatData["Count"];

            float delay = missilePresData.FloatData["Delay"];

            var startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            var targetPos = msg.Leader.BillboardTransform.position;
            var seq = DOTween.Sequence();
            // missileCount is a float, so the loop runs ceil(Count) times. For example, a Count of
            // 3 gives the indices 0, 1 and 2, and each is followed by a Delay gap.
            for (int i = 0; i < missileCount; i++)
            {
                // Each missile aims at a random point within the RandomOffsetX and RandomOffsetY
                // range of the leader's billboard, and Z is left unchanged.
                var targetPosOffset = targetPos + new Vector3(
                    UnityEngine.Random.Range(-missilePresData.FloatData["RandomOffsetX"], missilePresData.FloatData["RandomOffsetX"]),
                    UnityEngine.Random.Range(-missilePresData.FloatData["RandomOffsetY"], missilePresData.FloatData["RandomOffsetY"])
                    , 0f);
                DOTweenEx.AppendCallbackFix(seq, delegate
                {
                });
                DOTweenEx.AppendIntervalFix(seq, delay);
            }
        }
        [Handler]
        void OnHandle(SandManCombatMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;
            // x, y and z map an XZ angle in degrees, at 45-degree steps, to the slash's Euler
            // component on that axis. Each key 360 repeats its key 0 value, so any angle that
            // reaches the top step still has a step above it.
            Dictionary<int, float> x = null, y = null, z = null;

            x = new Dictionary<int, float>() {
                {0,-2.037f },
                {45, -11.224f},
                {90, -8.353f},
                {135, -10.695f},
                {180, 28.785f },
                {225, 12.913f },
                {270, -2.308f },
                {315, 4.206f },
                {360, -2.037f }
            };
            y = new Dictionary<int, float>(){
                {0,-43.794f },
                {45, -23.874f},
                {90, 3.657f},
                {135, -303.124f},
                {180, -252.17f },
                {225, -212.267f },
                {270, -156.079f },
                {315, -136.187f },
                {360, -43.794f }
            };
            z = new Dictionary<int, float>() {
                {0,6.128f },
                {45, -34.518f},
                {90, -61.494f},
                {135, -38.967f},
                {180, -50.116f },
                {225, -23.173f },
                {270, -30.028f },
                {315, -17.788f },
                {360, 6.128f}
            };

            // Each rotation axis reads its own table through ShiftDegreeByOrigin with the same attack angle,
            // so all three components follow one direction.
            Func<float, Dictionary<int, float>, float> getEuler = ShiftDegreeByOrigin;

            Vector3 attackerPos = msg.From.transform.position;
            Vector3 targetPos = msg.TargetPosition;
            
            float angle = CalculateXZPlaneAngle(attackerPos, targetPos);
            float newangle = angle * Mathf.Deg2Rad;

            // Each term is a fixed curve of the XZ angle in radians: x = -0.18*sin(a/2) - 0.1, y =
            // -0.08*sin(2a) - 0.21, z = 0.3*cos(a + pi/2) + 0.35. At angle 0 this gives (-0.1,
            // -0.21, 0.35); at 90 degrees x is about -0.227, y is -0.21 and z is 0.05.
            Vector3 offset = new Vector3(-Mathf.Sin(newangle/2)*0.18f-0.1f, -Mathf.Sin(newangle*2)*0.08f-0.21f, Mathf.Cos(newangle+Mathf.PI/2)*0.3f+0.35f);
            Vector3 effectRotation = new Vector3(
                getEuler(angle,x),
                getEuler(angle,y),
                getEuler(angle, z));

            TriggerPrefab topPresData =  prefab["Slash"];
            GameObject slashEffect = PlayTriggerPrefab(msg.From, topPresData);
            slashEffect.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            GameObject slashGo = slashEffect.FindChildByName("Slash_Pivot");
            slashGo.transform.localPosition = offset;

            // The offset and the rotation are both set on the Slash_Pivot child, so the outer
            // object stays exactly at the attacker's pivot.
            slashGo.transform.localEulerAngles = effectRotation;
        }

        // Reads a table keyed by 45-degree steps, blending linearly between the two steps around
        // the angle (the 360 key closes the circle).
        float ShiftDegreeByOrigin(float angle, Dictionary<int, float> table)
        {
            int lower = Mathf.Clamp((int)(angle / 45f) * 45, 0, 315);
            return Mathf.Lerp(table[lower], table[lower + 45], (angle - lower) / 45f);
        }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: shakes through CameraEffectComponent and reads PresentationBundle/BundleData and tween Id, a camera/bundle model this code does not hold.
        [Handler]
        void OnHandle(VenomTentacleCombatLeaderMessage msg)
        {
            Dictionary<string, float> timingPresData = msg.Data.Timing;
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;
            Dictionary<string, Ease> easing = msg.Data.Easing;

            Character character = msg.From.Character;
            Vector3 leftPos = GetPivotPositionAt(character, prefab["LeftPivot"]);
            Vector3 rightPos = GetPivotPositionAt(character, prefab["RightPivot"]);

            Func<Vector3, string, GameObject> createTentacleAtPivot = delegate (Vector3 pivot, string tag)
           {
               GameObject tentacle = GameObject.Instantiate(prefab["Tentacle"].Prefab, Root.transform);
               SpriteRenderer sp = tentacle.GetComponentInChildren<SpriteRenderer>();
               sp.sortingOrder += 2;
               // Only the left tentacle is flipped on Y, so the two tentacles mirror each other.
               if (tag == "leftTentacle")
                   sp.flipY = true;
               tentacle.transform.position = pivot;
               return tentacle;
           };

            Action<GameObject> onShootAction = delegate (GameObject hitTarget)
           {
                // Hit Time - Hit
                var giveDamageAndHitEffect = hitTarget.transform.DORotate(Vector3.one * timingPresData["HitDuration"], timingPresData["HitDuration"], RotateMode.WorldAxisAdd);
                giveDamageAndHitEffect.Id("GiveTentacleDamageAndHitEffect");
                giveDamageAndHitEffect.SetEase(Ease.OutQuad);
                giveDamageAndHitEffect.OnComplete((TweenCallback)delegate
                {
                   // 대상 target에게 피격 effect 쏴줌.
                    PlayTriggerPrefab(msg.Defender, prefab["TentacleHit"]);
                });
                giveDamageAndHitEffect.OnKill((TweenCallback)delegate { });
            };

            Action<GameObject, Vector3> onReturnAction = delegate (GameObject head, Vector3 tentacleStartPoint)
           {
               var revoke = head.transform.DOMove(tentacleStartPoint, timingPresData["ReturnDuration"], false);
               revoke.Id("REVOKE");
               revoke.SetEase(easing["ReturnEasing"]);
               revoke.OnComplete((TweenCallback)delegate
               {
               });
           };

            GameObject leftTentacle = null;
            GameObject rightTentacle = null;

            DOVirtualEx.DelayedCallFix(timingPresData["EffectStartTime"], delegate
            {
                PlayTriggerPrefab(msg.From, prefab["Effect"]);
            });

            DOVirtualEx.DelayedCallFix(timingPresData["TentacleStartTime"], delegate
            {
                PlayTriggerPrefab(msg.From, prefab["LeftEffect"]);

                leftTentacle = createTentacleAtPivot(leftPos, "leftTentacle");
            });

            DOVirtualEx.DelayedCallFix(timingPresData["ShakeStartTime"], delegate
            {
                // 화면 흔드림
                if (timingPresData.TryGetValue("ShakeDuration", out float shakeDuration))
                    CameraEffectComponent.Instance.CameraShake(shakeDuration);

                if (msg.Data.BundleData.TryGetValue("RightDuration", out PresentationBundle bundle1))
                {
                    // The right tentacle is created after an extra RightDuration counted from
                    // ShakeStartTime. When the bundle has no RightDuration entry, rightTentacle
                    // stays null.
                    DOVirtual.DelayedCall(bundle1.FloatData["RightDuration"], delegate
                    {
                        PlayTriggerPrefab(msg.From, prefab["RightEffect"]);
                        rightTentacle = createTentacleAtPivot(rightPos, "rightTentacle");
                    });
                }
                
            });

            // The left tentacle must exist at this time, from TentacleStartTime. The right one,
            // from ShakeStartTime plus RightDuration, is skipped when it has not been created.
            DOVirtualEx.DelayedCallFix(timingPresData["ShootStartTime"], delegate
            {
                leftTentacle.transform.DOMove(msg.Defender.GetCenterPosition(), timingPresData["ShootDuration"], false).SetEase(easing["ShootEasing"])
                .OnComplete((TweenCallback)delegate
                {
                    onShootAction(leftTentacle);
                });

                if (rightTentacle != null)
                rightTentacle.transform.DOMove(msg.Defender.GetCenterPosition(), timingPresData["ShootDuration"], false).SetEase(easing["ShootEasing"])
                .OnComplete((TweenCallback)delegate
                {
                    onShootAction(rightTentacle);
                });
            });


            DOVirtualEx.DelayedCallFix(timingPresData["ReturnStartTime"], delegate
            {
                // The return goal is 10 units above where each tentacle stands at ReturnStartTime,
                // not its starting pivot.
                onReturnAction(leftTentacle, leftTentacle.transform.position + new Vector3(0f, 10f, 0f));
                if (rightTentacle != null)
                    onReturnAction(rightTentacle, rightTentacle.transform.position + new Vector3(0f, 10f, 0f));
            });
        }
#endif

    }
}
