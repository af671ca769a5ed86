using System;
using System.Collections.Generic;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region SimpleMeleeAttackTrigger
        [Handler]
        void OnHandle(SimpleMeleeAttackTriggerMessage msg)
        {
            Dictionary<string,TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            CharacterHitData hitData = msg.Trigger.HitData;
            Dictionary<string,float> timing = msg.Trigger.TriggerTiming;
            Character character = msg.Target.Character;

            if ( prefab.ContainsKey("Self") )
                PlayTriggerPrefab(msg.From, prefab["Self"]);

            
            // Hit waits for HitDelay, which falls back to its default when unset. A "Hit" prefab
            // must exist, while "Self" is optional.
            DOVirtualEx.DelayedCallFix(timing.GetOrDefault("HitDelay"), () =>CharacterPlayDamaged(character, hitData, prefab["Hit"]), false);
        }
        #endregion SimpleMeleeAttackTrigger
        
        #region SimpleFireTrigger
        [Handler]
        void OnHandle(SimpleFireTriggerMessage msg)
        {
            Dictionary<string,TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string,float> timing = msg.Trigger.TriggerTiming;
            ProjectileBaseData presData = msg.Trigger.ProjectileData.GetData(ProjectileType.Firearm);
            Character fromCharacter = msg.From.Character;
            Transform fromBillboard = msg.From.Character.BillboardTransform;
            Sequence seq = DOTween.Sequence();

            IEnumerable<Character> characters = GetCharacterFromTargetSlots(msg.Targets);
            foreach (var ch in characters)
            {
                // Each target gets a callback followed by an EachTargetDelay gap, so shots go off
                // one after another in target order.
                DOTweenEx.AppendCallbackFix(seq, () =>
                {

                    Slot slot = ch.Slot;
                    // Aims at the character's own billboard.
                    Transform toBillboard = ch.BillboardTransform;

                    if ( prefab.ContainsKey("Shot") )
                        PlayTriggerPrefab(fromCharacter, prefab["Shot"]).Follow(fromBillboard.position, toBillboard.position);

                    // The hit and damage wait on the projectile's HitDelay from the Firearm data,
                    // not on the trigger timing.
                    DOVirtualEx.DelayedCallFix( presData.FloatData.GetOrDefault("HitDelay"), () =>
                                                                                   {
                                                                                       PlayTriggerPrefab( slot, prefab["Hit"] );
                                                                                       CharacterPlayDamaged(ch, msg.Trigger.HitData, prefab["Damage"]);
                                                                                   });
                });

                DOTweenEx.AppendIntervalFix(seq, timing.GetOrDefault("EachTargetDelay"));

                // The Start prefab plays at once, once per target, not inside the sequence.
                if (prefab.ContainsKey("Start"))
                    PlayTriggerPrefab(msg.From, prefab["Start"]);
            }
            
        }
        #endregion SimpleFireTrigger
        
        #region DarkElfSorcererTrigger
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: floats its shot through ProjectileObject (LookAtTarget/FloatProjectile) and float.DelayedCall, a projectile-object model this code does not hold.
        [Handler]
        void OnHandle(DarkElfSorcererTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Transform fromTransform = msg.From.Character.CharacterCenterTransform;
                    
            Sequence seq = DOTween.Sequence();
                    
            // Start waits StartTriggerDelay inside the sequence, while the projectile waits
            // ProjectileFireDelay on its own timer, so the two delays run independently.
            DOTweenEx.AppendIntervalFix(seq, timing["StartTriggerDelay"]);
            DOTweenEx.AppendCallbackFix(seq, () => PlayTriggerPrefab(msg.From, prefab["Start"]));
            
            DOVirtualEx.DelayedCallFix(timing["ProjectileFireDelay"], () =>
                                                {
                                                    GameObject projectileObject = PlayTriggerPrefab(msg.From, prefab["Projectile"]) as GameObject;
                                                    Sequence projectileSeq = DOTween.Sequence();
                                                    foreach ( Character character in GetCharacterFromTargetSlots( msg.Targets ) )
                                                    {
                                                        Transform toTransform = character.CharacterCenterTransform;
                                                        DOTweenEx.AppendCallbackFix( projectileSeq, () =>
                                                                            {
                                                                                // One projectile object is reused for every target;
                                                                                // each callback turns it toward the next target and
                                                                                // floats it there.
                                                                                ProjectileObject po = projectileObject.GetComponent<ProjectileObject>();
                                                                                po.LookAtTarget( toTransform );
                                                                                po.FloatProjectile( timing["SpawnDuration"], Ease.InOutQuad );

                                                                                // After SpawnDuration the projectile snaps to the
                                                                                // target plus the debuff offset, then the debuff and
                                                                                // hit run at the same time.
                                                                                timing["SpawnDuration"].DelayedCall(() => projectileObject.transform.position = toTransform.position + (Vector3)prefab["Debuff"].PositionOffset);

                                                                                timing["SpawnDuration"].DelayedCall( () => PlayTriggerPrefab( toTransform, prefab["Debuff"] ) );
                                                                                timing["SpawnDuration"].DelayedCall( () => HitCharacterToCharacter( msg.From, character, msg.Trigger.HitData ) );
                                                                            } );
                                                                        
                                                        // Gap before the projectile is sent on to the next
                                                        // target.
                                                        DOTweenEx.AppendIntervalFix( projectileSeq, timing["EachTargetDelay"] );
                                                    }
                                                }, false );
                    
            Holder.Add(seq);
        }
