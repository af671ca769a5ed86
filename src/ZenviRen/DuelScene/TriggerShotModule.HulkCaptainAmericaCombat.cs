using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZenviRen.Presentation;
using DG.Tweening;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using IxmeZa;
using Melvezo;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region 輿懍匼胯

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: fires through TriggerProjectile/RotationType and offsets by GyroManager and CurrentBattleClient, a projectile/gyro/battle-client model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle( WarMachineCombatMessage msg )
        {
            var prefab = msg.Data.Prefab;
            var projData = msg.Data.ProjectileData.CurrentProjectileData;
            var projType = msg.Data.ProjectileData.ProjectileType;
            var timing = msg.Data.Timing;
            Character from = msg.From.Character;
            Vector3 leftPivot = GetPivotPositionAt( from, prefab["LeftPivot"] );
            Vector3 rightPivot = GetPivotPositionAt( from, prefab["RightPivot"] );

            Sequence triggerBlinkSequence = DOTween.Sequence();
            int totalCount = (int)timing["MissileCount"];
            // Each missile is one callback plus one interval, so the volley's length is the sum of
            // the jittered MissileDelay values; a MissileCount of zero or less adds nothing and no
            // damage callback fires.
            for ( int i = 0; i < totalCount; i++ ) {
                // Shots alternate between the two pivots, left on even indices and right on odd,
                // so with MissileCount 5 the left pivot fires three times and the right twice.
                Vector3 fromPos = i % 2 == 0 ? leftPivot : rightPivot;
                Vector3 toPos = msg.Target.BillboardTransform.position;
                // The flag is captured per iteration so that only the final missile's hit
                // schedules the damage callback.
                var isLast = i == totalCount - 1;
                // Each target point is scattered within plus or minus RandomOffsetX and
                // RandomOffsetY around the target billboard; with an offset of 0.5 a missile lands
                // anywhere in a 1 by 1 square.
                toPos += new Vector3( UnityEngine.Random.Range( -projData.FloatData["RandomOffsetX"], projData.FloatData["RandomOffsetX"] ) , UnityEngine.Random.Range( -projData.FloatData["RandomOffsetY"], projData.FloatData["RandomOffsetY"] ) , 0 );
                triggerBlinkSequence.AppendCallbackFix(() =>
                {
                    "Missile shoots".PrintWithColor( Color.red );
                    var proj = TriggerProjectile( projType, prefab["Trigger"].Prefab, fromPos, toPos, ( shotData ) =>
                    {
                        "Missile hits".PrintWithColor( Color.red );
                        PlayTriggerPrefab( msg.From, prefab["Hit"] );
                        PlayTriggerPrefab( msg.Target, prefab["Hited"] );
                        if ( isLast ) {
                            // Damage is applied ShakeStartTime after the last missile lands, not
                            // when it is fired.
                            DOVirtualEx.DelayedCallFix( timing["ShakeStartTime"], msg.Data.DamageCallback );
                        }
                    }, rotationType: Melvezo.Pair.Create( RotationType.RadialFront, 90f ) );
                    // Outside auto play the start point is shifted by the gyro offset and the
                    // missile is aimed along its path; in auto play it starts exactly at the pivot
                    // with no rotation.
                    if ( CurrentBattleClient.BattleData.IsAutoPlay == false ) {
                        Vector3 gyroOffset = GyroManager.Instance.GetGyroOffset();
                        Vector3 startPos = fromPos + gyroOffset;
                        proj.LocalPosition = startPos;
                        // This aims along the shifted start, so the direction matches the offset
                        // position the missile actually flies from.
                        proj.transform.up = toPos - startPos;
                    }
                    else {
                        proj.transform.rotation = Quaternion.identity;
                        proj.LocalPosition = fromPos;
                    }
                    proj.MoveTo( toPos, projData.FloatData["Duration"] );
                } );
                // Each gap is MissileDelay scaled by a random 0.9 to 1.1, so a delay of 0.2 yields
                // gaps between 0.18 and 0.22.
                triggerBlinkSequence.AppendIntervalFix( timing["MissileDelay"] * UnityEngine.Random.Range( 0.9f, 1.1f ) );
            }
        }
