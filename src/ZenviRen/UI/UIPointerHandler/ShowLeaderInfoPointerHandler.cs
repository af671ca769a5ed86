/*
 * Opens a leader info popup when a face-up leader card view is clicked. It finds the leader data
 * by the card's name and places the popup at the card's screen position. The down and up handlers
 * do nothing.
 */
using ZenviRen.Data;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using EvtaRel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI.UIPointerHandler
{
	using static ZenviRen.Data.DB;
	public class ShowLeaderInfoPointerHandler : UIBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IPointerClickHandler
	{
		[SerializeField]
		private bool interactable = true;

		private CardViewLeaderCompactLayout cardView;

		protected override void OnEnable()
		{
			base.OnEnable();
			// The card view is fetched again on each enable. interactable is reset to true here,
			// which overrides the serialized value, and set false on disable.
			cardView = GetComponent<CardViewLeaderCompactLayout>();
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
			// Face-down cards and disabled handlers ignore clicks.
			if (interactable && !cardView.IsBackSide)
			{
				SoundModule.PlayUISound(UISound.Click, base.gameObject);
				CardInfo cardInfo = cardView.GetCardInfo();
				string cardName = cardInfo.CardName;
				LeaderData leaderData = LeaderDataRepository.Find(cardName);
				new ModalModule.OpenLeaderInfoPopup
				{
					// The card's world position is projected through Camera.main, so the popup
					// opens over the card.
					LeaderData = leaderData,
					Position = Camera.main.WorldToScreenPoint(base.transform.position)
				}.Dispatch();
			}
		}
	}
}
