/*
 * Turns combat messages into visual effects. Each [Handler] method reads the message's
 * `Data.Prefab` table, and most also read `Data.Timing`, both by string key. It then spawns
 * effects through `PlayTriggerPrefab` on the attacker, target, slot or leader. Some effects are
 * placed at pivot positions from `GetPivotPositionAt`, or sent from a pivot to a target with
 * `Follow`. `DOVirtualEx.DelayedCallFix` schedules staged effects, so their order on screen comes
 * from the timing values, not from the order of the calls.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using IxmeZa;
using ZenviRen.Presentation;
using Melvezo;
using System;

namespace ZenviRen.DuelScene {
  internal partial class TriggerShotModule : TriggerShotModuleBase {
    private CardPresentationData defaultData_;

    /// <summary>
    /// Returns the clockwise angle in degrees, from 0 up to 360, of the direction from `startPos`
    /// to `endPos` seen from above, measured from +Z. `Acos` gives only 0–180. The cross product's
    /// y equals the direction's x, so a leftward (negative x) direction is mirrored past 180. For
    /// example, (1,0,0) gives 90 and (-1,0,0) gives 270. When the two points coincide, the
    /// normalized vector is zero and the result is 90.
    /// </summary>
    protected float CalculateXZPlaneAngle( Vector3 startPos, Vector3 endPos ) {
      // Height is dropped so that vertical offset does not change the angle.
      startPos = startPos.OverrideY( 0 );

      endPos = endPos.OverrideY( 0 );
      var start = new Vector3( 0, 0, 1 );
      var end = (endPos - startPos);

      var inversCos = Mathf.Acos( Vector3.Dot( end.normalized, start ) );

      var angle = inversCos * Mathf.Rad2Deg;

      var cross = Vector3.Cross( start, end.normalized );
      var crossDirection = cross.normalized;
      if( crossDirection.y < 0 ) {
        angle = 360f - angle;
      }

      return angle;
    }

    [Handler]
    private void OnHandle( FireCombatProjectileMessage msg ) {
      var prefab = msg.ProjectileData.CurrentProjectileData;

      // Projectiles without a prefab are skipped entirely, so nothing is spawned or fired.
      if( prefab.ProjectilePrefab == null || prefab.ProjectilePrefab.IsNullOrEmpty() ) {
        return;
      }
      var projectile = ProjectileFactory.CreateProjectile( msg.ProjectileData.ProjectileType, null, prefab );

      // Without a pivot, the shot starts from the attacker's center. Otherwise it starts from the
      // named pivot on the slot's character.
      var from = msg.Pivot == null ? msg.Attacker.GetCenterPosition() : GetPivotPositionAt( msg.Attacker.GetSlot().Character, msg.Pivot );

      var colorSelector = projectile.GameObject.GetComponent<ColorSelector>();

      // The color variation is applied before `Fire`, so the projectile is already tinted when it
      // first appears.
      if( colorSelector != null && !prefab.ColorVariation.IsNullOrEmpty() ) {
        colorSelector.Apply( prefab.ColorVariation );
      }

      projectile.Fire( from, msg.TargetPosition, () => {

      } );
    }

    [Handler]
    private void OnHandle( PlayTriggerPrefabMessage msg ) {
      var target = msg.Target;

      // `ForcePlay` bypasses the target's `PlayEffect` flag. Without it, a target that has effects
      // turned off gets nothing.
      if( !msg.ForcePlay ) {
        if( !target.PlayEffect ) {
          return;
        }
      }

      // Non-leader targets get the effect on their slot and may be moved to a pivot. Leaders get
      // it on the leader with no pivot adjustment.
      if( !target.IsLeader ) {
        var slot = target.GetSlot();

        var generated = PlayTriggerPrefab( slot, msg.Prefab );

        var character = slot.Character;
        // When there is no character or no pivot, the effect stays where `PlayTriggerPrefab`
        // placed it on the slot.
        if( character == null || msg.Pivot == null ) {
          return;
        }

        var pivotPosition = GetPivotPositionAt( character, msg.Pivot );

        generated.transform.position = pivotPosition;
        return;
      }

      PlayTriggerPrefab( target.GetLeader(), msg.Prefab );
    }

    [Handler]
    private void OnHandle( LaserCombatMessage msg ) {
      var timing = msg.Data.Timing;
      var prefab = msg.Data.Prefab;
      var easing = msg.Data.Easing;
      var character = msg.From.Character;


      if( character == null ) {
        return;
      }

      // The beam is spawned under `Root` and kept inactive until `EffectStartTime`. Its
      // `BlackLine` child stays hidden.
      var beam = EffectPrefabPool.Spawn( prefab["Laser"].Prefab, Root );

      var startPivot = beam.transform.FindChildByName( "Pivot" );
      var endPivot = beam.transform.FindChildByName( "MovePivot" );
      var blackLine = beam.transform.FindChildByName( "BlackLine" );
      beam.SetActive( false );

      blackLine.SetActive( false );

      DOVirtualEx.DelayedCallFix( timing["EffectStartTime"], () => {
        beam.SetActive( true );
      } );

      // The muzzle effect uses the message's own `LaserStartTime` rather than the timing table.
      DOVirtualEx.DelayedCallFix( msg.LaserStartTime, () => PlayTriggerPrefab( character, prefab["FireEffect"] ) );
    }

    [Handler]
    private void OnHandle( DestroyerCombatMessage msg ) {
      var prefab = msg.Data.Prefab;

      var character = msg.From.Character;

      if( character == null ) {
        return;
      }

      var leftEye = GetPivotPositionAt( character, prefab["LeftEyePivot"] );
      var rightEye = GetPivotPositionAt( character, prefab["RightEyePivot"] );

      System.Action<Vector3, Vector3> spawnAndMove = ( a, b ) => {
        var effect = PlayTriggerPrefab( msg.From, prefab["Start"] );
        effect.Follow( a, b );
      };

      // One `Start` effect plays on the attacker as it is spawned. Two more instances then travel
      // from each eye pivot to the target.
      PlayTriggerPrefab( msg.From, prefab["Start"] );

      spawnAndMove( leftEye, msg.TargetPosition );
      spawnAndMove( rightEye, msg.TargetPosition );
    }

    [Handler]
    private void OnHandle( UltronCombatMessage msg ) {
      var prefab = msg.Data.Prefab;

      var character = msg.From.Character;

      if( character == null ) {
        return;
      }

      System.Action<Vector3, Vector3> spawnAndMove = ( a, b ) =>
      {
        var effect = PlayTriggerPrefab( msg.From, prefab["Attack"] );
        effect.Follow( a, b );
      };

      var leftPivot = GetPivotPositionAt( character, prefab["LeftPivot"] );

      spawnAndMove( leftPivot, msg.TargetPosition );

      // `RightPivot` is optional, so prefab tables without it produce a single attack effect from
      // the left pivot.
      if( prefab.ContainsKey( "RightPivot" ) ) {
        var rightPivot = GetPivotPositionAt( character, prefab["RightPivot"] );
        spawnAndMove( rightPivot, msg.TargetPosition );
      }
    }

    [Handler]
    private void OnHandle( ThorCombatLeaderMessage msg ) {
      var prefab = msg.Data.Prefab;
      var timing = msg.Data.Timing;

      // The three stages run independently. Their visible order depends only on the three timing
      // values.
      DOVirtualEx.DelayedCallFix( timing["ThorEffectStartTime"], () => PlayTriggerPrefab( msg.From, prefab["ThorEffect"] ) );

      DOVirtualEx.DelayedCallFix( timing["ThunderShootStartTime"], () => PlayTriggerPrefab( msg.To, prefab["ThunderShootEffect"] ) );

      DOVirtualEx.DelayedCallFix( timing["HitEffectStartTime"], () => PlayTriggerPrefab( msg.To, prefab["HitEffect"] ) );
    }

    [Handler]
    private void OnHandle( ElectroCombatLeaderMessage msg ) {
      var timing = msg.Data.Timing;
      var prefab = msg.Data.Prefab;

      var billboardTransform = msg.From.Character.BillboardTransform;

      var leftPos = GetPivotPositionAt( billboardTransform, prefab["LeftPivot"] );
      var rightPos = GetPivotPositionAt( billboardTransform, prefab["RightPivot"] );

      // The charge effect plays on the attacker and the shot effect on the target, each at its own
      // timing.
      DOVirtualEx.DelayedCallFix( timing["ShockerEffectStartTime"], () => PlayTriggerPrefab( msg.From, prefab["ShockerEffect"] ) );

      DOVirtualEx.DelayedCallFix( timing["ShootStartTime"], () => PlayTriggerPrefab( msg.To, prefab["ShootEffect"] ) );
    }

    [Handler]
    private void OnHandle( ThanosCombatLeaderMessage msg ) {
      var temp = msg.Data.Timing;
      var prefab = msg.Data.Prefab;

      var character = msg.From.Character;
      var billboardTransform = character.BillboardTransform;

      var startPos = GetPivotPositionAt( billboardTransform, prefab["Pivot"] );

      // The fire effect is attached to the attacker's character, and the shoot effect appears on
      // the target.
      DOVirtualEx.DelayedCallFix( temp["EffectStartTime"], () => PlayTriggerPrefab( character, prefab["FireEffect"] ) );

      DOVirtualEx.DelayedCallFix( temp["ShootStartTime"], () => PlayTriggerPrefab( msg.To, prefab["ShootEffect"] ) );
    }

    [Handler]
    private void OnHandle( FireSingleBeamCombatMessage msg ) {
      var prefab = msg.Data.Prefab;

      var position = GetPivotPositionAt( msg.From.Character, prefab["Pivot"] );
      // A single effect is spawned on the attacker and moved from the pivot position to the
      // target.
      System.Action<Vector3, Vector3> spawnAndMove = ( a, b ) =>
       {
         var effect = PlayTriggerPrefab( msg.From, prefab["Effect"] );
         effect.Follow( a, b );
       };

      spawnAndMove( position, msg.TargetPosition );
    }

    [Handler]
    private void OnHandle( WhiplashCombatMessage msg ) {
      var character = msg.From.Character;
      if( character == null ) {
        return;
      }


      // The attacker flashes white, and its figure is briefly swapped to the card's `billboard2`
      // sprite.
      EffectFactory.WhiteBlink( character, "billboard2" );

      var cardname = character.Card.Name;
      var fromImage = character.Figure.Image;

      // The current sprite is captured before the swap so that the delayed callback can restore
      // it.
      var originalSprite = fromImage.sprite;

      {
        var prefabs = msg.Data.Prefab;
        var fromPostion = msg.From.transform.position;
        var toPosition = msg.TargetPosition;
        var angle = CalculateXZPlaneAngle( fromPostion, toPosition );

        // Directions strictly between 40 and 200 degrees give a Y rotation of 180, which turns the
        // effect around. Other directions give 0.
        var isEffectReverse = angle > 40 && angle < 200 ? 180 : 0;

        var quaternaionZ = !Mathf.Approximately( fromPostion.z, toPosition.z ) ? Mathf.Sign( Mathf.Cos( angle ) ) * 90 : 0;

        var effAngle = new Vector3( 0, isEffectReverse, quaternaionZ );

        Debug.Log( effAngle );

        var sprite = AssetBundleManager.LoadCardAsset<Sprite>( cardname, "billboard2" );

        fromImage.sprite = sprite;

        System.Action<TriggerPrefab> prefab = ( pivot ) =>
        {
          var generated = PlayTriggerPrefab( msg.From, pivot );
        };

        prefab( prefabs["LeftPivot"] );
        prefab( prefabs["RightPivot"] );

      }

      // After `ReturnSpriteDelay`, the figure shows its original sprite again.
      DOVirtualEx.DelayedCallFix( msg.Data.Timing["ReturnSpriteDelay"], () => fromImage.sprite = originalSprite );

      return;
    }

    [Handler]
    private void OnHandle( ShockerCombatLeaderMessage msg ) {
      var timing = msg.Data.Timing;
      var prefab = msg.Data.Prefab;

      var billboardTransform = msg.From.Character.BillboardTransform;

      // Pivot positions are sampled when the message arrives, not when the delayed effects start.
      var leftPos = GetPivotPositionAt( billboardTransform, prefab["LeftPivot"] );
      var rightPos = GetPivotPositionAt( billboardTransform, prefab["RightPivot"] );

      // Both side effects are spawned on the target and then travel from their pivot to the target
      // position.
      DOVirtualEx.DelayedCallFix( timing["ShockerEffectStartTime"], () => {
        PlayTriggerPrefab( msg.To, prefab["LeftEffect"] ).Follow( leftPos, msg.TargetPosition );
        PlayTriggerPrefab( msg.To, prefab["RightEffect"] ).Follow( rightPos, msg.TargetPosition );
      } );

      DOVirtualEx.DelayedCallFix( timing["ShootStartTime"], () => PlayTriggerPrefab( msg.From, prefab["ShootEffect"] ) );
    }

    [Handler]
    private void OnHandle( SlashCombatMessage msg ) {
      var prefab = msg.Data.Prefab;
      var generated = PlayTriggerPrefab( msg.From, prefab["Slash"] );

      var effectHelper = generated.GetComponentInChildren<EffectRotationHelper>();
      var from = msg.From.transform.position;
      var to = msg.TargetPosition;

      var angle = effectHelper.CalculateAngle( from, to, effectHelper.GetAxis() );

      // Angles strictly between 80 and 230 leave X at 0, and others flip it by 180. Angles below
      // 170 also set Y to 180. For example, 100 gives (0,180,0), 200 gives (0,0,0) and 30 gives
      // (180,180,0).
      var isEffectReverse = angle < 230 && 80 < angle ? 0 : 180;
      var quaternaionZ = angle < 170 ? 180 : 0;

      effectHelper.transform.localEulerAngles = new Vector3( isEffectReverse, quaternaionZ, 0 );
    }
    [Handler]
    private void OnHandle( ClawCombatMessage msg ) {
      var prefab = msg.Data.Prefab;
      // The claw is drawn on the defender, on its leader or on its slot depending on what the
      // defender is.
      var generated = msg.Defender.IsLeader ? PlayTriggerPrefab( msg.Defender.GetLeader(), prefab["Claw"] ) :
          PlayTriggerPrefab( msg.Defender.GetSlot(), prefab["Claw"] );

      var effectHelper = generated.GetComponent<EffectRotationHelper>();

      // Prefabs without a rotation helper keep their default orientation.
      if( effectHelper == null ) {
        return;
      }

      var from = msg.From.transform.position;
      var to = msg.Defender.GetTargetPosition();

      // The angle mapper returns its input unchanged, so the helper's own calculation is used as
      // is.
      effectHelper.Process( from, to, ( angle ) => {
        return angle;
      } );
    }

    [Handler]
    private void OnHandle( DoctorOctopusCombatMessage msg ) {
      string key;
      // For a leader defender, the key depends on ownership: the player's own leader gets `Left`
      // and the opponent's gets `Right`.
      if( msg.Defender.IsLeader ) {
        key = msg.Defender.PlayerNo == msg.MyPlayerNo ? "Left" : "Right";
      }
      else {
        var from = msg.From.transform.position;
        var target = msg.Defender.GetTargetPosition();
        var angle = CalculateXZPlaneAngle( from, target );

        // For other defenders, angles below 180 mean the target lies toward +X from the attacker,
        // which selects `Right`. A target straight to the side at 90 gives `Right`, and one at 270
        // gives `Left`.
        key = (angle < 180) ? "Right" : "Left";
      }

      PlayTriggerPrefab( msg.From, msg.Data.Prefab[key] );
    }
  }
}
