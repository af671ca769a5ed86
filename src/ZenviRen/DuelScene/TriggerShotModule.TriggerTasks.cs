/*
 * Presentation handlers for duel trigger messages. Most take a message and a dictionary of prefabs
 * keyed by role name such as "Start", "Hit" or "Shield", spawn effects through PlayTriggerPrefab
 * and place them from the message's leaders, targets or pivot offsets. Follow-up steps are timed
 * with DOTween sequences or projectile hit callbacks, and some handlers also read timing and
 * easing dictionaries. A key missing from any of these dictionaries makes the Dictionary indexer
 * throw. The resource handlers end in FireResourceToBoard, which finds the owning player's board
 * scene and schedules the HUD gather animation.
 */
using EvtaRel.Duel.Execution;
using DG.Tweening;
using UnityEngine;
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.CommonTools;
using Melvezo;
using IxmeZa;
using UnityEngine.SceneManagement;
using ZenviRen.DuelScene;
using DeathlokCombatLeaderMessage = ZenviRen.DuelScene.DeathlokCombatLeaderMessage;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region TriggerTask


        /// <summary>
        /// Spawns the Distortion prefab on the leader and sizes every UI particle system in it to
        /// the leader's figure image. For example, a 200 by 300 rect gives start sizes X 200, Y 300
        /// and Z 1.
        /// </summary>
        private void TriggerTask1(BlackBoltCombatLeaderMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            // 验证效果链路
            var obj = this.PlayTriggerPrefab(msg.Leader, prefab["Distortion"]);

            // 获取主要的纹理组件及其子项
            var distortionMars = obj.GetComponent<MainTextureTargetContainer>();

            // If the prefab has no MainTextureTargetContainer, the spawned prefab is left as it
            // is.
            if (distortionMars != null)
            {
                // 获取角色RectImage RectSize
                var rectTransform = msg.Leader.FigureImage.GetComponent<RectTransform>();
                // The rect is in the RectTransform's local units, so parent scaling is not part of
                // these sizes.
                var rect = rectTransform.rect;

                // 将RectSize赋值到UIParticle，不考虑深度影响，当成2D处理。
                foreach (var uiParticles in distortionMars.UiParticleTargets)
                {
                    var mainModule = uiParticles.ParticleSystem.main;
                    // Unity ignores startSizeX, startSizeY and startSizeZ unless startSize3D is
                    // on, so it must be set before the per-axis values.
                    mainModule.startSize3D = true;
                    mainModule.startSizeX =
                        new ParticleSystem.MinMaxCurve(value: rect.width); //简单将UI Rect 的 W赋值给 X
                    mainModule.startSizeY =
                        new ParticleSystem.MinMaxCurve(value: rect.height); // 简单将UI Rect 的 H 赋值给 Y
                    mainModule.startSizeZ =
                        new ParticleSystem.MinMaxCurve(value: 1.0f); //将Z赋值1.
                }

                // Runs after the loop, so the container gets the figure's current sprite only once
                // all particle sizes are set.
                distortionMars.Apply(msg.Leader.FigureImage.sprite);
            }
        }

        private void TriggerTask2(BlackBoltCombatLeaderMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            // 验证效果链路
        }

        private void TriggerTask3(BlackBoltCombatLeaderMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            // 拿到角色的图片节点
            var character = msg.Leader;

        }

        #endregion

        /// <summary>
        /// Plays a short blink on the figure. At 0 s it shrinks to 0.1 and plays ScaleDown, at 0.05
        /// s it plays ScaleUp, at 0.1 s it restores the scale and hides the figure, and at 0.2 s it
        /// shows it again.
        /// </summary>
        private void CosmicTeleporterScale(Leader character, Dictionary<string, TriggerPrefab> prefab)
        {
            // 蟾蜍缩放效果，请勿直接使用！！！
            var originalScale = character.FigureImageTransform.localScale;
            // originalScale is read before the sequence is built, so the restore callback puts
            // back the pre-shrink scale rather than 0.1.
            DOTween.Sequence()
                // 1. 立即将物体缩放到极小
                .AppendCallback(() => character.FigureImageTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f))
                .AppendCallback(() => PlayTriggerPrefab(character, prefab["ScaleDown"]))
                // 3. 用动画恢复原始大小
                .AppendInterval(0.05f)
                .AppendCallback(() => PlayTriggerPrefab(character, prefab["ScaleUp"]))
                .AppendInterval(0.05f)
                .AppendCallback(() => character.FigureImageTransform.localScale = originalScale)
                .AppendCallback(() => character.FigureImageTransform.SetActive(false))
                .AppendInterval(0.1f)
                .AppendCallback(() => character.FigureImageTransform.SetActive(true))
                .Play();
        }


        /// <summary>
        /// Fires one missile per target from the leader's billboard. Each hit spawns the Hit prefab
        /// at that target's position. The projectile data is searched for across loaded objects,
        /// inactive ones included.
        /// </summary>
        private void DeathlokCombatLeaderProcessing(DeathlokCombatLeaderMessage msg,
            Dictionary<string, TriggerPrefab> prefab)
        {
            // 获取数据
            var presData = GameObject.FindAnyObjectByType<ProjectileBaseData>(FindObjectsInactive.Include);
            // Read once, so all missiles start from the same point.
            var startPos = msg.Leader.Character.BillboardTransform.position;

            foreach (var target in msg.Targets)
            {
                // Captured per target before firing, so the hit effect appears where the target
                // was at launch, even if it moves during flight.
                var targetPos = target.transform.position;

                // 生成子弹
                var projectile = ProjectileFactory.CreateProjectile(
                    ProjectileType.Missile,
                    presData.ProjectilePrefab,
                    presData
                );

                // 发射子弹
                projectile.Fire(
                    startPos,
                    targetPos,
                    () =>
                        // 子弹命中创建特效
                    {
                        // The effect is spawned through the leader, then moved in world space onto
                        // the target point.
                        var hitObj = this.PlayTriggerPrefab(msg.Leader, prefab["Hit"]);
                        hitObj.transform.position = targetPos;
                    });
            }
        }

        /// <summary>
        /// Builds two tentacles at the left and right pivots and shoots both toward TargetPosition,
        /// then plays the start effects and the shake. After ShootDuration it pulls them back to
        /// their pivots. It needs timing keys ShootDuration, ReturnDuration, ShakeDuration,
        /// ShakeStrength and ShakeVibrato, and easing keys ShootEasing and ReturnEasing.
        /// </summary>
        private void VenomTentacleCombatLeaderProcessing(VenomTentacleCombatLeaderMessage msg,
            Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing,
            Dictionary<string, Ease> easing)
        {
            // 触手起始位置
            var leftPos = this.GetPivotPositionAt(msg.From.Character.BillboardTransform, prefab["LeftPivot"]);
            var rightPos = this.GetPivotPositionAt(msg.From.Character.BillboardTransform, prefab["RightPivot"]);

            Func<Vector3, string, GameObject> createTentacleAtPivot = (Vector3 startPos, string tentacleName) =>
            {
                // 创建触手
                GameObject tentacle = PlayTriggerPrefab(msg.From, prefab[tentacleName]);
                // Kept inactive until onShootAction, so the tentacle does not show at the pivot
                // before it is shot.
                tentacle.SetActive(false);
                // 隐藏网
                var web = tentacle.FindChildByName("Fx_TentacleWeb");
                if (web != null)
                {
                    web.SetActive(false);
                }

                // 初始化位置
                var movePivot = tentacle.FindChildByName("MovePivot");
                var pivot = tentacle.FindChildByName("Pivot");
                // Both nodes start at the pivot, but later tweens only move MovePivot, so Pivot
                // stays put as the fixed end.
                movePivot.transform.position = startPos;
                pivot.transform.position = startPos;

                return tentacle;
            };

            // 射出动作
            Action<GameObject> onShootAction = (GameObject tentacle) =>
            {
                tentacle.SetActive(true);
                var movePivot = tentacle.FindChildByName("MovePivot");
                var web = tentacle.FindChildByName("Fx_TentacleWeb");
                var sequence = DOTween.Sequence();
                sequence.Append(
                    movePivot.transform.DOMove(msg.TargetPosition, timing["ShootDuration"]).SetEase(easing["ShootEasing"])
                );
                // Appended after the move, so the web appears only once the tentacle reaches the
                // target.
                sequence.AppendCallbackFix(()=> web.SetActive(true));
                // Tweens from this handler are added to Holder.
                Holder.Add(sequence);
            };

            // 返回动作
            Action<GameObject, Vector3> onReturnAction = (tentacle, returnPosition) =>
            {
                var movePivot = tentacle.FindChildByName("MovePivot");
                Tweener tween = movePivot.transform.DOMove(returnPosition, timing["ReturnDuration"]).SetEase(
                    easing["ReturnEasing"]);
                Holder.Add(tween);
            };

            // 启动动作
            Action onStartAction = () =>
            {
                // 生成节点
                var obj = PlayTriggerPrefab(character, prefab["Start"]);
                var distortionMars = obj.GetComponent<MainTextureTargetContainer>();
                if (distortionMars != null)
                {
                    distortionMars.ApplyBillboardImage(msg.From.Character);
                }
            };

            // 启动动作2
            Action onStart2Action = () => { PlayTriggerPrefab(character, prefab["Start2"]); };

            // 摄像机动作
            Action onShakeAction = () =>
            {
                character.Figure.RequestShake(
                    timing["ShakeDuration"],
                    timing["ShakeStrength"],
                    (int)timing["ShakeVibrato"]
                );
            };

            // 开启流程
            // 创建两只手
            GameObject leftTentacle = createTentacleAtPivot(leftPos, "LeftTentacle");
            GameObject rightTentacle = createTentacleAtPivot(rightPos, "RightTentacle");

            onShootAction(leftTentacle);
            onShootAction(rightTentacle);

            // 执行初始化方法
            onStartAction();
            // 执行Start2方法
            onStart2Action();
            // 执行抖动方法
            onShakeAction();

            // 返回动作
            var returnSequence = DOTween.Sequence();
            // Waits exactly the shoot tween's length. With ShootDuration 0.3 and ReturnDuration
            // 0.2, the tentacles go out over 0 to 0.3 s and come back over 0.3 to 0.5 s.
            returnSequence.AppendInterval(timing["ShootDuration"]);
            returnSequence.AppendCallback(() =>
            {
                // Returns to the pivot positions computed at the start, not re-read from the
                // billboard.
                onReturnAction(leftTentacle, leftPos);
                onReturnAction(rightTentacle, rightPos);
            });
            Holder.Add(returnSequence);
        }

        /// <summary>
        /// Plays the cast effect, then for each target spawns a Shoot beam under Root. The beam is
        /// rotated from the caster to the target and stretched to their distance, then the target's
        /// hit effect and optional damage reaction play.
        /// </summary>
        private void BaronMordoTriggerMessageTask_Remake(BaronMordoTriggerMessage_Remake msg,
            Dictionary<string, TriggerPrefab> prefab)
        {
            // 播放角色施法动画
            this.PlayTriggerPrefab(msg.From, prefab["Start"]);

            // 计算起手位置
            var startPos = msg.From.transform.position;

            // startPos is shared, so every beam starts at the caster's position read before the
            // loop.
            foreach (var leaderTarget in msg.LeaderTargets)
            {
                // 播放射击特效
                var obj = this.PlayTriggerPrefab(msg.From, prefab["Shoot"]);
                obj.transform.localScale = Vector3.one;
                // The scale is reset to one before reparenting. SetParent keeps the world
                // transform by default.
                obj.transform.SetParent(this.Root);

                // 起手点至终止点
                var effectRotationHelper = obj.GetComponentInChildren<EffectRotationHelper>();
                if (effectRotationHelper != null)
                {
                    var targetPos = leaderTarget.transform.position;
                    effectRotationHelper.Process(startPos, targetPos);

                    // 根据距离调整高度
                    var distance = (targetPos - startPos).magnitude;
                    var slotResolution = Slot.GetSize();
                    // Beam height is distance measured in slot heights. A distance of 300 with a
                    // slot height of 150 gives a local Y scale of 2.
                    var heightFactor = distance / slotResolution.y;

                    effectRotationHelper.transform.localScale = new Vector3(1, heightFactor, 1);
                }

                // 播放角色受击特效
                DirectorTool.PlayOnce(prefab["LeaderHit"].Prefab, leaderTarget.FigureTransform, null, null, true);
                // The hit effect plays for every target, but the damage reaction only when the
                // message asks for it.
                if (msg.PlayDamaged)
                {
                    leaderTarget.PlayDamaged(string.Empty, false, false);
                }
            }
        }

        private void CleaShieldStartTriggerMessageTask(CleaShieldStartTriggerMessage msg,
            Dictionary<string, TriggerPrefab> prefab)
        {
            var obj = this.PlayTriggerPrefab(msg.From, prefab["Hand"]);
            // The Hand effect is moved onto the caster's billboard pivot instead of staying where
            // PlayTriggerPrefab placed it.
            obj.transform.position = this.GetPivotPositionAt(msg.From.Character.BillboardTransform, prefab["Pivot"]);
        }

        private void DoctorStrangeShieldStartTriggerMessageTask(DoctorStrangeShieldStartTriggerMessage msg,
            Dictionary<string, TriggerPrefab> prefab)
        {
            // Spawns the Hand effect where PlayTriggerPrefab puts it, with no repositioning.
            this.PlayTriggerPrefab(msg.From, prefab["Hand"]);
        }

        private void ValkyrieTriggerMessageTask(ValkyrieTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            // 创建起始点
            this.PlayTriggerPrefab(msg.From, prefab["Start"]);
            // With no targets, only the Start effect plays.
            foreach (var target in msg.Targets)
            {
                this.PlayTriggerPrefab(target, prefab["Shield"]);
            }
        }

        private void RhinoTriggerMessageTask(RhinoTriggerMessage_Remake msg, Dictionary<string, TriggerPrefab> prefab)
        {
            // Plays the start effect and shakes the figure, then points a speed-line effect from
            // the caster's position toward the move target.
            CommonTools.EffectTool.PlayOnce(prefab["Start"].Prefab, character.BillboardTransform);
            character.FigureTransform.DOShakePosition(timing["ShakeDuration"],
                timing["ShakeStrength"], (int)timing["ShakeVibrato"]);

            // 处理目标特效
            // 起手特效
            var moveDir = msg.MoveTargetPosition;
            var callPos = msg.From.transform.position;

            // 播放速度特效
            var speedLineObj = CommonTools.EffectTool.PlayOnce(prefab["Speedline"].Prefab,
                character.transform);
            if (speedLineObj != null)
            {
                var effectHelper = speedLineObj.GetComponent<EffectRotationHelper>();
                if (effectHelper != null)
                {
                    // Process gets two points, the caster's position and MoveTargetPosition, as in
                    // the BaronMordo beam.
                    effectHelper.Process(callPos, moveDir);
                }
            }
        }

        private void BaronMordoPositionTriggerMessageTask(BaronMordoPositionTriggerMessage msg,
            Dictionary<string, TriggerPrefab> prefab)
        {
        }

        private void SimpleHealTrigger(SimpleHealTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            // Plays the Heal prefab on the caster only.
            this.PlayTriggerPrefab(msg.From, prefab["Heal"]);
        }


        private void GatherResourceFromMySlot(GatherResourceFromMySlot msg, Dictionary<string, TriggerPrefab> prefab)
        {
            // Animates resources flying from the caster's own slot position to that player's board
            // HUD.
            FireResourceToBoard(msg.SetPlayerResourceCount, msg.From.PlayerNo, msg.From.transform.position);
        }

        private void GatherResourceFromTargetSlots(GatherResourceFromTargetSlots msg,
            Dictionary<string, TriggerPrefab> prefab)
        {
            // Spawns the Start effect at the caster's pivot, then fires ChangeResourceCount screen
            // projectiles from each target into that pivot.
            var obj = this.PlayTriggerPrefab(msg.From, prefab["Start"]);
            var pivotPos = this.GetPivotPositionAt(msg.From.Character.BillboardTransform, prefab["Pivot"]);
            obj.transform.position = pivotPos;

            foreach (var target in msg.Targets)
            {
                // With 2 targets and a count of 3 this fires 6 projectiles. A count of zero or
                // less fires none, but the Start effect still plays.
                for (var index = 0; index < msg.SetPlayerResourceCount.ChangeResourceCount; index++)
                {
                    this.FireScreenProjectile(target.transform.position, pivotPos, null);
                }
            }
        }

        private void FireResourceToBoard(SetPlayerResourceCount execution, int playerNo, Vector3 startPosition)
        {
            UnityEngine.SceneManagement.Scene scene;
            // Each early return in this method ends it silently: no board scene, no presentation
            // data or HUD, or no particle for the owner.
            if (!DuelSceneManager.TryGetDuelBoardScene(playerNo, out scene))
                return;
            var presentationData = scene.GetComponentInScene<ResourcePresentationData>();
            var hud = scene.GetComponentInScene<ResourceHud>();
            if (presentationData == null || hud == null)
                return;
            var isMuted = execution.ChangeResourceCount < 0;
            if (execution.ChangeResourceCount <= 0)
            {
                isMuted = false;
            }

            var particle = hud.GetParticle(execution.Owner);
            if (particle == null)
                return;
            // The HUD gather call runs 0.8 s later and gets the world start position, the
            // resulting count and the change.
            Ut.Dispatch(delegate
            {
                hud.GatherResource(startPosition, execution.ResultResourceCount, execution.ChangeResourceCount,
                    isMuted);
            }).Delay(0.8f);
        }
    }
}
