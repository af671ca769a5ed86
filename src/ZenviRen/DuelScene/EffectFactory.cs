/*
 * Plays one-shot duel visual effects by prefab resource path: each public static method forwards
 * to one shared TriggerEffect instance, which spawns the prefab through EffectTool.PlayOnce or
 * DirectorTool.PlayOnce under a target transform or at a world pose. After spawning, most effects
 * adjust the instance: they reset its local position, pick a random variant and facing, raise its
 * SortingGroup order, or swap in the card's art loaded with
 * AssetBundleManager.LoadCardAsset(cardName, key). The Blink helpers all share one routine and
 * differ only in the glow prefab path and the image key. The class keeps no per-call state, so
 * calls can be made in any order.
 */
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using EvtaRel;
using Melvezo;
using DG.Tweening;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
	internal static class EffectFactory
	{
		/// <summary>
		/// One stateless instance serves every call, since TriggerEffect holds no fields.
		/// </summary>
		private static readonly TriggerEffect TRIGGER = new TriggerEffect();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void SimpleHit( Transform to ) => TRIGGER.SimpleHit( to );

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Slash( Transform to ) => TRIGGER.Slash( to );

		/// <summary>
		/// When prefabPath is null or empty, the default cry timeline is used.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Frenzy( Transform to, string cardName, string prefabPath = null ) => TRIGGER.Frenzy( to, cardName, prefabPath );

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Explosion( Vector3 toPosition, Quaternion toRotation ) => TRIGGER.Explosion( toPosition, toRotation );

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void MultipleWeaponShot( Transform target, string prefabPath = null, Action<GameObject> initAction = null ) => TRIGGER.MultipleWeaponShot( target, prefabPath, initAction );

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void MakeBetrayal( Transform target ) => TRIGGER.MakeBetrayal( target );

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void WhiteBlink( Character character ) {
			// A null character is ignored, so callers may pass an empty slot without checking it
			// first.
			if(character == null) {
				return;
			}
			// This overload always uses the "billboard" image key; the overload below lets the
			// caller choose another key for the same white glow.
			TRIGGER.BlinkInternal( character.FigureImageTransform, character.Card.Name, "Prefabs/FX/Fx_Duel_Billboard_StartGlow", "billboard" );
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void WhiteBlink( Character character, string imageAssetName ) {
			if(character == null) {
				return;
			}
			TRIGGER.BlinkInternal( character.FigureImageTransform, character.Card.Name, "Prefabs/FX/Fx_Duel_Billboard_StartGlow", imageAssetName );
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void RedBlink( Character character ) {
			if(character == null) {
				return;
			}
			TRIGGER.BlinkInternal( character.FigureImageTransform, character.Card.Name, "Prefabs/FX/Fx_Duel_Billboard_StartGlow_Red", "billboard" );
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GreenBlink( Character character ) {
			if(character == null) {
				return;
			}
			TRIGGER.BlinkInternal( character.FigureImageTransform, character.Card.Name, "Prefabs/FX/Fx_Duel_Billboard_StartGlow_Green", "billboard" );
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void NavyBlink( Character character ) {
			if(character == null) {
				return;
			}
			TRIGGER.BlinkInternal( character.FigureImageTransform, character.Card.Name, "Prefabs/FX/Fx_Duel_Billboard_StartGlow_Navy", "billboard" );
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void RedBlinkLeader( Leader target ) => TRIGGER.BlinkLeaderInternal( target.FigureImage.transform, target.Name, "Prefabs/FX/FX_Duel_Leader_StartGlow_Red" );

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void WhiteBlinkLeader( Leader target ) => TRIGGER.BlinkLeaderInternal( target.FigureImage.transform, target.Name, "Prefabs/FX/FX_Duel_Leader_StartGlow" );

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void NoiseCharacter( Transform target, string cardName ) => TRIGGER.NoiseCharacter( target, cardName );

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void NotImplemented( Transform target, Action hitAction = null ) => TRIGGER.NotImplemented( target, hitAction );

		private abstract class EffectBase
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			protected EffectBase()
			{
			}
		}

		private class TriggerEffect : EffectBase
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public TriggerEffect()
			{
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void SimpleHit( Transform to )
			{
				var ps = EffectTool.PlayOnce( "Prefabs/FX/Eff_Hit", to );
				// Snaps the effect to the target's origin, whatever offset the prefab has.
				ps.transform.localPosition = Vector3.zero;

				// GetOrAddComponent reuses a SortingGroup the prefab already has; order 1 draws
				// the hit above sorting-order-0 renderers in the same layer.
				ps.gameObject.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void Slash( Transform to )
			{
				// Random.Range with integer bounds excludes the maximum, so the suffix is 1 or 2,
				// giving "...Attack01" or "...Attack02".
				string effectName = "Prefabs/FX/Fx_Duel_VillainsGame_Attack0" + UnityEngine.Random.Range( 1, 3 );

				var timeline = EffectTool.PlayOnce( effectName, to );

				// 랜덤 방향으로 Y축 회전
				var euler = timeline.transform.localEulerAngles;
				// Range(0, 2) yields 0 or 1, so the slash faces 0° or 180° about Y with even odds,
				// while the X and Z angles are kept.
				timeline.transform.localEulerAngles = euler.OverrideY( UnityEngine.Random.Range( 0, 2 ) == 0 ? 0f : 180f );
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void Frenzy( Transform to, string cardName, string prefabPath = null )
			{
				var effectName = prefabPath.IsNullOrEmpty() ? "Prefabs/FX/Fx_Duel_DraxArtherDouglas_Cry" : prefabPath;
				var timeline = DirectorTool.PlayOnce( effectName, to );

				// The timeline prefab must contain a child named "Fx_Image_Mask" with an Image
				// component, or the lines below fail.
				var fxImageMask = timeline.transform.FindChildByName( "Fx_Image_Mask" );
				var image = fxImageMask.GetComponent<Image>();
				// The card's billboard art replaces the mask sprite, so the shared prefab shows
				// whichever card triggered it.
				image.sprite = AssetBundleManager.LoadCardAsset<Sprite>( cardName, "billboard" );
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void Explosion( Vector3 toPosition, Quaternion toRotation )
			{
				var ps = EffectTool.PlayOnce( "Prefabs/FX/Fx_RangedMissile_bullet_hit", toPosition, toRotation );
				ps.gameObject.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void MultipleWeaponShot( Transform target, string prefabPath = null, Action<GameObject> initAction = null )
			{
				// An empty or null prefabPath falls back to the default shot prefab.
				var effectPrefabName = !prefabPath.IsNullOrEmpty() ? prefabPath : "Prefabs/FX/Fx_Punisher_Shot";
				DirectorTool.PlayOnce( effectPrefabName, target, timeline => {
					// The caller's initAction runs first, so the scale reset and detach below
					// override any scale or parent it sets.
					if(initAction != null)
						initAction( timeline );

					// 연출 위치 원점 보정
					timeline.transform.localScale = Vector3.one;
					// Scale is reset while still parented; detaching then keeps the world
					// placement but stops the effect from following the target as it moves.
					timeline.transform.SetParent( null );
					timeline.gameObject.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;
				} );
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void MakeBetrayal( Transform target )
			{
				EffectTool.PlayOnce( "Prefabs/FX/Fx_Duel_ETC_BetrayalStart", target );
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void BlinkInternal( Transform target, string cardName, string effectName, string imageAssetName = "billboard" )
			{
				var director = DirectorTool.PlayOnce( effectName, target );
				// Unlike Frenzy, the Image must be on the director's own GameObject, not on a
				// child.
				var image = director.GetComponent<Image>();
				image.sprite = AssetBundleManager.LoadCardAsset<Sprite>( cardName, imageAssetName );                
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void BlinkLeaderInternal( Transform target, string cardName, string effectName )
			{
				var director = DirectorTool.PlayOnce( effectName, target );
				var image = director.GetComponent<Image>();
				image.sprite = AssetBundleManager.LoadCardAsset<Sprite>( cardName, "character" );
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void NoiseCharacter( Transform target, string cardName )
			{
				var timeline = EffectTool.PlayOnce( "Prefabs/FX/Fx_Duel_Coulson_ChangeNoise", target );

				// The character art is loaded once, before the loop, and shared by every matching
				// particle image.
				var targetImage = AssetBundleManager.LoadCardAsset<Sprite>( cardName, "character" );

				// Each UiParticles material is cloned, even for images that are then skipped, so
				// no instance draws from the prefab's shared material.
				var fxImages = timeline.GetComponentsInChildren<UiParticles.UiParticles>();
				for(int i = 0; i < fxImages.Length; i++) {
					var fxImage = fxImages[i];
					// 먼저 머티리얼을 새로 생성해줌. (중첩 머터리얼 방지)
					fxImage.material = new Material( fxImage.material );
					// Only the child named "Fx_Figure_UnderNoise" gets the character texture; the
					// others keep the prefab's texture on their cloned material.
					if(fxImage.name != "Fx_Figure_UnderNoise")
						continue;
					// The texture is set on materialForRendering, the material the UI actually
					// draws with, which may differ from the one just assigned.
					fxImage.materialForRendering.SetTexture( "_MainTex", targetImage.texture );
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void NotImplemented( Transform target, Action hitAction = null )
			{
				// The callback places the empty effect slightly toward the camera (z = -0.1) with
				// no rotation relative to the target.
				EffectTool.PlayOnce( "Prefabs/FX/FX_Empty", target, true, ps => {
					ps.transform.localPosition = new Vector3( 0f, 0f, -0.1f );
					ps.transform.localRotation = Quaternion.identity;
				}, hitAction );
			}
		}
	}
}
