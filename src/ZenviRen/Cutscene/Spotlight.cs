/*
 * Dims the screen around a movable, scalable "Target" rect by sizing four dim rects to cover the
 * canvas outside it. Initialize must run before the other methods: it finds the child rects,
 * applies the out-of-focus scale, creates the chore and hides the object. Focus and Hide tween the
 * target's position and scale. Each raises CutsceneController's playing shot count and lowers it
 * when the tween completes. They also start the chore, which resizes the dims for as long as the
 * target's transform keeps changing. QuickHide snaps the target back without animating.
 */
namespace ZenviRen.Cutscene
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using Melvezo;
	using UnityEngine;
	using UnityEngine.Assertions;
	using UnityEngine.UI;
	using DG.Tweening;
	using IxmeZa;

	public partial class Spotlight : MonoBehaviour
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Initialize()
		{
			var scale = Data.DB.CutsceneDataRepository.PresentationData.OutFocusScale;

			spot = transform.FindChildByName<RectTransform>("Target");
			spot.localScale = new Vector3( scale, scale, 1f);
			// ResizeDimRects relies on this index order, one dim per canvas corner.
			dimTransforms[0] = this.transform.FindChildByName<RectTransform>("Bottom-Left Dim");
			dimTransforms[1] = this.transform.FindChildByName<RectTransform>("Left-Top Dim");
			dimTransforms[2] = this.transform.FindChildByName<RectTransform>("Top-Right Dim");
			dimTransforms[3] = this.transform.FindChildByName<RectTransform>("Right-Bottom Dim");
			
			adjustPositionsChore =
				Chore.Create( AdjustPositions);

			gameObject.SetActive(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnDestroy()
		{
			// The chore exists only after Initialize, so it is null if Initialize never ran.
			if( adjustPositionsChore !=null)
			{
				if( adjustPositionsChore.IsExecuting)
				{
					adjustPositionsChore.Cancel();
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator AdjustPositions()
		{
			// hasChanged is cleared before resizing, so any tween movement in the next frame sets
			// it again. The loop ends on the first frame with no movement.
			while( spot.transform.hasChanged)
			{
				spot.transform.hasChanged = false;
				
				ResizeDimRects();
				yield return WaitFor.Update();
			}
		}		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ResizeDimRects()
		{
			var canvas = gameObject.GetComponentInParent<Canvas>();
			var canvasSizeHalf = canvas.GetSize() * 0.5f;

			var corners = new Vector3[4];			
			spot.GetWorldCorners(corners);

			float marginTop=0;
			float marginLeft=0;
			float marginRight=0;
			float marginBottom=0;

			var notchSupport = GetComponentInParent<ZenviRen.UI.NotchSupport>();
			// Margins stay zero unless a NotchSupport parent exists and notch support is enabled.
			// The margins push each outer dim edge past the canvas bounds.
			if( notchSupport != null && ZenviRen.UI.NotchSupport.Enabled)
			{
				marginLeft = notchSupport.MarginLeft;
				marginRight = notchSupport.MarginRight;
				marginTop = notchSupport.MarginTop;
				marginBottom = notchSupport.MarginBottom;
			}
			
			// GetWorldCorners gives bottom-left at index 0 and top-right at index 2. Both are
			// clamped to the canvas, so a spot partly off screen produces zero-size strips instead
			// of negative ones.
			var bl = transform.InverseTransformPoint(corners[0]); bl = Vector3.Max( bl, -canvasSizeHalf);
			var tr = transform.InverseTransformPoint(corners[2]); tr = Vector3.Min( tr, canvasSizeHalf);
			// Example with a canvas half-size of (960,540), bl (-100,-50) and tr (100,50): width
			// 860, dim01Width 200, dim02Width 860, height 490, dim02Height 100, dim12Height 490.
			var width = (bl.x)-(-canvasSizeHalf.x);
			var dim01Width = (tr.x)-(bl.x);
			var dim02Width = (canvasSizeHalf.x)-(tr.x);
			var height = bl.y - (-canvasSizeHalf.y);
			var dim02Height = tr.y - bl.y;
			var dim12Height = (canvasSizeHalf.y)-(tr.y);
	
			// The four rects form a pinwheel with no overlap. In the example, dim0 sits at
			// (-960,-540) with size (860,590), dim1 at (-960,50) with size (1060,490), dim2 at
			// (100,-50) with size (860,590), and dim3 at (-100,-540) with size (1060,490). The
			// arithmetic treats localPosition as each rect's bottom-left corner.
			dimTransforms[0].localPosition = new Vector3( -canvasSizeHalf.x - marginLeft, -canvasSizeHalf.y - marginBottom);
			dimTransforms[0].sizeDelta = new Vector2( width + marginLeft, height + dim02Height + marginBottom);
			
			dimTransforms[1].localPosition = new Vector3( -canvasSizeHalf.x- marginLeft, tr.y);
			dimTransforms[1].sizeDelta = new Vector2( width + dim01Width+ marginLeft, dim12Height + marginTop);
				
			dimTransforms[2].localPosition = new Vector3( tr.x, bl.y);
			dimTransforms[2].sizeDelta = new Vector2( dim02Width+marginRight, dim02Height + dim12Height + marginTop);

			dimTransforms[3].localPosition = new Vector3( bl.x, -canvasSizeHalf.y - marginBottom);
			dimTransforms[3].sizeDelta = new Vector2( dim01Width + dim02Width+marginRight, height + marginBottom);
		}	
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Kill( bool complete = false)
		{
			// Only active tweens are killed and cleared. With complete true, DOTween jumps to the
			// end values and runs OnComplete callbacks.
			if( moveTween!=null && moveTween.IsActive())
			{
				moveTween.Kill(complete);
				moveTween=null;
			}
			if( scaleTween!=null && scaleTween.IsActive())
			{
				scaleTween.Kill(complete);
				scaleTween=null;
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Focus( GameObject target, float scale, Action onComplete = null)
		{
			Vector3 position = target.transform.position;
			// Converts the world position into this transform's local space and drops depth, so
			// the spot moves only in the canvas plane.
			position = (transform.worldToLocalMatrix * new Vector4( position.x, position.y, position.z, 1));
			position.z = 0;

			Focus( position, scale, onComplete);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Focus( Vector3 localPosition, float scale, Action onComplete = null)
		{
			// The matching decrement lives in the scale tween's OnComplete, which runs only when
			// the tween finishes or is killed with complete true.
			CutsceneController.IncreasePlayingShotCount();
			var moveDuration = Data.DB.CutsceneDataRepository.PresentationData.FocusMoveDuration;
			var moveEase = Data.DB.CutsceneDataRepository.PresentationData.FocusMoveEase;
			
			this.gameObject.SetActive(true);
			// Starting the chore lets the dims follow the spot while it moves.
			adjustPositionsChore.Execute();
			
			moveTween = spot.transform.DOLocalMove( localPosition, moveDuration).SetEase( moveEase);
			scaleTween = spot.transform.DOScale( scale, moveDuration).SetEase( moveEase).OnComplete( ()=>
			{
				CutsceneController.DecreasePlayingShotCount();
				if( onComplete!=null)
				{
					onComplete();
				}
			} );
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void QuickHide()
		{
			var scale = Data.DB.CutsceneDataRepository.PresentationData.OutFocusScale;
			spot.transform.localScale = new Vector3( scale, scale, 1f);
			gameObject.SetActive(false);
			// Kill(true) completes any pending Focus tweens so their callbacks still lower the
			// shot count.
			Kill(true);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Hide()
		{
			var hideDuration = Data.DB.CutsceneDataRepository.PresentationData.FocusHideDuration;
			var hideEase = Data.DB.CutsceneDataRepository.PresentationData.FocusHideEase;

			var hideScale = Data.DB.CutsceneDataRepository.PresentationData.OutFocusScale;
			CutsceneController.IncreasePlayingShotCount();
			adjustPositionsChore.Execute();
			
			// The hide tween resizes the dims on every update as well as through the chore. On
			// completion it deactivates the object and lowers the shot count raised above.
			spot.transform.DOScale( new Vector3( hideScale, hideScale, 1f), hideDuration).SetEase(hideEase).OnUpdate( ()=>
			{
				ResizeDimRects();
			}).OnComplete( ()=>
			{
				gameObject.SetActive(false);
				CutsceneController.DecreasePlayingShotCount();
				Kill(true);
			} );
		}
	}
}
