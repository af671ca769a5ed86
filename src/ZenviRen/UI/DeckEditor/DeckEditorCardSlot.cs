/*
 * Manages one deck-editor card slot, which shows either a card or nothing. Either SetCard overload
 * records the card's data, switches the state selector by the state's enum name and redraws the
 * card view. Passing a null element clears the slot through ResetCard instead. Subclasses supply
 * the slot type and may extend how a slot is set or cleared. The flip sequences are returned
 * without being played, the scale tweens play at once, and a click on a filled slot opens a detail
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using DG.Tweening;

using EvtaRel.Data;
using ZenviRen;
using ZenviRen.Sound;
using ZenviRen.DeckEditor;
using ZenviRen.UI.Modal;
using ZenviRen.UI;

namespace ZenviRen.UI.DeckEditor
{

	public abstract class DeckEditorCardSlot : MVUIPartBehaviour
	{
		public enum SlotType
		{
			Binder,
			Deck,
		}

		public enum SlotState
		{
			Empty,
			Card,
		}

		[SceneObject("./")]
		private StatusSelector	slotStateSelector	= null;
		[SceneObject("./Card")]
		private Button			cardButton			= null;

		[SceneObject("./Card/CARD_RT")]
		protected CardViewImage	cardView			= null;

		protected CardElement	cardElement			= null;	/* 카드이미지버튼누를때 쓰는 정보 */
		private int				cardindex;					/* Deck에 표시되는 카드 인덱스 CardList.json 인덱스*/
		private CardData		cardData			= null;	/* 카드 정보 */
		private int				level;						/* 카드 레벨 */
		private bool			dragable;					/* 드래그 가능 상태*/
		private SlotState		state				= global::ZenviRen.UI.DeckEditor.DeckEditorCardSlot.SlotState.Empty;

		public abstract SlotType	Type				{ get; }
		/// <summary>
		/// Position among the parent's children, so reordering the hierarchy changes it.
		/// </summary>
		public int					SlotIndex			{ get { return transform.GetSiblingIndex(); } }
		public int					CardIndex			{ get { return cardindex; } }
		public CardData				CardData			{ get { return cardData; } }
		public int					Level				{ get { return level; } }
		public SlotState			State				{ get { return state; } }

		public bool					Dragable
		{
			// True only while the flag is set and a card fills the slot. The setter stores the
			// flag even on an empty slot and greys the view whenever the flag is false.
			get { return dragable && (state == SlotState.Card); }
			set
			{
				dragable = value;
				cardView.IsGrayscale = !dragable;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			cardButton.onClick.AddListener(OnCardClick);
		}

		public virtual void SetCard(CardElement element)
		{
			if (element != null)
			{
				cardElement				= element;
				state					= SlotState.Card;
				// The selector receives the enum name, so renaming Empty or Card changes the key
				// it gets.
				slotStateSelector.Set(state.ToString());
			}
			else
			{
				ResetCard();
				return;
			}

			cardindex					= element.Index;
			cardData					= element.CardData;
			level						= element.Level;

			cardView.SetActive(true);
			// Clears any rotation left on the view before it is redrawn.
			cardView.transform.eulerAngles	= Vector3.zero;
			cardView.Set(cardData, level, 0);

			if (cardView.GetComponent<ShowDetailCardPointerHandler>() != null)
			{
				cardView.GetComponent<ShowDetailCardPointerHandler>().enabled = false;
			}            
		}

		/// <summary>
		/// A card info carries no element or index: the slot keeps no element, so a click opens no
		/// details, and cardindex keeps its previous value.
		/// </summary>
		public void SetCard(EvtaRel.CardInfo cardInfo, CardData cardData)
		{			
			state = SlotState.Card;
			slotStateSelector.Set(state.ToString());

			cardElement					= null;
			this.cardData				= cardData;
			level						= cardInfo.Level;
												
			cardView.SetActive(true);
			cardView.transform.eulerAngles	= Vector3.zero;
			cardView.Set(cardData, cardInfo.Level, 0);
		}

		protected virtual void ResetCard()
		{
			state					= SlotState.Empty;
			slotStateSelector.Set(state.ToString());

			cardElement				= null;
			// -1 marks the slot as empty, so OnCardClick ignores clicks. The card view itself
			// stays active.
			cardindex				= -1;
			cardData				= null;
			level					= -1;
		}

		public virtual Sequence GetFlipFrontsideSequence(bool isImmediatley = false)
		{
			// Returns the sequence unplayed, and the caller decides when to run it.
			return cardView.GetCardAnimation().GetFlipFrontsideSequence(isImmediatley);
		}

		public virtual Sequence GetFlipBacksideSequence(bool isImmediatley = false)
		{
			return cardView.GetCardAnimation().GetFlipBacksideSequence(isImmediatley);
		}

		public virtual Sequence GetFlipEmptySequence(bool isImmediatley = false)
		{
			return cardView.GetCardAnimation().GetFlipEmptySequence(isImmediatley);
		}

		public void PlayCardScaleUp(float delay)
		{
			Sequence sequence = DOTween.Sequence();
			// Inserting at time delay in a fresh sequence starts the scale-up after that many
			// seconds. For example, a delay of 0.2 waits 0.2 s.
			sequence.Insert(delay, cardView.GetCardAnimation().GetScaleUpSequence());
			sequence.Play();
		}

		public void PlayCardScaleDown()
		{
			Sequence sequence = DOTween.Sequence();

			sequence.Append(cardView.GetCardAnimation().GetScaleDownSequence());
			sequence.Play();
		}

		private void OnCardClick()
		{
			// A cleared slot opens no popup and plays no sound.
			if (cardindex == -1)
				return;
			
			var openCardDetailPopup = new ModalModule.OpenDeckEditorDetailCardPopup();
			openCardDetailPopup.CardElement = cardElement;
			// The popup uses the slot's world position as its starting point.
			openCardDetailPopup.StartPosition = transform.position;
			openCardDetailPopup.Dispatch(null);

			SoundModule.PlayUISound(UISound.Click, cardButton.gameObject);
		}
	}

}
