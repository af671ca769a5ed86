/*
 * Spawns and positions the visual and audio effects for several duel-scene attacks. Each handler
 * is tagged with a ShotTrigger ID and takes its own combat message type. It fetches a dictionary
 * of role-keyed prefabs with PrefabDict[msg], spawns effects through PlayTriggerPrefab or
 * EffectTool.PlayOnce, places and aims them at the target, and stretches beams to fit the
 * distance. Later steps wait on something: a callback handed to PlayTriggerPrefab, a DOTween
 * timer, a projectile's arrival, or a face registered with DiceRoller. Handlers return either the
 * main beam, null, or nothing.
 */
using System;
using System.Collections.Generic;
using ZenviRen;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Debug = Melvezo.Debug;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region 齐格飞.极

        /// <summary>
        /// Spawns a beam, then for each hit-effect spawn hands over a sequence that moves an end
        /// pivot from the character's pivot to the target, holds, and despawns the beam; the beam
        /// object is returned at once.
        /// </summary>
        [ShotTrigger(ShotTriggerAgent.Opti.Presetting.ID_SigmundX)]
        GameObject Sigmund_D(LaserCombatMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = PrefabDict[msg];

            // Both pivots are bare GameObjects parented under Root; the sequence moves only
            // endPivot, and startPivot is just set to the start position.
            Transform startPivot;
            Transform endPivot;

            Character character = msg.From;

            GameObject beam = PlayTriggerPrefab(msg.From, prefab["Beam"]);

            // Use pivot to control
            startPivot = new GameObject().transform;
            endPivot = new GameObject().transform;

            startPivot.SetParent(Root);
            endPivot.SetParent(Root);

            // Every duration is zero, so the move and the hold add no time and the despawn
            // callback follows the move without any pause.
            Dictionary<string, float> timing = new Dictionary<string, float>
            {
                {"MoveDuration", 0},
                {"AfterArriveDuration", 0},
                {"ExpandDuration", 0},
                {"FlickingDuration",0 },
                {"SeizedStayDuration", 0},
                {"ShrinkDuration",0 },
                {"Beam", 0f}
            };

            Dictionary<string, Ease> easing = new Dictionary<string, Ease>
            {
                { "MoveEasing", Ease.Linear },
                { "ExpandEasing", Ease.InOutQuad },
                { "ShrinkEasing", Ease.InOutQuad }
            };

            // The start position is read inside this callback, so it reflects where the
            // character's pivot is when the callback runs, not when the handler was entered.
            void BeginSequence()
            {
                // Record Start position
                Vector3 from = GetPivotPositionAt(character, prefab["Pivot"]);

                // The beam is re-enabled here because the sequence may start after
                // PlayTriggerPrefab has already spawned it.
                beam.SetActive(true);
                startPivot.position = from;
                endPivot.position = from;

                Sequence sequence = DOTween.Sequence();

                #region 进行中

                Tweener hTweener;

                // Before arrive: appending throw-trail
                hTweener = endPivot.DOMove(msg.TargetPosition, timing["MoveDuration"]).SetEase(easing["MoveEasing"]);
                sequence.Append(hTweener);

                // After arrive: hold
                DOTweenEx.AppendIntervalFix(sequence, timing["AfterArriveDuration"]);

                #endregion

                #region 射击结束

                // The despawn is appended after the move and the hold, so it happens only once the
                // sequence has reached this point.
                DOTweenEx.AppendCallbackFix(sequence, () =>
                {
                    EffectPrefabPool.Despawn(beam, true);
                });

                #endregion
            }

            // BeginSequence is passed once per spawn, so a SpawnExCount of 3 builds three
            // sequences that all despawn the same beam; with a count of 0 no hit effect spawns and
            // BeginSequence is never passed on.
            for (int i = 0; i < prefab["HitEffect"].SpawnExCount; i++)
            {
                GameObject hit = PlayTriggerPrefab(msg.From, prefab["HitEffect"], BeginSequence);
                // Each hit effect is moved onto the target after spawning, then recoloured by its
                // prefab settings.
                hit.transform.position = msg.TargetPosition;
                ProcessColorVariation(hit, prefab["HitEffect"]);
            }
            return beam;
        }


        #endregion

        #region 灭霸
        [ShotTrigger(ShotTriggerAgent.Opti.Presetting.ID_ThanosCombat)]
        GameObject Thanos_Combat_D(ThanosCombatLeaderMessage msg)
        {
            // startPos is computed once from the character's pivot, so all four shots start from
            // the same point even if the character moves.
            Dictionary<string, TriggerPrefab> prefab = PrefabDict[msg];
            Vector3 startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

            PlayTriggerPrefab(msg.From, prefab["Start"]);

            // Plays the Hit prefab four times; each play's callback fires one Shoot beam at the
            // leader's position as read when that callback runs.
            for (int i = 0; i < 4; i++)
            {
                PlayTriggerPrefab(msg.From, prefab["Hit"], () =>
                {
                    Vector3 targetPosition = msg.Leader.transform.position;

                    var result = EffectTool.PlayOnce(prefab["Shoot"].Prefab, Root, true);
                    ProcessColorVariation(result, prefab["Shoot"]);
                    result.transform.position = startPos;
                    // The beam is first stretched to span startPos to the target, then LookAt aims
                    // it, and finally the X Euler angle is overridden to 90 while the other
                    // components from LookAt are kept.
                    EffectLengthHelper.Process(result, startPos, targetPosition);
                    result.transform.LookAt(targetPosition);
                    result.transform.localEulerAngles = result.transform.localEulerAngles.OverrideX(90);
                });
            }

            return null;
        }
        #endregion

        #region 瑟诺斯
        [ShotTrigger(ShotTriggerAgent.Opti.Presetting.ID_ShockerCombat)]
        GameObject Shocker_Combat_D(ShockerCombatLeaderMessage msg)
        {
            
            Dictionary<string, TriggerPrefab> prefab = PrefabDict[msg];
            PlayTriggerPrefab(msg.From, prefab["Start"]);

            // The two muzzle points mirror each other at (0, -0.75, -1.05) and (0, 0.75, -1.05)
            // around the Start prefab's pivot.
            var leftPos = GetPivotPositionAt(msg.From, prefab["Start"], new Vector3(0.0f, -0.75f, -1.05f));
            var rightPos = GetPivotPositionAt(msg.From, prefab["Start"], new Vector3(0.0f, 0.75f, -1.05f));

            // 延迟发射
            DOTween.To(() => 0.0f, time => { }, 0.75f, 0.75f)
                .OnComplete(() =>
                    {
                        // The surrounding DOTween.To tweens a discarded value from 0 to 0.75 over
                        // 0.75 seconds and works only as a timer; the muzzle points were captured
                        // before the wait, while the leader's position is read after it.
                        Action<Vector3, Vector3> effect = (from, to) =>
                        {
                            var target = EffectTool.PlayOnce(prefab["Shoot"].Prefab, Root, true);

                            ProcessColorVariation(target, prefab["Shoot"]);
                            target.transform.position = from;
                            EffectLengthHelper.Process(target, from, to);
                            target.transform.LookAt(to);
                            target.transform.localEulerAngles = target.transform.localEulerAngles.OverrideX(90);
                        };

                        var leaderPos = msg.Leader.transform.position;
                        effect.Invoke(leftPos, leaderPos);
                        effect.Invoke(rightPos, leaderPos);
                    }
                );

            return null;
        }
        #endregion

        #region 菲克斯
        [ShotTrigger(ShotTriggerAgent.Opti.Presetting.ID_ElectroCombatLeaderDefault)]
        GameObject Electro_Combat_Leader_D(ElectroCombatLeaderMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = PrefabDict[msg];
            // Instead of a length helper, the beam's Y scale is set to the distance measured in
            // slot heights, e.g. a distance of 3 with a slot height of 1.5 gives a Y scale of 2.
            void Shoot(Vector3 from, Vector3 to)
            {
                var target = EffectTool.PlayOnce(prefab["Shoot"].Prefab, Root, true);

                ProcessColorVariation(target, prefab["Shoot"]);
                target.transform.position = from;
                //以格子大小为单位
                Vector3 theTargetRotation = to - from;
                float lengthTarget = theTargetRotation.magnitude;
                Vector2 size = Slot.GetSize();
                float length = lengthTarget / size.y;

                // 调整特效一些细节
                target.transform.localScale = target.transform.localScale.OverrideY(length);
                target.transform.LookAt(to);
                target.transform.localEulerAngles = target.transform.localEulerAngles.OverrideX(90);
            }

            // The muzzle offsets sit further back (-1.87 on Z) than the Shocker ones and are taken
            // around the Shoot prefab's pivot.
            var leftPos = GetPivotPositionAt(msg.From, prefab["Shoot"], new Vector3(0, -0.75f, -1.87f));
            var rightPos = GetPivotPositionAt(msg.From, prefab["Shoot"], new Vector3(0, 0.75f, -1.87f));

            void PlayStart()
            {
                // Each Start effect is spawned normally and then moved onto its muzzle point.
                GameObject leftStart = PlayTriggerPrefab(msg.From, prefab["Start"]);
                leftStart.transform.position = leftPos;

                GameObject rightStart = PlayTriggerPrefab(msg.From, prefab["Start"]);
                rightStart.transform.position = rightPos;
            }

            void ShootAtLeader()
            {
                Vector3 leaderPos = msg.Leader.transform.position;

                // 左右两端分别发射特效
                Shoot(leftPos, leaderPos);
                Shoot(rightPos, leaderPos);

                // The hit effect is played on the leader, not on the attacker.
                PlayTriggerPrefab(msg.Leader, prefab["Hit"]);
            }

            // Start and both shots run immediately one after the other, with no delay between
            // them.
            PlayStart();
            ShootAtLeader();
            return null;
        }
        [ShotTrigger(ShotTriggerAgent.Opti.Presetting.ID_WhiplashYQ100)]
        GameObject WhiplashYQ100_D(WhiplashCombatMessage msg)
        {
            // YQ100 Attack Trigger
            Dictionary<string, TriggerPrefab> prefab = PrefabDict[msg];

            // effAngle stays zero, so every Attack effect ends up with zero local rotation.
            var effAngle = Vector3.zero;
            void InitPosition(TriggerPrefab pivotPrefab)
            {
                // Positions come from the parent character's pivots, while the effect itself is
                // spawned through msg.From.
                Vector3 pos = GetPivotPositionAt(msg.From.GetParentCharacter(), pivotPrefab);

                GameObject obj = PlayTriggerPrefab(msg.From, prefab["Attack"]);
                obj.transform.position = pos;
                obj.transform.localEulerAngles = effAngle;
            }

            // start
            InitPosition(prefab["AL"]);
            // Together with the AL call above, this places one Attack effect at each of the four
            // pivot prefabs AL, AR, BL and BR.
            InitPosition(prefab["AR"]);
            InitPosition(prefab["BL"]);
            InitPosition(prefab["BR"]);

            PlayTriggerPrefab(msg.From, prefab["Caption"], this.FlyOutPainting);

            // heavyhit sprite
            UnityEngine.UI.Image fromImage = prefab["Remained"].Prefab.GetComponentInChildren<UnityEngine.UI.Image>();
            // The Image is taken from the Remained prefab asset, not from a spawned instance; its
            // sprite is cached so the 0.06-second timer below can write it back.
            Sprite originalSprite = fromImage.sprite;

            // 敌人受击HeavyHit
            msg.Defender.AllHeavyHit(1f);

            // 0.06秒后图片替换
            DOTween.To(() => 0, x => { }, 1, 0.06f)
                .OnComplete(() => { fromImage.sprite = originalSprite; });

            return null;
        }



        #endregion

        #region 雷神索尔

        [ShotTrigger(ShotTriggerAgent.Opti.Presetting.ID_ThorCombatLeaderDefault)]
        GameObject Thor_Combat_Leader_D(ThorCombatLeaderMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = PrefabDict[msg];

            // Shake duration and strength are read from the Blink prefab's ExtraData1 and
            // ExtraData2.
            Dictionary<string, float> timing = new Dictionary<string, float>
            {
                {"ShakeDuration", prefab["Blink"].ExtraData1},
                {"ShakeStrength", prefab["Blink"].ExtraData2}
            };

            void BeginEffect()
            {
                GameObject back = PlayTriggerPrefab(msg.From, prefab["BackEffect"]);
                // Moving the back effect to first sibling draws it behind its siblings when they
                // sit under a UI canvas.
                back.transform.SetAsFirstSibling();
                PlayTriggerPrefab(msg.From, prefab["FrontEffect"]);
            }

            void Shoot()
            {
                Vector3 position = msg.Defender.GetTargetPosition();

                // 根据格子数量、距离判断长度
                Vector3 theTargetRotation = position - msg.From.transform.position;
                // The length is the distance from the attacker's transform to the defender's
                // target in slot heights, e.g. 6 units with a slot height of 2 gives 3.
                float lengthTarget = theTargetRotation.magnitude;
                Vector2 size = Slot.GetSize();
                float length = lengthTarget / size.y;

                // DOShakePosition arguments after duration and strength are vibrato 60, randomness
                // 90, no snapping and fade-out on.
                msg.From.Character.FigureImageTransform.DOShakePosition(
                    timing["ShakeDuration"],
                    timing["ShakeStrength"],
                    60, 90, false, true);

                // The thunder is spawned under the attacker with its scale forced to one, then
                // reparented to Root; SetParent keeps world position by default, so it stays where
                // it spawned.
                var target = EffectTool.PlayOnce(prefab["Thunder"].Prefab, msg.From.transform, true);

                target.transform.localScale = Vector3.one; // <== Locked
                target.transform.SetParent(Root);
                target.transform.LookAt(position);

                var angleCache = target.transform.localEulerAngles; // Used for override

                target.transform.localEulerAngles = angleCache.OverrideX(90);
                // Only the named lightning child is stretched along Y, so the parent's rotation
                // and unit scale are left untouched.
                var subObj = target.transform.FindChildByName("Fx_Dule_Thor_Lightning_Default");
                subObj.localScale = new Vector3(1, length, 1);
            }

            void Hit()
            {
                // 音效部分
                Leader leader = msg.Defender.GetLeader();
                if (leader != null)
                    PlayTriggerPrefab(leader, prefab["HitEffect"]);
            }

            // At rank level 0 the begin, shoot and hit steps are registered with DiceRoller on the
            // third shot timing for a Failed roll; this reads index 2, so ShotTimingList needs at
            // least three entries.
            if (msg.Defender.MainTarget.Rank.Level == 0)
            {
                DiceRoller.RegisterFace(msg.ShotTimingList[2], CombatNumSet.Failed, BeginEffect, Shoot, Hit);
            }
            else
            {
                // At any other level the bolt is fired that many times at once with no begin or
                // hit effects, e.g. level 3 stacks three bolts.
                int shotCount = msg.Defender.MainTarget.Rank.Level;
                for (int i = 0; i < shotCount; i++)
                {
                    Shoot();
                }
            }
            
            return null;
        }
        #endregion

        #region 克里斯

        [ShotTrigger(ShotTriggerAgent.Opti.Presetting.ID_CrisCombat)]
        GameObject Cris_Combat_Leader_D(WarMachineCombatMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = PrefabDict[msg];


            void Shoot(Vector3 fromPos, Vector3 toPos)
            {

                // The X override is applied before LookAt, so the final rotation here comes from
                // LookAt alone, unlike the other beam helpers.
                var target = EffectTool.PlayOnce(prefab["Shoot"].Prefab, Root, true);
                target.transform.localEulerAngles = target.transform.localEulerAngles.OverrideX(90);
                ProcessColorVariation(target, prefab["Shoot"]);
                // 左右两端分别发射特效
                target.transform.position = fromPos;
                EffectLengthHelper.Process(target, fromPos, toPos);
                target.transform.LookAt(toPos);
            }

            // These muzzle offsets match the Electro handler, mirrored at ±0.75 on Y and -1.87 on
            // Z.
            var leftPos = GetPivotPositionAt(msg.From, prefab["Shoot"], new Vector3(0, -0.75f, -1.87f));
            var rightPos = GetPivotPositionAt(msg.From, prefab["Shoot"], new Vector3(0, 0.75f, -1.87f));

            PlayTriggerPrefab(msg.From, prefab["Start"]);

            // 左右两端分别发射特效
            Shoot(leftPos, msg.Leader.transform.position);
            Shoot(rightPos, msg.Leader.transform.position);

            // The Hit prefab plays on the attacker rather than on the leader.
            PlayTriggerPrefab(msg.From, prefab["Hit"]);

            return null;
        }
        #endregion
        #region 庸斥

        [ShotTrigger(ShotTriggerAgent.Opti.Presetting.ID_YongchiCombat)]
        void Yongchi_Combat_D(WarMachineCombatMessage msg)
        {
            var projType = msg.ProjectileType;
            var projData = msg.ProjectileBaseData;

            Dictionary<string, TriggerPrefab> prefab = PrefabDict[msg];

            // Fires one projectile from every attacker to every damaged entry, e.g. 2 attackers
            // and 3 entries give 6 projectiles.
            foreach (Character character in msg.Attackers)
            {
                // 起始位置
                Vector3 fromPos = GetPivotPositionAt(character, prefab["Pivot"]);

                foreach (var kvp in msg.Damagings)
                {
                    Vector3 toPos = kvp.RootTransform.position;

                    // 敌人轨迹
                    BaseProjectile proj = ProjectileFactory.CreateProjectile(projType, null, projData);
                    // isLast is worked out per attacker, so the distortion effect plays once for
                    // each attacker, when its projectile to the final entry lands.
                    bool isLast = msg.Damagings.IndexOf(kvp) == msg.Damagings.Count - 1;
                    proj.Fire(fromPos, toPos, () =>
                    {
                        // 炸弹爆炸音效
                        GameObject boomAudioObj = PlayTriggerPrefab(msg.Target, prefab["Hit"]);
                        // toPos is a fresh local in each iteration, so every arrival callback
                        // places its hit at its own target.
                        boomAudioObj.transform.position = toPos;

                        if (isLast)
                            PlayTriggerPrefab(msg.Target, prefab["Distortion"]);
                    });
                }
            }
            
        }
        #endregion

        #region EricBrooks
        [ShotTrigger(ShotTriggerAgent.Opti.Presetting.ID_EricBrooksCombat)]
        void EricBrooks_Combat_D(EricBrooksCombatLeaderMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = PrefabDict[msg];

            // 采用第一个角色伤害的格子的位置作为主伤荧幕特效显示的位置
            Vector3 headPosition = msg.Defender.GetTargetPosition();
            // headPosition is read once from the defender and is shared by the start effect and
            // every End effect.
            TriggerPrefab prefabEnd = prefab["End"];

            // 爆炸特效
            void BoomShoot(GameObject fromCharacter)
            {
                // The red blink is applied directly to the attacker's character object; no prefab
                // is spawned for it.
                EffectFactory.RedBlink(fromCharacter);
            }

            void BeginSequence()
            {
                GameObject m55sObj = PlayTriggerPrefab(msg.From, prefab["Start"]);
                // The start effect is moved onto the head position only when a Pivot prefab is
                // configured; otherwise it stays where PlayTriggerPrefab placed it.
                if (prefab.ContainsKey("Pivot"))
                {
                    m55sObj.transform.position = headPosition;
                }
            }

            BeginSequence();

            //主范围爆炸
            BoomShoot(msg.From.Character.gameObject);

            // Spawns SpawnExCount End effects on the same head position, each recoloured by its
            // prefab settings; a count of 0 spawns none.
            for (int i = 0; i < prefab["End"].SpawnExCount; i++)
            {
                GameObject hitBoom = PlayTriggerPrefab(msg.From, prefabEnd);
                hitBoom.transform.position = headPosition;

                ProcessColorVariation(hitBoom,prefabEnd);
            }

        }
        #endregion EricBrooks
    }
}
