using ZenviRen.AssetBundle;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using DG.Tweening;
using UiParticles;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine.Events;
using UnityEngine.EventSystems;
namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Trigger 가 있는 스킬 연출
    /// </summary>
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {        
        /// <summary>
        /// 에너지 조각 발사 연출
        /// </summary>
        private void OnStormThunderWeaponMessageTriggered(int uid, EricBrooksCombatLeaderMessage msg)
        {
            var prefab = _dic[msg.Uid];
            var timing = _timingDic[msg.Uid];

            // The Pivot entry is optional. Without it the head position is zero and is never used,
            // because the attacker's center is used instead.
            Vector3 headPosition = prefab.ContainsKey("Pivot") ?
                GetPivotPositionAt(fromCharacter, prefab["Pivot"]) :
                Vector3.zero;

            Vector3 destPos = msg.TargetLeader.BillboardTransform.position;
            // The target leader blinks red at the moment the pieces are fired, not when they land.
            EffectFactory.RedBlinkLeader(msg.TargetLeader);

            Vector3 pivotPos = 
                prefab.ContainsKey("Pivot") ? 
                headPosition :
                this.fromCharacter.CharacterCenterTransform.position;

            // PieceCount is stored as a float and compared as one. A count of 0 or less fires no
            // pieces.
            for (int i = 0; i < timing["PieceCount"]; ++i)
            {
                BaseProjectile projectile = ProjectileFactory.CreateProjectile(ProjectileType.EnergyPiece, prefab["Piece"].Prefab);
                // Every piece is fired at the same destination and pivot. The arguments here are
                // the reverse of the start-then-target order used in FireProjectileToTarget.
                projectile.Fire(destPos, pivotPos);
            }

            // 적 리더에게 장판을 생성합니다.
            PlayTriggerPrefab(msg.TargetLeader, prefab["Hit"]);
        }

        /// <summary>
        /// 캡틴 아메리카 / 방패 발사 연출
        /// </summary>    
        private void OnOneShootShieldMessageTriggered(int uid, CaptainAmericaCombatLeaderMessage msg)
        {
            var prefab = _dic[msg.Uid];
            Vector3 firstPos = fromCharacter.CharacterCenterTransform.position;

            // Hit 은 LWEX 그 자체 임다.
            {   // lwex 생성.
                GameObject lwex = PlayTriggerPrefab(msg.TargetLeader, prefab["Hit"]);
                Vector3 targetPos = lwex.transform.position;
                // PlayTriggerPrefab places the Hit effect on the target leader. Its position is
                // saved as the destination first, then the effect is moved back to the attacker's
                // center so it can travel to the target.
                lwex.transform.position = firstPos;

                // 발사체 방향벡터
                Vector3 dir = targetPos - lwex.transform.position;

                // Stretch the shield along local Z by the travel distance, so a target 5 units
                // away gives a Z scale of 5 while X and Y stay at 1. This must happen before the
                // rotation below so the length lies along the flight path.
                lwex.transform.localScale = new Vector3(1, 1, dir.magnitude);

                // 방향벡터를 통해 회전 시킨다.
                // !! 회전의 시각적 어색함은 이펙트 제작의 문제입니다. (최대한 에셋 수정 지양)
                // !! 로직에 의해 회전된 값은 방향을 결정하므로 반드시 필요 !!
                lwex.transform.up = dir;

                // 이동 애니메이션 (직선 형태로)
                lwex.transform.DOMove(targetPos,

                    _timingDic[msg.Uid]["MovingDuration"]).

                    SetEase(_easingDic[msg.Uid]["MovingEasing"]).

                    OnComplete(() =>
                    {                         
                        // Signal the projectile controller on arrival, before the arrival effect
                        // is spawned.
                        projController.CompleteAction();

                        // 도착 지점에 피격 이펙트 생성.
                        GameObject hit = PlayTriggerPrefab(msg.TargetLeader, prefab["Hit"]);
                        // The same Hit prefab is spawned a second time as the impact, pinned to
                        // the saved destination rather than to wherever PlayTriggerPrefab put it.
                        hit.transform.position = targetPos;
                    });
            }
        }

        /// <summary>
        /// 캡틴 아메리카 / 방패 피격 연출
        /// </summary>
        private void OnShieldHittedMessageTriggered(int uid, CaptainAmericaCombatLeaderMessage msg)
        {
            {   // 이펙트 생성.
                var prefab = _dic[msg.Uid];
                Vector3 firstPos = fromCharacter.CharacterCenterTransform.position;
                GameObject go = PlayTriggerPrefab(msg.TargetLeader, prefab["Hit"]);                
                                
                // The hit effect is moved to the attacker's center, not left where
                // PlayTriggerPrefab placed it on the target.
                go.transform.position = firstPos;                                                
            }
        }

        /// <summary>
        /// 여러 발사체 중 하나를 대상 위치로 발사하고, 도착 시 피격 이펙트를 생성합니다.
        /// </summary>
        private void FireProjectileToTarget(FireMultipleProjectileCombatLeaderMessage msg, Dictionary<string, TriggerPrefab> prefab,
            ProjectileData projData, ProjectileBaseData currentProj, Vector3 startPos, Vector3 targetPos)
        {
            BaseProjectile projectile = ProjectileFactory.CreateProjectile(projData.ProjectileType, currentProj.ProjectilePrefab, currentProj);
            projectile.Fire(startPos, targetPos, () =>
            {
                GameObject hit = PlayTriggerPrefab(msg.Leader, prefab["Hit"]);
                // The hit is pinned to the projectile's target position when the projectile
                // completes.
                hit.transform.position = targetPos;
            });
        }

        // 캡틴마블2 평타
        private void OnCaptainGalleniaAttackMessageTriggered(int uid, CaptainGalleniaCombatMessage msg)
        {   
            var prefab = _dic[msg.Uid];
            // 이펙트 생성, 바라보기, 위치 조정.
            {                
                PlayTriggerPrefab(msg.From, prefab["Hand"]);

                // 공격자-타겟 방향 벡터 기반 회전                                                                            
                Vector3 from = msg.From.transform.position;
                Vector3 to = msg.TargetPosition;
                float distZ = to.z - from.z;

                ZenviRen.Data.TriggerPrefab selectPrefab;

                // The sign of the Z distance between attacker and target picks the variant: a
                // positive distance uses AttackC, a negative one uses AttackB, and exactly zero
                // falls back to Attack.
                if (distZ > 0)
                    selectPrefab = prefab["AttackC"];
                else if (distZ < 0)
                    selectPrefab = prefab["AttackB"];
                else
                    selectPrefab = prefab["Attack"];

                // !! 회전의 시각적 어색함은 이펙트 제작의 문제입니다. (최대한 에셋 수정 지양)
                // !! 로직에 의해 회전된 값은 방향을 결정하므로 반드시 필요 !!
                var lwex = PlayTriggerPrefab(msg.From, selectPrefab);
                // The rotation helper is optional on the prefab. Without it the effect keeps its
                // authored rotation.
                var lwexRotationHelper = lwex.GetComponent<ZenviRen.Presentation.EffectRotationHelper>();
                if (lwexRotationHelper != null)
                {
                    // The callback maps the measured angle to an extra rotation: above 160 degrees
                    // it adds 0, otherwise it adds 180.
                    lwexRotationHelper.Process(from, to, (angle) => angle > 160f ? 0f : 180f);
                }
            }
        }

        /// <summary>
        /// 스파이더 맨 샷 연출
        /// </summary>
        private void OnWebShootMessageTriggered(int uid, WebShootCombatLeaderMessage msg)
        {
            var prefab = _dic[msg.Uid];
            var timing = _timingDic[msg.Uid];
            var easing = _easingDic[msg.Uid];

            Action<Transform, bool> setActiveChilds = null;
            // The lambda is declared as null first so that its body can call itself recursively
            // for nested children.
            setActiveChilds = (parent, isActive) =>
            {
                foreach (Transform tr in parent)
                {
                    tr.gameObject.SetActive(isActive);
                    if (tr.childCount > 0)
                        setActiveChilds.Invoke(tr, isActive);
                }
            };

            // 생성
            web = PlayTriggerPrefab(msg.From, prefab["Web"]);

            Transform pivot = web.FindChildRecursive("Pivot");
            Transform movePivot = web.FindChildRecursive("DancerRoot");

            // This body runs 10 frames after spawning. The web is activated before its SoundTag
            // plays, because the animation's own SoundTag plays the first voice on creation.
            FrameTimer.InvokeByFrame((t) =>
            {
                web.SetActive(true);

                // 생성 시 anim의 SoundTag를 통해 첫 음성이 재생 되기 때문에
                // 활성화 이후에 음원을 재생한다.
                SoundTag soundTag = web.GetComponent<SoundTag>();
                if (soundTag != null)
                    soundTag.PlaySoundGroup(SoundType.Particle, (MusicLane)character.Slot.Column);

                // 이동, 공격 (생성 후 이동, 이동 완료 후 소멸)     
                Tweener tw = movePivot.transform.DOMove(msg.TargetPosition, timing["ShootDuration"]);
                tw.SetEase(easing["ShootEasing"]);
                if (msg.To == null || msg.To.Character == null)
                {
                    tw.OnComplete(() =>
                    {
                        setActiveChilds.Invoke(movePivot, true);
                        EffectPrefabPool.Despawn(web);
                    });
                }

            }, 10);

            {
                // When the message carries a target character, the tail pivot tweens to the target
                // and the web is returned to the pool only when that tween completes. Otherwise
                // the children are restored and the web is returned when the shot tween completes.
                if (msg.To != null && msg.To.Character != null)
                {
                    // 끊어지는 Web
                    {
                        Tweener tw = pivot.transform.DOMove(msg.TargetPosition, timing["TailShootDuration"]);
                        tw.SetEase(easing["TailShootEasing"]).

                            OnComplete(() =>
                            {
                                // Re-enable every child under DancerRoot before despawning, so the
                                // pooled instance comes back fully active the next time it is
                                // used.
                                setActiveChilds.Invoke(movePivot, true);
                                EffectPrefabPool.Despawn(web);
                            });
                    }
                }
            }
        }

        /// <summary>
        /// 스파이더맨 / 웹 피격 대미지 연출
        /// </summary>
        private void OnWebFormedMessageTriggered(int uid, WebShootCombatLeaderMessage msg)
        {
            {   // 이펙트 생성.
                var prefab = _dic[msg.Uid];
                GameObject lwex = PlayTriggerPrefab(msg.To, prefab["Hit"]);
                
                // The web hit is re-centered on the target's center position.
                lwex.transform.position = msg.To.GetCenterPosition();
            }
        }

        /// <summary>
        /// 스파이더맨 / 전력 질주
        /// </summary>        
        private void OnSpiderSenceSpiderSenceMessageTriggered(int uid, SpiderSenceSpiderSenceMessage msg)
        {
            Dictionary<string, float> timing = _timingDic[msg.Uid];
            Dictionary<string, TriggerPrefab> prefab = _dic[msg.Uid];

            // 생성 시 anim의 SoundTag를 통해 첫 음성이 재생 되기 때문에
            // 0. web의 재생 여부를 비활성화 상태로 우선 변경하여 음원 재생을 억제한다.
            // 1. 의미적으로는 SoundTag에 대한 관리는 VFX의 Manager Class가 하는 것이 옳지만
            // 2. 편의상 생성 구간에서 몇번째 프레임에 Play하면 가능하다.            
            FrameTimer.InvokeByFrame((t) =>
            {
                // Sound is played 4 frames after creation rather than when the effect spawns, for
                // the timing reason given above.
                SoundTag soundTag = eff.GetComponent<SoundTag>();
                if (soundTag != null)
                    soundTag.PlaySoundGroup(SoundType.Particle, (MusicLane)msg.From.Slot.Column);

            }, 4);            

            // 캐릭터 캡춰 움직임.
            StartCoroutine(MyCoroutine.WhileDelta(timing["CaptureDuration"],
                (t) =>
                {                 
                    // The effect follows the character only while it is active, and only for
                    // CaptureDuration.
                    if (eff.activeSelf)
                    {
                        eff.transform.position = character.transform.position;
                    }
                }));
        }

        /// <summary>
        /// 스파이더맨 / 거미줄 덫
        /// </summary>        
        private void OnWebTrapMessageTriggered(int uid, WebShootCombatLeaderMessage msg)
        {
            var prefab = _dic[msg.Uid];
            var timing = _timingDic[msg.Uid];
            var easing = _easingDic[msg.Uid];

            // 웹 생성.
            GameObject web = PlayTriggerPrefab(msg.From, prefab["Web"]);

            // 생성 시 anim의 SoundTag를 통해 첫 음성이 재생 되기 때문에
            // 0. web의 재생 여부를 비활성화 상태로 우선 변경하여 음원 재생을 억제한다.
            // 1. 의미적으로는 SoundTag에 대한 관리는 VFX의 Manager Class가 하는 것이 옳지만
            // 2. 편의상 생성 구간에서 몇번째 프레임에 Play하면 가능하다.
            FrameTimer.InvokeByFrame((t) =>
            {
                // This runs 10 frames after creation. The pivot tween and the sound both start
                // only after the web is activated.
                web.SetActive(true);

                // 이동, 공격 (생성 후 이동, 이동 완료 후 소멸)                
                Transform pivot = web.FindChildRecursive("Pivot");
                Tweener tw = pivot.transform.DOMove(msg.TargetPosition,
                    timing["ShootDuration"]);

                // soundTag
                SoundTag soundTag = web.GetComponent<SoundTag>();
                if (soundTag != null)
                    soundTag.PlaySoundGroup(SoundType.Particle, (MusicLane)msg.Attacker.Slot.Column);

                tw.SetEase(easing["ShootEasing"]).

                // 생성.
                OnComplete(() =>
                {
                    // The web is returned to the pool when the shot lands, and the Hold effect
                    // then appears on the target.
                    EffectPrefabPool.Despawn(web);
                    web.SetActive(false);

                    // 홀드.
                    GameObject lwex = PlayTriggerPrefab(msg.To, prefab["Hold"]);                    
                    // The Hold effect is returned to the pool after a delay of WebFormedDuration.
                    EffectPrefabPool.Despawn(lwex, false, timing["WebFormedDuration"]);
                });
            }, 10);
        }

        /// <summary>
        /// 스파이더 웹 / 웹의 시작 위치 (시작 피벗이 없으면 공격자 중앙)
        /// </summary>
        private Vector3 GetSpiderWebStartPosition(SpiderWebCombatLeaderMessage msg)
        {
            // A start pivot, when one is present, overrides the attacker's center as the web's
            // origin.
            if (startPivot != null)
                return startPivot.transform.position;

            return msg.Attacker.GetCenterPosition();
        }

        /// <summary>
        /// 스파이더 웹 / 피벗을 시작 위치에 붙여 둡니다.
        /// </summary>
        private void FollowSpiderWebStart(Transform pivot, Func<Vector3> getStartPosition)
        {
            // Call this repeatedly so the pivot keeps following a start position that may move.
            pivot.transform.position = getStartPosition.Invoke();
        }

        /// <summary>
        /// 스파이더 웹 / 하위 오브젝트를 다시 활성화하고 웹을 반환합니다.
        /// </summary>
        private void CompleteSpiderWeb(Action<Transform, bool> setActiveChilds, Transform movePivot)
        {
            setActiveChilds.Invoke(movePivot, true);
            EffectPrefabPool.Despawn(web, true);
        }

        /// <summary>
        /// 스파이더 웹 / 시작 피벗을 반환합니다.
        /// </summary>
        private void DespawnSpiderWebStartPivot()
        {
            if (startPivot != null)
            {
                // The pivot is reactivated before it goes back to the pool, so the next use starts
                // active.
                startPivot.SetActive(true);
                EffectPrefabPool.Despawn(startPivot, true);
            }
        }

        /// <summary>
        /// 스머프 / 스머프 신호 연출
        /// </summary>        
        private void OnSmurfSignalWeaponMessageTriggered(int uid, SpotCombatLeaderMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = _dic[msg.Uid];
            Dictionary<string, float> timing = _timingDic[msg.Uid];

            PlayTriggerPrefab(msg.Leader, prefab["Hand"]);

            // 캐릭터가 흔들린다.
            msg.From.Character.FigureImageTransform.
                DOShakePosition(timing["ShakeDuration"],
                    timing["ShakeStrength"],
                    (int)timing["ShakeVibrato"]);

            PlayTriggerPrefab(msg.From, prefab["Flare"]);
        }

        /// <summary>
        /// 스머프 / 스머프 레이더 연출
        /// </summary>        
        private void OnSmurfRaderWeaponMessageTriggered(int uid, SpotCombatLeaderMessage msg)
        {   
            var prefab = _dic[msg.Uid];
            var timing = _timingDic[msg.Uid];
            var easing = _easingDic[msg.Uid];

            {   // 생성 및 유저 전달.
                GameObject lwex = PlayTriggerPrefab(msg.From, prefab["Scan"]); // 스캔 생성
                var mainTextureTargetContainer = lwex.GetComponent<MainTextureTargetContainer>();
                if (mainTextureTargetContainer != null)
                {
                    // The scan texture is replaced with the attacker card's billboard sprite.
                    mainTextureTargetContainer.Apply(AssetBundleManager.LoadCardAsset<Sprite>(msg.From.Character.Card.Name, "billboard"));
                }
            }
        }

        /// <summary>
        /// 스머프 / 스머프 스캔 연출
        /// </summary>        
        private void OnSmurfHitWeaponMessageTriggered(int uid, SpotCombatLeaderMessage msg)
        {   
            var prefab = _dic[msg.Uid];
            var timing = _timingDic[msg.Uid];

            // 적 리더에게 타격을 가한다.
            PlayTriggerPrefab(msg.Leader, prefab["Hit"]);
        }

        /// <summary>
        /// 썬더볼 / 볼 생성 후 애니메이터 교체
        /// </summary>
        private void PlayThunderBall(ThunderBallCombatMessage msg, Dictionary<string, TriggerPrefab> prefab, RuntimeAnimatorController animatorController)
        {
            GameObject ball = PlayTriggerPrefab(msg.From, prefab["Ball"]);
            Animator animator = ball.GetComponentInChildren<Animator>();
            // The ball's first Animator in its children gets the given controller, replacing the
            // prefab's own.
            animator.runtimeAnimatorController = animatorController;
        }

        /// <summary>
        /// 썬더볼 / 카드 빌보드 이미지 교체 ("billboard", "billboard2")
        /// </summary>
        private void ChangeBillboard(Image fromImage, string fromName, string assetName)
        {
            Sprite sprite = AssetBundleManager.LoadCardAsset<Sprite>(fromName, assetName);
            // The sprite is loaded by card name and asset name, and it replaces the image
            // immediately.
            fromImage.sprite = sprite;
        }

        /// <summary>
        /// 블랙볼트 / 검은번개 연출
        /// </summary>
        private void OnBlackBoltBlackBoltMessageTriggered(int uid, BlackBoltCombatLeaderMessage msg)
        {
            var prefab = _dic[msg.Uid];
            var timing = _timingDic[msg.Uid];
            var easing = _easingDic[msg.Uid];

            // 생성.
            {   // 발동 유저 상단에 붙는 트리거
                PlayTriggerPrefab(msg.From, prefab["Start"]);
            }

            {   // lwex
                GameObject lwex = PlayTriggerPrefab(msg.From, prefab["Attack"]);
                var lwexRotationHelper =
                lwex.GetComponentInChildren<ZenviRen.Presentation.EffectRotationHelper>();

                if (lwexRotationHelper != null)
                {
                    Vector3 from = msg.From.transform.position;
                    Vector3 to = msg.Leader.BillboardTransform.position;

                    // The beam is rotated from the attacker's position toward the leader's
                    // billboard.
                    lwexRotationHelper.Process(from, to);
                }
            }
        }

        /// <summary>
        /// 블랙맘바 / 블랙볼 연출
        /// </summary>
        private void OnBlackBallBlackBallMessageTriggered(int uid, BlackMambaCombatLeaderMessage msg)
        {
            var prefab = _dic[msg.Uid];
            var timing = _timingDic[msg.Uid];

            // All of the beam pieces are anchored at this pivot rather than at the effect's
            // default spawn spot.
            var pivotPos = msg.From.GetPivot(prefab["Pivot"]).position;

            // 생성.
            {   // 발동 유저 상단에 붙는 트리거
                GameObject go = PlayTriggerPrefab(msg.From, prefab["Start"]);
                go.transform.position = pivotPos;
            }
            // 피벗에서 대상 위치까지 빔을 늘려 발사합니다.
            {   
                Vector3 destPos = msg.TargetPosition;
                
                GameObject source = PlayTriggerPrefab(msg.From, prefab["Shoot"]);
                source.transform.position = pivotPos;

                // 슬롯 높이 대비 거리만큼 Y 스케일을 늘립니다.
                float ratio = (destPos - pivotPos).magnitude / Slot.GetSize().y;
                Vector3 scale = source.transform.localScale;
                source.transform.localScale = scale.OverrideY(scale.y * ratio);

                // LookAt aims local Z at the destination, then local X is forced to 90 degrees so
                // the beam, whose length runs along Y, points along that direction.
                source.transform.LookAt(destPos);
                source.transform.localEulerAngles = source.transform.localEulerAngles.OverrideX(90f);
            }

            {   // 디버프 이펙트
                GameObject go;
                go = PlayTriggerPrefab(msg.Leader, prefab["Debuff"]);
                go = PlayTriggerPrefab(msg.Leader, prefab["Debuff2"]);
            }        
        }

        /// <summary>
        /// 퀘이크 / 어스퀘이크 연출
        /// </summary>
        private void OnQuakeQuakeMessageTriggered(int uid, QuakeCombatLeaderMessage msg)
        {
            var prefab = _dic[msg.Uid];

            // 어스 퀘이크 연출
            {      
                // Start
                {   
                    GameObject go = PlayTriggerPrefab(msg.From, prefab["Start"]);
                    // The start effect is moved to the pivot named by the Pivot entry on the
                    // attacking character.
                    go.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
                }

                // Distortion
                {                    
                    GameObject go = PlayTriggerPrefab(msg.Leader, prefab["Distortion"]);

                    var dstContainer =
                        go.GetComponent<ZenviRen.Presentation.MainTextureTargetContainer>();
                    if (dstContainer != null)
                    {
                        var rt =
                        msg.Leader.FigureImage.GetComponent<RectTransform>();

                        var rect = rt.rect;
                        // Every UI particle target in the container is sized the same way.
                        foreach (UiParticles.UiParticles targetUi in dstContainer.UiParticleTargets)
                        {
                            // 인게임에서 UI 파티클의 현재 크기를 유지합니다.
                            var main = targetUi.ParticleSystem.main;
                            // Unity applies startSizeX, startSizeY and startSizeZ only when
                            // startSize3D is on.
                            main.startSize3D = true;
                            // x,y만 
                            main.startSizeX = new ParticleSystem.MinMaxCurve(rect.width);
                            main.startSizeY = new ParticleSystem.MinMaxCurve(rect.height);
                            // z 크기다
                            main.startSizeZ =
                            new ParticleSystem.MinMaxCurve(1.0f);
                        }

                        // The distortion samples the leader's current figure sprite.
                        dstContainer.Apply(msg.Leader.FigureImage.sprite);
                    }
                }
            }
        }
    }
}
