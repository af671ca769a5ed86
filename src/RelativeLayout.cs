/*
 * Positions, and where both opposite sides are targeted also sizes, this UI rect so its edges or
 * center meet points on other transforms. CalculateWorldPoint turns a normalized point on a
 * target's world corners (or a plain transform's position) into world space, and
 * CalculateLocalPoint maps it into this rect's local space. UpdateRect adds offsets, derives width
 * and height, and shifts localPosition so the chosen edge meets its point. UpdateNow drives the
 * tracker before the rect. UpdateType picks when that runs, and reservedPosition holds the last
 * computed position for Update to re-apply.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof (RectTransform)), AddComponentMenu("UI/Relative Layout"), ExecuteInEditMode,
 DisallowMultipleComponent]
public class RelativeLayout : UIBehaviour, ILayoutSelfController
{
	protected override void OnEnable()
	{
		base.OnEnable();
		this.tracker = default(DrivenRectTransformTracker);
		// This value is a sentinel for "no position reserved", so Update re-applies nothing until
		// UpdateRect has moved the rect.
		this.reservedPosition = Vector3.one * int.MaxValue;
		// Manual mode lays out only when UpdateNow is called from outside.
		if (this.UpdateType == UpdateTypes.Manual)
		{
			return;
		}
		this.UpdateNow();
	}

	protected override void OnDisable()
	{
		// Clearing the tracker releases the driven properties, and the rebuild mark lets
		// surrounding layout recompute without this component.
		this.tracker.Clear();
		LayoutRebuilder.MarkLayoutForRebuild(this.rectTransform);
		this.reservedPosition = Vector3.one * int.MaxValue;
		base.OnDisable();
	}

	[UnityHandler]
	private void Update()
	{
		// Outside play mode, Once behaves like EveryFrame, so edits made in the editor show up
		// straight away.
		if (this.UpdateType == UpdateTypes.EveryFrame || (this.UpdateType == UpdateTypes.Once && !Application.isPlaying))
		{
			this.UpdateNow();
			return;
		}
		// Otherwise (Once in play mode, or Manual), the last position set by UpdateRect is forced
		// back each frame, overriding other writes to localPosition.
		if (this.reservedPosition != Vector3.one * int.MaxValue)
		{
			if (this.rectTransform.localPosition != this.reservedPosition)
			{
				this.rectTransform.localPosition = this.reservedPosition;
			}
		}
	}

	private RectTransform rectTransform
	{
		get
		{
			if (this.rectTransformCache != null)
			{
				return this.rectTransformCache;
			}
			// The cast holds because RequireComponent guarantees a RectTransform.
			return this.rectTransformCache = (RectTransform)this.transform;
		}
	}

	private DrivenRectTransformTracker tracker;

	private RectTransform rectTransformCache;

	public RelativeLayout.UpdateTypes UpdateType;

	public float TopAnchorAlign;

	public float BottomAnchorAlign;

	public float LeftAnchorAlign;

	public float RightAnchorAlign;

	public Transform TopAnchorTarget;

	public Transform BottomAnchorTarget;

	public Transform LeftAnchorTarget;

	public Transform RightAnchorTarget;

	public Transform CenterAnchorTarget;

	/// <summary>
	/// Anchor points are normalized on the target: x runs across its width, y up its height, and
	/// (0,0) is corner 0.
	/// </summary>
	public Vector2 TopAnchorPoint;

	public Vector2 BottomAnchorPoint;

	public Vector2 LeftAnchorPoint;

	public Vector2 RightAnchorPoint;

	public Vector2 CenterAnchorPoint;

	/// <summary>
	/// Offsets are in parent units; UpdateRect divides them by localScale to work in local space.
	/// </summary>
	public float TopAnchorOffset;

	public float BottomAnchorOffset;

	public float LeftAnchorOffset;

	public float RightAnchorOffset;

	public Vector2 CenterAnchorOffset;

	public void SetLayoutHorizontal()
	{
	}

	public void SetLayoutVertical()
	{
	}

	public void UpdateNow()
	{
		// With no targets at all, nothing is driven and the rect is left untouched.
		if (this.TopAnchorTarget == null && this.BottomAnchorTarget == null && this.LeftAnchorTarget == null && this.RightAnchorTarget == null && this.CenterAnchorTarget == null)
		{
			return;
		}
		this.UpdateTracker();
		this.UpdateRect();
	}

	/// <summary>
	/// Corners follow GetWorldCorners order, so a runs along the left edge and b along the top.
	/// Example: corners (0,0), (0,100), (200,100) and point (0.5,1) give (100,100), the top center.
	/// point.z is ignored.
	/// </summary>
	public static Vector3 CalculatePoint(Vector3[] corners, Vector3 point)
	{
		Vector3 a = corners[1] - corners[0];
		Vector3 b = corners[2] - corners[1];
		return corners[0] + a * point.y + b * point.x;
	}

	public static Vector3 CalculateWorldPoint(Transform target, Vector3 point)
	{
		if (target == null)
		{
			return Vector3.zero;
		}
		if (target is RectTransform)
		{
			RectTransform rectTransform = (RectTransform)target;
			// One static buffer is reused by every call to avoid allocating.
			rectTransform.GetWorldCorners(RelativeLayout.cornersTemp);
			return RelativeLayout.CalculatePoint(RelativeLayout.cornersTemp, point);
		}
		// A plain Transform has no rect, so point is ignored and its pivot position is used.
		return target.position;
	}

	private static Vector3[] cornersTemp = new Vector3[4];

	private Vector3 reservedPosition = Vector3.one * int.MaxValue;

	private void UpdateTracker()
	{
		this.tracker.Clear();
		DrivenTransformProperties drivenTransformProperties = DrivenTransformProperties.None;
		drivenTransformProperties |= DrivenTransformProperties.Rotation;
		// Rotation is reset so local axes line up with the parent, which the per-axis math in
		// UpdateRect assumes.
		this.rectTransform.localRotation = Quaternion.identity;
		if (this.TopAnchorTarget || this.BottomAnchorTarget || this.CenterAnchorTarget)
		{
			drivenTransformProperties |= DrivenTransformProperties.AnchoredPositionY;
		}
		if (this.LeftAnchorTarget || this.RightAnchorTarget || this.CenterAnchorTarget)
		{
			drivenTransformProperties |= DrivenTransformProperties.AnchoredPositionX;
		}
		if (this.TopAnchorTarget && this.BottomAnchorTarget)
		{
			drivenTransformProperties |= DrivenTransformProperties.SizeDeltaY;
			drivenTransformProperties |= DrivenTransformProperties.ScaleY;
			// When stretched, scale is pinned to 1 so the computed size is the visible size.
			this.rectTransform.SetLocalScaleY(1f);
		}
		if (this.LeftAnchorTarget && this.RightAnchorTarget)
		{
			drivenTransformProperties |= DrivenTransformProperties.SizeDeltaX;
			drivenTransformProperties |= DrivenTransformProperties.ScaleX;
			this.rectTransform.SetLocalScaleX(1f);
		}
		this.tracker.Add(this, this.rectTransform, drivenTransformProperties);
	}

	private void UpdateRect()
	{
		Vector3 localScale = this.rectTransform.localScale;
		// A zero scale would divide by zero in the offset conversion below.
		if (Mathf.Approximately(localScale.x, 0f) || Mathf.Approximately(localScale.y, 0f))
		{
			return;
		}
		Vector3 leftPoint = this.CalculateLocalPoint(this.LeftAnchorTarget, this.LeftAnchorPoint);
		Vector3 rightPoint = this.CalculateLocalPoint(this.RightAnchorTarget, this.RightAnchorPoint);
		Vector3 topPoint = this.CalculateLocalPoint(this.TopAnchorTarget, this.TopAnchorPoint);
		Vector3 bottomPoint = this.CalculateLocalPoint(this.BottomAnchorTarget, this.BottomAnchorPoint);
		Vector3 centerPoint = this.CalculateLocalPoint(this.CenterAnchorTarget, this.CenterAnchorPoint);
		if (this.LeftAnchorTarget)
		{
			leftPoint.x += this.LeftAnchorOffset / localScale.x;
		}
		if (this.RightAnchorTarget)
		{
			rightPoint.x += this.RightAnchorOffset / localScale.x;
		}
		if (this.TopAnchorTarget)
		{
			topPoint.y += this.TopAnchorOffset / localScale.y;
		}
		if (this.BottomAnchorTarget)
		{
			bottomPoint.y += this.BottomAnchorOffset / localScale.y;
		}
		if (this.CenterAnchorTarget)
		{
			centerPoint.x += this.CenterAnchorOffset.x / localScale.x;
			centerPoint.y += this.CenterAnchorOffset.y / localScale.y;
		}
		Vector2 size = this.rectTransform.rect.size;
		bool resized = false;
		if (this.LeftAnchorTarget && this.RightAnchorTarget)
		{
			// Example: leftPoint.x -50 and rightPoint.x 70 give width 120.
			float width = rightPoint.x - leftPoint.x;
			if (!Mathf.Approximately(size.x, width))
			{
				size.x = width;
				resized = true;
			}
		}
		if (this.TopAnchorTarget && this.BottomAnchorTarget)
		{
			float height = topPoint.y - bottomPoint.y;
			if (!Mathf.Approximately(size.y, height))
			{
				size.y = height;
				resized = true;
			}
		}
		// Bounds around the pivot for the new size: 120×40 with pivot (0.5,0.5) gives min
		// (-60,-20) and max (60,20).
		Vector2 rectMin = -Vector2.Scale(size, this.rectTransform.pivot);
		Vector2 rectMax = rectMin + size;
		Vector3 correction = Vector3.zero;
		// Left beats right and bottom beats top; center applies only when neither edge of that
		// axis is targeted. Example: leftPoint.x -50 minus rectMin.x -60 gives a correction of 10.
		if (this.LeftAnchorTarget)
		{
			correction.x = leftPoint.x - rectMin.x;
		}
		else if (this.RightAnchorTarget)
		{
			correction.x = rightPoint.x - rectMax.x;
		}
		else if (this.CenterAnchorTarget)
		{
			correction.x = centerPoint.x - (rectMin.x + rectMax.x) * 0.5f;
		}
		if (this.BottomAnchorTarget)
		{
			correction.y = bottomPoint.y - rectMin.y;
		}
		else if (this.TopAnchorTarget)
		{
			correction.y = topPoint.y - rectMax.y;
		}
		else if (this.CenterAnchorTarget)
		{
			correction.y = centerPoint.y - (rectMin.y + rectMax.y) * 0.5f;
		}
		bool moved = !Vector3ExtMethod.Approximately(correction, Vector3.zero);
		if (moved)
		{
			// The correction is in local units, so it is scaled back into parent units before it
			// is added; at scale 2, a 10-unit offset became 5 locally and returns to 10 here.
			correction.Scale(localScale);
			this.rectTransform.localPosition = this.rectTransform.localPosition + correction;
			this.reservedPosition = this.rectTransform.localPosition;
		}
		if (resized)
		{
			// Resizing keeps the pivot fixed, which matches rectMin computed from the new size, so
			// the aligned edge stays put.
			this.rectTransform.SetSizeWithCurrentAnchors(size);
		}
		// Change notification is skipped when neither position nor size changed.
		if (!moved && !resized)
		{
			return;
		}
		this.rectTransform.DispatchChanged();
	}

	private Vector3 CalculateLocalPoint(Transform target, Vector3 point)
	{
		Vector3 position = RelativeLayout.CalculateWorldPoint(target, point);
		return this.rectTransform.InverseTransformPoint(position);
	}

	public enum UpdateTypes
	{
		Once,
		EveryFrame,
		Manual
	}
}