#endif


        [Melvezo.Handler]
        private void OnHandle( HulkCombatOnHitMessage msg )
        {
            var prefab = msg.Data.Prefab;
            Vector3 startPos = msg.From.transform.position;
            Vector3 endPos = msg.TargetPosition;
            GameObject prefabObj;
            // Only the z difference picks the variant: a target with greater z uses AttackC, a
            // smaller z uses AttackB, and an exactly equal z uses Attack.
            float deltaZ = endPos.z - startPos.z;

            if ( deltaZ > 0.0f ) {
                prefabObj = PlayTriggerPrefab( msg.From, prefab["AttackC"] );
            }
            else if ( deltaZ < 0.0f ) {
                prefabObj = PlayTriggerPrefab( msg.From, prefab["AttackB"] );
            }
            else {
                prefabObj = PlayTriggerPrefab( msg.From, prefab["Attack"] );
            }

            var rotationHelper = prefabObj.GetComponent<EffectRotationHelper>();
            if ( rotationHelper != null ) {
                // The identity mapping passes the computed angle through unchanged.
                rotationHelper.Process( startPos, endPos, ( degree ) => degree );
            }
        }

        [Melvezo.Handler]
        private void OnHandle( HulkCombatStartShakeMessage msg )
        {
            var prefab = msg.Data.Prefab;
            Character character = msg.From.Character;
            Dictionary<string, float> timing = msg.Data.Timing;

            EffectTool.PlayOnce( prefab["Start"].Prefab, character.BillboardTransform );
            character.FigureTransform.DOShakePosition( timing["ShakeDuration"], timing["ShakeStrength"], ( int )timing["ShakeVibrato"] );
        }

        [Melvezo.Handler]
        private void OnHandle( HulkCombatSpeedlineMessage msg )
        {
            var prefab = msg.Data.Prefab;

            Character character = msg.From.Character;
            var prefabObject = EffectTool.PlayOnce( prefab["Speedline"].Prefab, character.transform );

            Vector3 endPos = msg.TargetPosition;
            Vector3 startPos = msg.From.transform.position;

            var rotationHelper = prefabObject.GetComponent<EffectRotationHelper>();
            if ( rotationHelper != null ) {
                rotationHelper.Process( startPos, endPos );
            }
        }

        [Melvezo.Handler]
        private void OnHandle( CarnageCombatMessage msg )
        {
            Character character = msg.From.Character;
            // Without a character there is no card to load the billboard sprite from, so nothing
            // is played.
            if ( character == null ) {
                return;
            }

            PlayTriggerPrefab( msg.From, msg.Data.Prefab["Back"] )
                .transform.SetAsFirstSibling();

            var front = PlayTriggerPrefab( msg.From, msg.Data.Prefab["Front"] );
            var bcontainer = front.GetComponent<MainTextureTargetContainer>();
            if ( bcontainer != null ) {
                // The front effect shows the attacker's own card billboard sprite.
                bcontainer.Apply( AssetBundleManager.LoadCardAsset<Sprite>( character.Card.Name, "billboard" ) );
            }

            var slotWorld = PlayTriggerPrefab( msg.From, msg.Data.Prefab["Slot"] );
            IxmeZa.DOTweenEx.ToFloat(
                startValue: 0.0f,
                endValue: 1.0f,
                duration: 3.0f,
                onUpdate: ( f ) => {
                } );
        }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: moves blades through BladeProjData/GetProjData/MoveBlade, a blade projectile model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle( EricBrooksCombatLeaderMessage msg )
        {
            var timing = msg.Data.Timing;
            Character fromCharacter = msg.From.Character;
            var prefab = msg.Data.Prefab;
            //헤드샷 할시 Pivot 위치정보 가져옴
            Vector3 headPosition = Vector3.zero;
            // Pivot is optional; when it is absent the absorb effect is placed at the world
            // origin.
            if ( prefab.ContainsKey( "Pivot" ) ) {
                headPosition = GetPivotPositionAt( fromCharacter, prefab["Pivot"] );
            }

            DOVirtualEx.DelayedCallFix( timing["TriggerBlinkStartTime"], () =>
            {
                PlayTriggerPrefab( msg.From, prefab["Shield"] );

                PlayTriggerPrefab( msg.From, prefab["Scatter"] );
            } );

            DOVirtualEx.DelayedCallFix( timing["BladeEffectStartTime"], () =>
            {
                PlayTriggerPrefabAt( msg.From, prefab["Hit"], msg.TargetPosition );

                // Exactly five blades are launched, one for each index of the projectile data.
                for ( int i = 0 ; i < 5 ; i++ ) {
                    BladeProjData bladeData = GetProjData(msg.Data.ProjectileData, i);
                    // Blade start offsets are relative to the attacker, and end points are
                    // relative to the target position.
                    Vector3 startPos = bladeData.StartPos + msg.From.Character.transform.position;
                    MoveBlade( msg.Data.Prefab["Blade"], startPos, msg.TargetPosition + bladeData.HandPos, bladeData.Scale,bladeData.StandardDuration, bladeData.ReturnDuration );
                }
            } );

            DOVirtualEx.DelayedCallFix( timing["AbsorbStartTime"], () =>
            {
                PlayTriggerPrefabAt( msg.From, prefab["Absorb"], headPosition );
            } );
        }
