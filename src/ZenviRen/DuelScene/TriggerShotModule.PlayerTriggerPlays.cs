/*
 * Plays the on-screen side of player trigger effects in a duel, with one public method per trigger
 * kind, each taking its trigger message. Most methods look up a prefab table for the source and
 * trigger, keyed by names such as Start, Hit or UnderHandPivot, and then play or place effects at
 * the source's billboard pivots or at each target. Multi-target or timed effects are chained
 * through DOTween sequences. The resource-changing methods update hud either at once or after
 * waiting for the projectile duration. The methods share hud, Root and fromCharacter with the rest
 * of the class.
 */
using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using DG.Tweening;
using ZenviRen.Sound;
using ZenviRen.Presentation;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region - Attack -
        public void PlayPlayerTriggerHarley(SandmanTriggerMessage msg)
        {
            // WorldCharacter sources use the AttackSlot prefab and every other source uses Attack;
            // only the chosen key has to exist in the table.
            bool isWorldType = msg.From is WorldCharacter;
            // The cast throws if msg.From is not a Panel1Character, so callers must pass such a
            // source.
            Dictionary<string, TriggerPrefab> prefab = TriggerEffectUtil.GetPrefabs((Panel1Character)msg.From, msg.Trigger);

            msg.Targets.ForEach(target =>
            {
                if (isWorldType)
                    PlayTriggerPrefab(target, prefab["AttackSlot"]);
                else
                    PlayTriggerPrefab(target, prefab["Attack"]);
            });
        }
        #endregion

        #region - Defense -
        public void PlayPlayerTriggerBlackWidow(BlackWidowTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = TriggerEffectUtil.GetPrefabs((Panel1Character)msg.From, msg.Trigger);
            // Start is spawned on the source, then moved to the UnderHandPivot point on its
            // billboard.
            GameObject castMesh = PlayTriggerPrefab(msg.From, prefab["Start"]);
            Vector3 handPosition = GetPivotPositionAt(msg.From.BillboardTransform, prefab["UnderHandPivot"]);
            castMesh.transform.position = handPosition;

            // The order matters: voice and flying icon play first, the ProjectileData.Duration
            // wait lets them land, and only then does SetResource change the count, so the number
            // updates when the effect arrives.
            Sequence sequence = DOTween.Sequence();
            sequence.AppendCallbackFix(() => {
                // Battle line attacks skip the voice and flying icon but still get the final
                // SetResource.
                if (msg.IsBattleLineAttack == false)
                {
                    hud.PlayResourcesVoice(msg.ShardCount, msg.ChangeShardCount);
                    // The icon flies from the HUD resource icon to 0.23 above the hand, so a hand
                    // at y 1.0 gives a target at y 1.23.
                    hud.FireResourceOnScreen(hud.ResourcesIcon.position, new Vector3(handPosition.x, handPosition.y + 0.23f, handPosition.z));
                }
            });
            sequence.AppendIntervalFix(msg.ProjectileData.Duration);
            sequence.AppendCallbackFix(() => hud.SetResource(msg.ShardCount, msg.ChangeShardCount));
        }
        #endregion

        #region - Special -
        public void PlayPlayerTriggerWidowSpecial(BlackWidowTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = TriggerEffectUtil.GetPrefabs((Panel1Character)msg.From, msg.Trigger);
            GameObject castMesh = PlayTriggerPrefab(msg.From, prefab["Start"]);
            Vector3 handPosition = GetPivotPositionAt(msg.From.BillboardTransform, prefab["UnderHandPivot"]);
            castMesh.transform.position = handPosition;

            // Same as the defense version but with no sequence: the count is set in the same frame
            // the icon launches, without waiting for ProjectileData.Duration.
            if (msg.IsBattleLineAttack == false)
            {
                hud.PlayResourcesVoice(msg.ShardCount, msg.ChangeShardCount);
                hud.FireResourceOnScreen(hud.ResourcesIcon.position, new Vector3(handPosition.x, handPosition.y + 0.23f, handPosition.z));
            }

            hud.SetResource(msg.ShardCount, msg.ChangeShardCount);
        }
        #endregion

        /// <summary>
        /// 播放Trigger名稱是JessicaJones的火花擋拳
        /// </summary>
        public void PlayPlayerTriggerJessicaJones(JessicaJonesTriggerMessage msg)
        {
            bool isWorldType = msg.From is WorldCharacter;
            Dictionary<string, TriggerPrefab> prefab = TriggerEffectUtil.GetPrefabs((Panel1Character)msg.From, msg.Trigger);

            // Non-world sources only show the Start mesh at the hand; world sources instead fire
            // one resource effect per target, from the target to the Pivot point.
            if (isWorldType == false)
            {
                GameObject castMesh = PlayTriggerPrefab(msg.From, prefab["Start"]);
                Vector3 handPosition = GetPivotPositionAt(msg.From.BillboardTransform, prefab["UnderHandPivot"]);
                castMesh.transform.position = handPosition;
            }
            else
            {
                Vector3 handPosition = GetPivotPositionAt(msg.From.BillboardTransform, prefab["Pivot"]);
                msg.Targets.ForEach(target =>
                {
                    hud.FireResourceOnScreen(target.transform.position, handPosition);
                });
            }
        }

        public void PlayPlayerTriggerJessicaJonesSpecial(JessicaJonesTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = TriggerEffectUtil.GetPrefabs(msg.From, msg.Trigger);
            Panel1Character panelCharacter = (Panel1Character)msg.From;
            Transform _parent = panelCharacter.BillboardTransform;
            Vector3 pivotPosition = GetPivotPositionAt(_parent, prefab["UnderHandPivot"]);

            // Only Character sources get the Start mesh; other Panel1Character types still gather
            // resources below.
            if (panelCharacter is Character)
            {
                GameObject castMesh = PlayTriggerPrefab(msg.From, prefab["Start"]);
                castMesh.transform.position = pivotPosition;
            }

            Vector3 handPosition = GetPivotPositionAt(msg.From.BillboardTransform, prefab["Pivot"]);
            ProjectileBaseData projectile = msg.ProjectileData;

            var sequence = DOTween.Sequence();
            // GatherResource runs first with IsBattleLineAttack passed through, then SetResource
            // follows after projectile.Duration, so the count updates when the gather finishes.
            sequence.AppendCallbackFix(() => hud.GatherResource(handPosition, msg.ShardCount, msg.ChangeShardCount, msg.IsBattleLineAttack));
            sequence.AppendIntervalFix(projectile.Duration);
            sequence.AppendCallbackFix(() => hud.SetResource(msg.ShardCount, msg.ChangeShardCount));
        }

        public void PlayPlayerTriggerThanos(ThanosTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = TriggerEffectUtil.GetPrefabs((Panel1Character)msg.From, msg.Trigger);
            // Timing comes from the first effect config only and must hold EachEffectDelay.
            var timing = msg.Trigger.EffectConfigs[0].Timing;

            PlayTriggerPrefab(msg.From.Character, prefab["Start"]);

            GameObject qCalenderEffect = PlayTriggerPrefab(msg.From, prefab["Slot"]);

            // When EnableOrigiganlEffect is off, the slot effect is reset to unit scale and
            // reparented to Root instead of staying under the source.
            if (BattleCollider.TestCollider.EnableOrigiganlEffect == false)
            {
                qCalenderEffect.transform.localScale = Vector3.one;
                qCalenderEffect.transform.SetParent(Root);
            }

            List<Character> chars = GetCharacterFromTargetSlots(msg.Targets);
            chars.Shuffle();

            var seq = DOTween.Sequence();

            // Each character gets its own callback followed by an EachEffectDelay gap, so with
            // three targets and a 0.2 delay the hits start at 0, 0.2 and 0.4. The foreach variable
            // is fresh on each pass, so each closure keeps its own character.
            foreach (var character in chars)
            {
                seq.AppendCallbackFix(() =>
                {
                    PlayTriggerPrefab(character, prefab["Hit"]);
                    // Damage plays a fixed 1 after the hit prefab, independent of the timing
                    // table.
                    DOVirtualEx.DelayedCallFix(1, () =>
                    {
                        CharacterPlayDamaged(character, msg.Trigger.HitData);
                    });
                });

                seq.AppendIntervalFix(timing["EachEffectDelay"]);
            }
        }

        public void PlayPlayerTriggerOctopus(DoctorOctopusTriggerMessage msg)
        {
            GameObject startEffect = EffectTool.PlayOnce(
                "Prefabs/FX/Fx_Duel_DoctorOctopus_Start",
                msg.From.BillboardTransform,
                dontResize:true);

            var timing = msg.Trigger.EffectConfigs[0].Timing;

            msg.Targets.Shuffle();

            var seq = DOTween.Sequence();

            BaseCharacter fromCharacter = msg.From;
            // The source position is read once here, so every angle is measured from where the
            // source stood when the sequence was built.
            Vector3 fromPos = fromCharacter.transform.position;
            Vector3 axis = Vector3.forward;

            foreach (var targetSlot in msg.Targets)
            {
                seq.AppendCallbackFix(() =>
                {
                    Vector3 targetPos = targetSlot.transform.position;

                    Vector3 dirVec = (targetPos - fromPos);
                    Vector3 dirNor = dirVec.normalized;

                    // Gives the angle between forward and the target direction in degrees; acos
                    // returns 0 to 180 and does not tell which side the target is on.
                    float yAngle = Mathf.Acos(Vector3.Dot(axis, dirNor)) * Mathf.Rad2Deg;
                    Vector3 zAxis = Vector3.Cross(axis, dirNor);

                    // The y of the cross product picks the side. A target straight to the right
                    // gives 90 with cross y 1, so 270; to the left gives cross y -1, so 90 stays.
                    // Straight ahead gives a zero cross with y 0, so 360, the same facing as 0.
                    yAngle = zAxis.normalized.y >= 0 ? 360f - yAngle : yAngle;

                    SoundModule.PlayTagSound("DoctorOctopusAttack");

                    // The effect is spawned under the source, then set to unit scale and moved to
                    // Root so it stops following the source; 90 on x with yAngle on z aims it at
                    // the target.
                    GameObject effect = EffectPrefabPool.Spawn(
                        "Prefabs/FX/Fx_Duel_DoctorOctopus_Attack",
                        msg.From.transform);
                    effect.transform.localScale = Vector3.one;
                    effect.transform.SetParent(Root);
                    effect.transform.localEulerAngles = new Vector3(90, 0, yAngle);

                    // After HitDelay the target is damaged and shows the hit effect, then the
                    // attack effect goes back to the pool.
                    DOVirtualEx.DelayedCallFix(timing["HitDelay"], () =>
                    {
                        // The character is read at hit time, not when the callback was scheduled.
                        Character character = targetSlot.Character;
                        CharacterPlayDamaged(character, msg.Trigger.HitData);
                        GameObject hitEffect = EffectTool.PlayOnce(
                            "Prefabs/FX/Fx_Duel_DoctorOctopus_Hit",
                            character.BillboardTransform,
                            dontResize: true);

                        // Unity's null check also catches an effect object destroyed before the
                        // delay ended, and the despawn is then skipped.
                        if (effect == null)
                            return;

                        EffectPrefabPool.Despawn(effect.gameObject);
                    });
                });

                seq.AppendIntervalFix(timing["EachHitDelay"]);

            }
        }

        public void PlayPlayerTriggerVenomEdwardBrock(VenomEdwardBrockTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = TriggerEffectUtil.GetPrefabs((Panel1Character)msg.From, msg.Trigger);

            PlayTriggerPrefab(msg.From, prefab["Start"]);

            foreach (Slot slot in msg.Targets)
            {
                Transform _trans = slot.transform;

                // Occupied slots show the hit on the character's billboard and empty slots on the
                // slot itself.
                if (slot.Character != null)
                {
                    Character character = slot.Character;
                    _trans = character.BillboardTransform;
                }

                // A missing Hit key skips the hit effect instead of throwing.
                if (prefab.ContainsKey("Hit"))
                    EffectTool.PlayOnce(prefab["Hit"].Prefab, _trans, dontResize: true);
            }
        }

        public void PlayPlayerTriggerEnergyPiece(VenomEdwardBrockTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = TriggerEffectUtil.GetPrefabs((Panel1Character)msg.From, msg.Trigger);

            foreach (Slot slot in msg.Targets)
            {
                Transform _trans = slot.transform;

                // The break ends the loop after one pass, so this runs at most once per slot, as
                // an if would: it blinks the occupant and aims at its center.
                while (slot.Character != null)
                {
                    Character character = slot.Character;
                    _trans = character.CharacterCenterTransform;
                    EffectFactory.NavyBlink(character);
                    break;
                }

                // One projectile is made per slot, occupied or not, and fired between the target
                // point and the center of fromCharacter, a field of the class rather than
                // msg.From.
                BaseProjectile bullet =
                    ProjectileFactory.CreateProjectile(ProjectileType.EnergyPiece, prefab: prefab["Piece"].Prefab);
                bullet.Fire(_trans.position, fromCharacter.CharacterCenterTransform.position);
            }
        }

        public void PlayPlayerTriggerVenomEdwardBrockSpecial(VenomEdwardBrockTriggerMessage msg)
        {
            // Only blinks fromCharacter; the message is not read.
            EffectFactory.NavyBlink(fromCharacter);
        }

        /// <summary>
        /// 播放Trigger名稱是Dormammu的技能
        /// </summary>
        public void PlayPlayerTriggerDormammu(DormammuTriggerMessage msg)
        {
            // Only the Start prefab is played, on the source.
            Dictionary<string, TriggerPrefab> prefabs = TriggerEffectUtil.GetPrefabs(msg.From, msg.Trigger);

            PlayTriggerPrefab(msg.From, prefabs["Start"]);
        }
    }
}
