/*
 * Opens a reward info popup when a reward slot is clicked, anchored at the slot's screen position.
 * Only the Money and Exp product types respond; a null or any other type does nothing.
 */
using ZenviRen.UI.Modal;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI.UIPointerHandler
{
	public class ShowRewardInfoPointerHandler : UIBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IPointerClickHandler
	{
		[SerializeField]
		private bool interactable = true;

		private RewardSlot_V2 rewardSlot;

		protected override void OnEnable()
		{
			base.OnEnable();
			rewardSlot = GetComponent<RewardSlot_V2>();
			// interactable goes true on every enable, whatever the inspector set, and false on
			// disable.
			interactable = true;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			interactable = false;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
		}

		public void OnPointerUp(PointerEventData eventData)
		{
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!interactable)
			{
				return;
			}
			// The type is read at click time, so the switch always uses the slot's current
			// contents.
			string productType = rewardSlot.ProductType;
			if (productType == null)
			{
				return;
			}
			switch (productType)
			{
			case "Money":
				// For Money the popup takes the slot's product name.
				new ModalModule.OpenRewardInfoPopup
				{
					RewardName = rewardSlot.ProductName,
					Position = Camera.main.WorldToScreenPoint(base.transform.position)
				}.Dispatch();
				break;
			case "Exp":
				// For Exp the popup always gets the fixed name "Exp", whatever the slot's product
				// name is.
				new ModalModule.OpenRewardInfoPopup
				{
					RewardName = "Exp",
					Position = Camera.main.WorldToScreenPoint(base.transform.position)
				}.Dispatch();
				break;
			}
		}
	}
}