#endif

        [Melvezo.Handler]
        private void OnHandle( CaptainAmericaCombatLeaderMessage msg )
        {
            var timing = msg.Data.Timing;
            var easing = msg.Data.Easing;
            var prefab = msg.Data.Prefab;

            Vector3 homePos = msg.From.Character.CharacterCenterTransform.position;
            var shield = EffectPrefabPool.Spawn( prefab["Shield"].Prefab, ( string )null, ( string )null );
            shield.transform.position = homePos;
            var handPivotPrefab = prefab["HitPivot"].Prefab;
            var shieldStartPositions = EffectPrefabPool.Spawn( handPivotPrefab, msg.TargetLeader.BillboardTransform, null );
            List<Vector3> shieldPivotsPos = new List<Vector3>();
            var numberOfPivots = shieldStartPositions.transform.childCount;
            // Without any child pivots the shield has no path, and the spawned shield remains at
            // the home position.
            if ( numberOfPivots == 0 )
                return;

            for ( int i = 0 ; i < numberOfPivots ; i++ ) {
                var shieldPivot = shieldStartPositions.transform.GetChild( i );
                shieldPivotsPos.Add( shieldPivot.transform.position );
            }
            // The pivot prefab is used only to read the child world positions, so it is returned
            // to the pool as soon as they are copied.
            EffectPrefabPool.Despawn( shieldStartPositions, true );
            var firstPos = shieldPivotsPos[0];
            // The first pivot gets its own leg with ToLeader timing, and the rest are bounce legs.
            shieldPivotsPos.RemoveAt( 0 );

            //FirstPos로 Tween
            var sequence = DOTween.Sequence();
            sequence.Append( shield.transform.DOMove( firstPos, timing["ToLeaderDuration"] ).SetEase( easing["ToLeaderEasing"] ) );
            sequence.AppendCallbackFix( () => {
                PlayTriggerPrefab( msg.From, prefab["Attack"] ).transform.position = firstPos;
            } );

            //방패 Hit이펙트
            foreach ( var targetPos in shieldPivotsPos ) {
                // Legs run in child order: home, first pivot, each remaining pivot, then home
                // again.
                sequence.Append( shield.transform.DOMove( targetPos, timing["EachBounceDuration"] ).SetEase( easing["EachBounceEasing"] ) );

                sequence.AppendCallbackFix( () => {
                    PlayTriggerPrefab( msg.From, msg.Data.Prefab["Attack"] ).transform.position = targetPos;
                } );
            }

            //팀리더께로 Tween
            sequence.Append( shield.transform.DOMove( homePos, timing["ReturnDuration"] ).SetEase( easing["ReturnEasing"] ) );

            //쉴드 프리팹 반환
            var projController = shield.GetComponent<ProjectileController>();
            // The shield is released only after the return leg finishes.
            sequence.AppendCallbackFix( () => projController.CompleteAction() );
        }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: fires through ProjectileShot.CreateMulti/ProjectileControllerUtils/PlayerReturn, a multi-projectile model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle( FireMultipleProjectileCombatLeaderMessage msg )
        {
            var prefab = msg.Data.Prefab;
            var timing = msg.Data.Timing;

            var offsetRoot = EffectPrefabPool.Spawn( prefab["HitPivot"].Prefab, msg.Leader.FigureTransform, null );
            var shieldPivotPos = new List<Vector3>();
            var numberOfPivots = offsetRoot.transform.childCount;
            // With no pivot children no volley is fired.
            if ( numberOfPivots == 0 )
                return;
            for ( int i = 0 ; i < numberOfPivots ; i++ ) {
                var child = offsetRoot.transform.GetChild( i );
                shieldPivotPos.Add( child.transform.position );
            }
            // Only the pivot world positions are needed, so the root goes back to the pool right
            // away.
            EffectPrefabPool.Despawn( offsetRoot, true );

            var startPos = GetPivotPositionAt( msg.From.Character, prefab["Pivot"] );
            var projData = msg.Data.ProjectileData;
            var currentProj = projData.CurrentProjectileData;

            var sequence = DOTween.Sequence();
            // One volley is fired per pivot, each separated by EachFireDelay.
            foreach( var bigShield in shieldPivotPos ) {
                sequence.AppendCallbackFix(() => {
                    var allProj = ProjectileShot.CreateMulti( (int)projData.IntData["ProjectileCount"], shotData => {
                        TriggerProjectile( 
                            msg.Data.Prefab["Shield"].Prefab, 
                            bigShield,
                            shotData.Index, 
                            shotData.Index *  projData.FloatData["ProjectileOffsetY"], 
                            shotData,
                            ( y ) => {
                                PlayTriggerPrefabAt( msg.TargetLeader, msg.Data.Prefab["Hit"], y.LocalPosition );
                                PlayTriggerPrefabAt( msg.TargetLeader, msg.Data.Prefab["Attack"], y.LocalPosition );
                                // The projectile is handed back on hit, and its errors are wrapped
                                // rather than thrown.
                                y.gameObject.PlayerReturn( msg.TargetLeader.Character ).WrapErrors();
                                // Damage is scheduled only when the target is the leader, and it
                                // is scheduled on every projectile hit, not just the last.
                                if ( msg.Target == msg.TargetLeader ) {
                                    DOVirtualEx.DelayedCallFix( timing["CameraShakeStartTime"], msg.Data.DamageCallback );
                                }
                            }
                        );
                    } );

                    ProjectileControllerUtils.WithList(
                        items: allProj, 
                        fromMidAct: x => x.LocalPosition = startPos,
                        fromAuxAct: x => x.LocalPosition = startPos,
                        fromLastAct: x => x.LocalPosition = startPos,
                        toPos: bigShield, toAuxDiffCallback: x => x.LocalPosition, value: currentProj.FloatData["Duration"], pauseDuration: currentProj.FloatData["PauseDuration"] );
                });
                sequence.AppendIntervalFix(timing["EachFireDelay"]);
            }
        }