#endif
        #endregion DarkElfSorcererTrigger
        
        #region BreatheFireTrigger
        [Handler]
        void OnHandle(BreatheFireMessage msg)
        {
            CharacterHitData hitData = msg.Trigger.HitData;

            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            Sequence seq = DOTween.Sequence();

            // Damage reactions are staggered by EachTargetDelay in target order.
            for ( int i = 0; i < msg.Targets.Count; ++i )
            {
                Slot to = msg.Targets[i];
                DOTweenEx.AppendCallbackFix(seq, () =>
                                   {
                                       Character toChracter = to.Character; 

                                       CharacterPlayDamaged(toChracter, hitData, prefab["Damage"]);
                                   });

                DOTweenEx.AppendIntervalFix(seq, timing["EachTargetDelay"]);
            }
        }
        #endregion BreatheFireTrigger
        
        #region ShootArrowTrigger
        [Handler]
        void OnHandle(ShootArrowMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Transform fromTransform = msg.From.Character.CharacterCenterTransform;

            Sequence seq = DOTween.Sequence();

            // All targets are damaged together after ProjectileStartTime, since there is no gap
            // between their callbacks.
            DOTweenEx.AppendIntervalFix(seq, timing["ProjectileStartTime"]);

            for ( int i = 0; i < msg.Targets.Count; ++i )
            {
                Slot to = msg.Targets[i];

                DOTweenEx.AppendCallbackFix(seq, () =>
                                   {
                                       CharacterPlayDamaged(to.Character, msg.Trigger.HitData, prefab["Damage"]);
                                   });
            }

            Holder.Add(seq);
        }
        #endregion ShootArrowTrigger
        
        #region DiamondBackTrigger
        [Handler]
        void OnHandle(DiamondBackTriggerMessage msg)
        {
            Dictionary<string,TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            PlayTriggerPrefab(msg.From.Character, prefab["OnStartEffect"]);
        }
        #endregion DiamondBackTrigger
        
        #region ThrowKnifeTrigger
        [Handler]
        void OnHandle(ThrowKnifeMessage msg)
        {
            Dictionary<string,float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string,TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            CharacterHitData hitData = msg.Trigger.HitData;
            Transform fromTransform = msg.From.Character.CharacterCenterTransform;

            Sequence seq = DOTween.Sequence();
            
            for ( int i = 0; i < msg.Targets.Count; ++i )
            {
                Slot to = msg.Targets[i];
                // Read when the sequence is built, so each target's transform is fixed at that
                // time.
                Transform toTransform = to.Character.CharacterCenterTransform;
                DOTweenEx.AppendCallbackFix(seq, () =>
                                   {
                                       if ( prefab.ContainsKey("Hit") )
                                           PlayTriggerPrefab(to.Character, prefab["Hit"]);

                                       CharacterPlayDamaged(to.Character, hitData, prefab["Damage"]);
                                   });

                DOTweenEx.AppendIntervalFix(seq, timing["EachTargetDelay"]);
            }
            
            Holder.Add(seq);
        }
        #endregion ThrowKnifeTrigger
        
        #region BeamToCharacterTrigger
        [Handler]
        void OnHandle( BeamToCharacterMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            Transform fromTransform = msg.From.Character.BillboardTransform;
            
            TriggerPresentationData trigger = msg.Trigger;
            Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;

            ProjectileBaseData presData = msg.Trigger.ProjectileData.GetData(ProjectileType.Beam);

            // Every target gets its own BeamStart from the caster after BeamStartTime.
            DOVirtualEx.DelayedCallFix(timing["BeamStartTime"], () => 
                                               {
                                                   foreach ( Slot to in msg.Targets )
                                                   {
                                                       GameObject beamStart = PlayTriggerPrefab(msg.From, prefab["BeamStart"]) as GameObject;
                                                       DOVirtualEx.DelayedCallFix( timing["HitDelay"], () =>
                                                                                             {
                                                                                                 PlayTriggerPrefab(to, prefab["Hit"]);

                                                                                                 // Once the hit lands, that target's beam particles
                                                                                                 // are removed.
                                                                                                 ParticleSystem[] ps = beamStart.GetComponentsInChildren<ParticleSystem>();
                                                                                                 foreach (ParticleSystem p in ps) { UnityEngine.Object.Destroy(p.gameObject); }
                                                                                             } );
                                                   }
                                               }, false );
        }
        #endregion BeamToCharacterTrigger

        #region MissileToCharacterTrigger
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: fires through EffectUtility.PlayMissile (eased, vibrating, counted missiles), a missile model this code does not hold.
        [Handler]
        void OnHandle(MissileToCharacterMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, EasingData> easing = msg.Trigger.TriggerEasing;

            Transform fromBillboard = msg.From.Character.BillboardTransform;
            Character fromCharacter = msg.From.Character;

            PresentationData presData = msg.Trigger.ProjectileData.GetData(ProjectileType.Missile);

            float floatingDuration = timing["FloatingDuration"];

            CharacterHitData hitData = msg.Trigger.HitData;
            Dictionary<string,TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            if ( msg.BounceUp )
            {
                Sequence seq = DOTween.Sequence();
                DOTweenEx.AppendCallbackFix(seq, () =>
                                   {
                                       if ( prefab.ContainsKey("Shot") )
                                           PlayTriggerPrefab(msg.From, prefab["Shot"]);
                                   });

                // Float plays after the float time plus the hold delay, measured from when the
                // shot callback runs.
                DOTweenEx.AppendIntervalFix(seq, timing["FloatingDuration"] + timing["FloatingHoldDelay"]);
                DOTweenEx.AppendCallbackFix(seq, () =>
                                   {
                                       if ( prefab.ContainsKey("Float") )
                                           PlayTriggerPrefab(fromBillboard, prefab["Float"]);
                                   });
            }

            for ( int index = 0; index < msg.Targets.Count; ++index )
            {
                Slot target = msg.Targets[index];
                // Falls back to the slot's own transform when the slot has no character, so empty
                // slots can still be aimed at.
                Transform toTransform = (((MonoBehaviour)target)).transform;
                if ( target.Character != null )
                    toTransform = target.Character.CharacterCenterTransform;

                // Count and Delay are read again for each target, and the inner loop runs while i
                // is less than the float count, so a fractional count rounds up.
                float count = presData.FloatData["Count"];
                float delay = presData.FloatData["Delay"];

                Sequence seq2 = DOTween.Sequence();
                // Every target's missile sequence first waits out the floating time, so missiles
                // leave only after the float phase, running in parallel across targets.
                DOTweenEx.AppendIntervalFix( seq2, floatingDuration );

                for ( int i = 0; i < count; i++ )
                {
                    Character ch = target.Character;
                    Transform targetTransform = toTransform;
                    // Each missile aims at a random point within plus or minus RandomOffsetX and
                    // RandomOffsetY of the target centre, with no change in depth.
                    Vector3 targetPosition = targetTransform.position + new Vector3(Random.Range(-presData.FloatData["RandomOffsetX"], presData.FloatData["RandomOffsetX"]),
                                                                                                Random.Range(-presData.FloatData["RandomOffsetY"], presData.FloatData["RandomOffsetY"]),
                                                                                                0);

                    // Only the first missile of each target is flagged to vibrate; missileCount
                    // passes the index inside the volley.
                    bool isVibrate = i == 0;
                    int missileCount = i;

                    // Each gap before a missile is the configured delay scaled by a random 0.9 to
                    // 1.1, e.g. a delay of 0.2 gives 0.18 to 0.22 seconds.
                    DOTweenEx.AppendIntervalFix( seq2, delay*Random.Range(0.9f,1.1f) );
                    DOTweenEx.AppendCallbackFix( seq2, () =>
                                         {
                                             EffectUtility.PlayMissile(Ease.Linear, timing["MissileMoveDurationMin"], timing["MissileMoveDurationMax"], prefab["Projectile"], fromCharacter,
                                                                       toTransform.position, targetPosition, ch, isVibrate, missileCount );
                                         } );
                }

                Holder.Add(seq2);
            }
        }
