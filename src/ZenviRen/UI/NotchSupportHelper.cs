/*
 * Stretches this RectTransform to fill its parent, using the serialized left, right, top and
 * bottom values as offsets. When cover mode is on and an enabled NotchSupport is among its
 * ancestors, the rect also grows outward by the notch margins scaled by MarginRatio. Refresh runs
 * at Start, and also in edit mode because of ExecuteInEditMode. While covering, a
 * DrivenRectTransformTracker drives every RectTransform property of the rect.
 */
using Melvezo;
using UnityEngine;
namespace ZenviRen.UI
{
	[ExecuteInEditMode]
	public partial class NotchSupportHelper : MonoBehaviour
	{
		[SerializeField] private float left;
		[SerializeField] private float right;
		[SerializeField] private float top;
		[SerializeField] private float bottom;
		[SerializeField] private bool useCover;
		private RectTransform rectTm;
		private RectTransform rectTransform
		{
			get
			{
				if (this.rectTm == null)
				{
					this.rectTm = base.GetComponent<RectTransform>();
				}
				return this.rectTm;
			}
		}

		public void Refresh()
		{
			this.UpdateCoverMode();
		}

		private void UpdateCoverMode()
		{
			if (this.useCover)
			{
				NotchSupport notchSupport = this.rectTransform.GetComponentInParent<NotchSupport>();
				if (notchSupport != null && NotchSupport.Enabled)
				{
					// Releases the earlier drive before registering a new one.
					this.tracker.Clear();
					this.tracker = default(DrivenRectTransformTracker);
					this.tracker.Add(this, this.rectTransform, DrivenTransformProperties.All);
					this.rectTransform.anchorMax = Vector2.one;
					this.rectTransform.anchorMin = Vector2.zero;
					this.rectTransform.anchoredPosition3D = Vector3.zero;
					this.rectTransform.pivot = Vector2.one * 0.5f;
					this.rectTransform.sizeDelta = Vector2.zero;
					// The margin is negated so the bottom-left corner moves outward. For example,
					// MarginBottom 40 at ratio 0.5 with bottom 0 gives offsetMin.y = -20.
					Vector2 notchMargin = -new Vector2(notchSupport.MarginRight, notchSupport.MarginBottom) * notchSupport.MarginRatio;
					Vector2 inset = new Vector2(this.left, this.bottom);
					this.rectTransform.offsetMin = notchMargin + inset;
					notchMargin = new Vector2(notchSupport.MarginLeft, notchSupport.MarginTop) * notchSupport.MarginRatio;
					inset = new Vector2(this.right, this.top);
					this.rectTransform.offsetMax = notchMargin + inset;
					return;
				}
			}
			// Not covering: the drive is released and only the serialized offsets apply.
			this.tracker.Clear();
			this.rectTransform.anchorMax = Vector2.one;
			this.rectTransform.anchorMin = Vector2.zero;
			this.rectTransform.anchoredPosition3D = Vector3.zero;
			this.rectTransform.pivot = Vector2.one * 0.5f;
			this.rectTransform.sizeDelta = Vector2.zero;
			this.rectTransform.offsetMin = new Vector2(this.left, this.bottom);
			this.rectTransform.offsetMax = new Vector2(this.right, this.top);
		}

		[UnityHandler]
		private void Start()
		{
			this.Refresh();
		}

		private DrivenRectTransformTracker tracker;
	}
}