#endif

        [Melvezo.Handler]
        private void OnHandle( SwingCombatMessage msg )
        {
            var prefab = msg.Data.Prefab;
            Vector3 startPos = msg.From.transform.position;
            Vector3 endPos = msg.TargetPosition;

            var prefabObj = PlayTriggerPrefab( msg.From, prefab["Swing"] );

            var rotationHelper = prefabObj.GetComponent<EffectRotationHelper>();
            if ( rotationHelper != null ) {
                rotationHelper.Process( startPos, endPos, ( degree ) => degree );
            }
        }

        [Melvezo.Handler]
        private void OnHandle( CaptainGalleniaCombatMessage msg )
        {
            var prefab = msg.Data.Prefab;
            var timing = msg.Data.Timing;

            DOVirtualEx.DelayedCallFix( timing["EffectStartTime"], () => {
                PlayTriggerPrefab( msg.From, prefab["Effect"] );
            } );

            DOVirtualEx.DelayedCallFix( timing["SwingStartTime"], () => {
                PlayTriggerPrefab( msg.From, prefab["Swing"] );
            } );
        }

        [Melvezo.Handler]
        private void OnHandle( CaptainGalleniaCombatLeaderMessage msg )
        {
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;

            var startPos = msg.From.transform.position;
            var endPos = msg.TargetPosition;

            var prefabObj = PlayTriggerPrefab( msg.From, prefab["Shoot"] );

            var rotationHelper = prefabObj.GetComponent<EffectRotationHelper>();
            if ( rotationHelper != null ) {
                rotationHelper.Process( startPos, endPos );
            }

            var lengthHelper = prefabObj.GetComponentInChildren<EffectLengthHelper>();
            if ( lengthHelper != null ) {
                // The scale comes directly from the timing table, so ScaleX, ScaleY and ScaleZ
                // must all be present.
                lengthHelper.transform.localScale = new Vector3( timing["ScaleX"], timing["ScaleY"], timing["ScaleZ"] );
            }
        }

        [Melvezo.Handler]
        private void OnHandle( WebShootCombatLeaderMessage msg )
        {
            var prefab = msg.Data.Prefab;
            var character = msg.From.Character;
            var startingPos = GetPivotPositionAt( character.BillboardTransform, prefab["Pivot"] );
            var webLine = EffectPrefabPool.Spawn( prefab["WebLine"].Prefab, Root, null );
            webLine.transform.localPosition = Vector3.zero;
            // The line is spawned hidden and revealed at ShootStartTime.
            webLine.SetActive( false );

            var pivot = webLine.transform.FindChildByName( "Pivot" );
            var movePivot = webLine.transform.FindChildByName( "MovePivot" );
            Action< Transform, bool > setActiveChilds = (t, b) => {
                foreach ( Transform child in t ) {
                    child.gameObject.SetActive( b );
                }
            };
            // The moving pivot's children stay hidden until the shot starts and are hidden again
            // at TailShootStartTime.
            setActiveChilds( movePivot, false );
            // Both pivots start at the same point, so the line has zero length until the moving
            // pivot is displaced.
            pivot.transform.position = startingPos;
            movePivot.transform.position = startingPos;

            var timing = msg.Data.Timing;

            DOVirtualEx.DelayedCallFix( timing["ShootStartTime"], () => {
                webLine.SetActive( true );
                setActiveChilds( movePivot, true );
            } );

            DOVirtualEx.DelayedCallFix( timing["TailShootStartTime"], () => {
                setActiveChilds( movePivot, false );
            } );
        }

        #endregion

        #region Spear.


        [Melvezo.Handler]
        private void OnHandle(SpearCombatMessage msg)
        {
            var prefab = msg.Data.Prefab;
            Vector3 startPos = msg.From.transform.position;
            Vector3 endPos = msg.TargetPosition;

            var prefabObj = PlayTriggerPrefab(msg.From, prefab["Spear"]);

            // The rotation helper is looked up in children here, so it can be on a nested object
            // rather than only on the root.
            var rotationHelper = prefabObj.GetComponentInChildren<EffectRotationHelper>();
            if (rotationHelper != null)
            {
                rotationHelper.Process(startPos, endPos, (degree) => degree);
            }
        }

        #endregion

        #region Corvus.

        [Melvezo.Handler]
        private void OnHandle( CorvusCombatLeaderMessage msg )
        {
            var prefabs = msg.Data.Prefab;
            var corvus = msg.From.Character;
            // With no character no swing is played.
            if ( corvus == null ) return;

            var offsetObj = PlayTriggerPrefab( msg.From, prefabs["Swing"] );

            IxmeZa.DOTweenEx.ToFloat(
                startValue: 0.0f,
                endValue: 0.0f,
                duration: 3.0f,
                onUpdate: ( f ) => {
                } );
        }

        #endregion
    }
}