#endif
        #endregion MissileToCharacterTrigger

        #region HeliCarrierStrikeTrigger
        [Handler]
        void TheOutlawOperationHandle(HeliCarrierStrikeTriggerMessage msg)
        {
            Dictionary<string,float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string,TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            CharacterHitData hitData = msg.Trigger.HitData;

            Slot centerTarget = msg.CenterTarget;
            
            // Aim, shot and hit each run on their own timer, all measured from the call and all
            // centred on the centre target.
            DOVirtualEx.DelayedCallFix(timing["AimStartTime"], () => PlayTriggerPrefab(centerTarget, prefab["Aim"]), false);
            DOVirtualEx.DelayedCallFix(timing["ShotStartTime"], () => PlayTriggerPrefab(centerTarget, prefab["Shot"]), false);
            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () => PlayTriggerPrefab(centerTarget, prefab["Hit"]), false);
        }
        #endregion HeliCarrierStrikeTrigger
        
        #region CarImpact Trigger
        [Handler]
        void ExplosionAndHit(CarImpactTriggerMessage msg)
        {
            Dictionary<string,TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            // The car spawns six units above the first target's slot and falls onto it over half a
            // second with an InQuart ease.
            Vector3 carPosition = msg.Targets[0].transform.position + new Vector3(0, 6, 0);
            CharacterHitData hitData = msg.Trigger.HitData;

            GameObject carObject = EffectPrefabPool.Spawn(prefab["Car"].Prefab);
            carObject.transform.localPosition = carPosition;
            carObject.transform.localRotation = Quaternion.identity;
            SoundModule.PlayTagSound(carObject);
        
            Sequence seq = DOTween.Sequence();
            Slot firstTarget = msg.Targets[0];
            Vector3 firstTargetPos;

            firstTargetPos = firstTarget.transform.position;
            Tweener moveTween = carObject.transform.DOMove(firstTargetPos, 0.5f).SetEase(Ease.InQuart);
            // The explosion is tied to the move's completion, so it fires when the car lands, not
            // on a fixed timer.
            moveTween.OnComplete(() => CarExplode(firstTarget, prefab["FirstHit"], carObject));
            seq.Append(moveTween);
            DOTweenEx.AppendCallbackFix(seq, () => PlayTriggerPrefab(firstTarget, prefab["SecondHit"]));
            DOTweenEx.AppendCallbackFix(seq, () => CharacterPlayDamaged(firstTarget.Character, hitData, prefab["Damage"]));

            // A short pause after the first target's damage before the other targets react
            // together.
            DOTweenEx.AppendIntervalFix(seq, 0.08f);

            for (int i = 0; i < msg.Targets.Count; ++i)
            {
                // The first target is skipped by its slot enum because it has already been damaged
                // above.
                if (  firstTarget.SlotEnum == msg.Targets[i].SlotEnum ) continue;
                
                Slot to = msg.Targets[i];
                Character toCharacter = to.Character;
                DOTweenEx.AppendCallbackFix(seq, () => 
                                  CharacterPlayDamaged(toCharacter, hitData, prefab["Damage"]));
            }

            Holder.Add(seq);
        }
        
        // The car blows up on the slot it reached: the hit plays there and the car goes back to
        // the pool.
        void CarExplode(Slot target, TriggerPrefab hitPrefab, GameObject carObject)
        {
            PlayTriggerPrefab(target, hitPrefab);
            EffectPrefabPool.Despawn(carObject);
        }
        #endregion CarImpact Trigger

        #region BaronsStrikeTrigger

        [Handler]
        void AreaExplosionSimple(BaronsStrikeTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Slot firstTarget = msg.Targets[0];
            // Drops the first target, so the effect plays on all targets except the first. Targets
            // must hold at least one element, or GetRange fails.
            List<Slot> targets = msg.Targets.GetRange(1, msg.Targets.Count - 1);

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => PlayTriggerPrefab( targets, prefab["Effect"]), false);
        }
        #endregion BaronsStrikeTrigger

        // Plays the prefab on every slot of the list.
        void PlayTriggerPrefab(List<Slot> slots, TriggerPrefab prefab)
        {
            foreach (var slot in slots)
                PlayTriggerPrefab(slot, prefab);
        }
        
        #region HulkFrenzy
        [Handler]
        void HulkFrenzy(DraxFranzyTriggerMessage msg)
        {
            Dictionary<string,float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string,TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            // Adds the caster to the targets list, so fire and shake play on the caster as well.
            // This changes msg.Targets in place.
            ListEx.AddIfNotNull(msg.Targets, msg.From);

            DOVirtualEx.DelayedCallFix(timing["FireStartTime"], () => PlayTriggerPrefab(msg.Targets, prefab["Fire"]), false);
            DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () => PlayTriggerPrefab(msg.Targets, prefab["Shake"]), false);
        }
        #endregion HulkFrenzy

        #region AbsorbingManTrigger
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: ends through RunUiCoroutines on the character's HealthText, a UI-coroutine step whose body the code does not hold.
        [Handler]
        void OnHandle(AbsorbingManTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            CharacterHitData hit = msg.Trigger.HitData;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            
            Character fromChracter = msg.From.Character;
            
            // Damage plays at once; the swirl, masks and UI delay below start in the same frame.
            CharacterPlayDamaged(msg.Target.Character, hit, prefab["Hit"]);

            // Direction from the caster slot to the target slot. Both slots must be MonoBehaviours
            // for these casts to succeed.
            Vector3 fromToTargetVector = ((MonoBehaviour)msg.Target).transform.position - ((MonoBehaviour)msg.From).transform.position;
            Vector3 normalFromToTartgetVector = fromToTargetVector.normalized;

            // Dot with Vector3.left is the cosine of the angle between the left axis and the
            // direction to the target; an angle of 90 degrees or less means the target lies to the
            // left, so the swirl keeps its facing, otherwise it is turned 180 degrees around Y.
            float dot = Vector3.Dot(  Vector3.left, normalFromToTartgetVector );
            float theta = Mathf.Acos(dot) * Mathf.Rad2Deg;
            float sideways = theta <= 90 ?  0 : 180;            
            float angle = Mathf.Abs(dot);

            Vector3 outer = Vector3.Cross(Vector3.left,normalFromToTartgetVector);

            // Recomputes the angle from the absolute cosine, folding it into 0 to 90 degrees so
            // the tilt is measured the same way on either side. Example: a direction of (-0.7,
            // 0.7, 0) gives dot 0.7 and theta about 45.6.
            theta = Mathf.Acos(angle) * Mathf.Rad2Deg;

            // The Y sign of the cross product picks the tilt direction. The negation makes the Z
            // rotation oppose that sign, so a target up-left tilts the swirl by a negative angle.
            float rotationCorrection = theta * (outer.normalized).y * -1;

            float rotationCorrectionAbsolute = Mathf.Abs(rotationCorrection);

            // Tilts between 40 and 50 degrees snap to exactly 45 with the same sign, so
            // near-diagonal slots give one fixed swirl angle.
            if( 40 < rotationCorrectionAbsolute && rotationCorrectionAbsolute < 50 )
            {
                rotationCorrection = 45 * Mathf.Sign( rotationCorrection );
            }

            GameObject swirl = PlayTriggerPrefab(msg.From, prefab["Helix"]) as GameObject;

            swirl.transform.localEulerAngles = new Vector3( 0, sideways, rotationCorrection);
            GameObject fromMask = PlayTriggerPrefab(msg.From, prefab["Mask"]) as GameObject;
            Image fromImage = fromMask.GetComponentInChildren<Image>();
            // Each mask shows the card's billboard sprite, loaded by the card name for the caster
            // and for the target.
            fromImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(fromChracter.Card.Name, "billboard");

            GameObject targetMask = PlayTriggerPrefab(msg.Target, prefab["Mask"]) as GameObject;
            Image targetImage = targetMask.GetComponentInChildren<Image>();
            targetImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.Target.Character.Card.Name, "billboard");

            Transform myUi = ((MonoBehaviour)fromChracter).transform.FindChildByName("HealthText");
            RectTransform rectTransform = myUi.GetComponent<RectTransform>();
            // Offset of half the width and half the height taken back from the HealthText rect,
            // e.g. a 100 by 40 rect gives (-50, -20, 0).
            Vector3 hpUiPosition = new Vector3(-rectTransform.rect.width / 2, -rectTransform.rect.height / 2, 0);

            DOVirtualEx.DelayedCallFix(timing["UiDelay"], ()=>RunUiCoroutines(myUi, hpUiPosition), false);            
        }
#endif
        #endregion AbsorbingManTrigger
        
    }
}
