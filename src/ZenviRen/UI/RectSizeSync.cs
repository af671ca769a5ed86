/*
 * Keeps this object's rect the size of a target's rect, plus a margin on each enabled axis.
 * Enabling registers UpdateSize as a dirty-vertices callback on the target's Graphic. If the
 * target has no Graphic, it adds an empty Graphic that takes no raycasts, so the callback still
 * fires. UpdateSize caches the target's last size, resizes only when that size changes, and writes
 * through SetSizeWithCurrentAnchors so the anchors stay as they are.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
	public partial class RectSizeSync : UIBehaviour
	{
		[SerializeField] private GameObject target;
		[SerializeField, LabelText("Horizontal"), OnValueChanged("OnChangedValue", false), HorizontalGroup("horizontal")]
		bool horizontalFit;

		[SerializeField, LabelText("Margin"), OnValueChanged("OnChangedValue", false), HorizontalGroup("horizontal")]
		int horizontalMargin;

		[SerializeField, LabelText("Vertical"), OnValueChanged("OnChangedValue", false), HorizontalGroup("vertical")]
		bool verticalFit;

		[SerializeField, LabelText("Margin"), OnValueChanged("OnChangedValue", false), HorizontalGroup("vertical")]
		int verticalMargin;

		/// <summary>
		/// A Graphic that draws nothing: its mesh is cleared and its color is fully transparent.
		/// Material dirtying is passed on only when the object has a CanvasGroup.
		/// </summary>
		public class RectSizeSyncDirtyTarget : Graphic
		{
			private Color GizmoColor;
			private CanvasGroup canvasGroup;
			public RectSizeSyncDirtyTarget()
			{
				GizmoColor = new Color(0f, 1f, 0f, 0f);
			}
			protected override void Awake()
			{
				base.Awake();
				canvasGroup = GetComponent<CanvasGroup>();
			}

			protected override void OnPopulateMesh(VertexHelper vh)
			{
				vh.Clear();
			}

			public override void SetMaterialDirty()
			{
				if(canvasGroup == null)
				{
					return;	//active확인용
				}
				base.SetMaterialDirty();
			}
		}

		Vector2? targetPrevSize;
		Graphic targetRaycastTarget;
		RectTransform targetRectTransform;
		RectTransform rectTransform;

		protected override void OnEnable()
		{
			Graphic graphic = target.GetComponent<Graphic>();
			if(graphic == null)
			{
				// Kept in targetRaycastTarget so OnDestroy can remove it; on a later enable,
				// GetComponent finds it and the else branch runs.
				targetRaycastTarget = target.AddComponent<RectSizeSyncDirtyTarget>();
				targetRaycastTarget.raycastTarget = false;
				targetRaycastTarget.RegisterDirtyVerticesCallback(UpdateSize);
			}
			else
			{
				graphic.RegisterDirtyVerticesCallback(UpdateSize);
			}
			// Applies the current size at once instead of waiting for the first dirty event.
			UpdateSize();
			base.OnEnable();
		}
		protected override void OnDisable()
		{
			base.OnDisable();

            Graphic graphic = target.GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.UnregisterDirtyVerticesCallback(UpdateSize);
            }
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			if(targetRaycastTarget != null)
			{
				Destroy(targetRaycastTarget);
				targetRaycastTarget = null;
			}
		}

		private void UpdateSize()
		{
			if (target == null)
			{
				return;
			}
			var targetSize = Vector2.zero;
			if (targetRectTransform == null)
			{
				targetRectTransform = target.GetComponent<RectTransform>();
			}
			if (rectTransform == null)
			{
				rectTransform = GetComponent<RectTransform>();
			}
			var rect = targetRectTransform.rect;
			targetSize = rect.size;


			// targetPrevSize starts null, so the first call with a target always goes on. After
			// that, an unchanged target size returns early, even if the margins changed.
			if (targetSize.Equals(targetPrevSize))
			{
				return;
			}
			targetPrevSize = targetSize;

			var size = rectTransform.rect.size;
			if (horizontalFit)
			{
				// For a 120x40 target with horizontal fit and margin 20, the width becomes 140 and
				// the height keeps this rect's current value.
				size.x = targetSize.x + horizontalMargin;
			}
			if (verticalFit)
			{
				size.y = targetSize.y + verticalMargin;
			}
			rectTransform.SetSizeWithCurrentAnchors(size);
		}
	}

}
