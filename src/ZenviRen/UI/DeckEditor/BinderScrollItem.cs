/*
 * Fills one binder row: BinderScrollData holds the cards for a row, and BinderScrollItem draws
 * them into its child slots. SetData shows as many slots as the shared slot count, fills them in
 * order and, on higher graphics quality, flips each slot with a small stagger.
 */
namespace ZenviRen.UI.DeckEditor
{
	using DG.Tweening;
	using UnityEngine;
	using System.Collections.Generic;
	using ZenviRen;
	using ZenviRen.DeckEditor;
	using Melvezo;
	using System;

	public class BinderScrollData : IScrollItemData
	{
		public List<CardElement> CardElementList;
	}

	public class BinderScrollItem : ScrollItem
	{
		/// <summary>
		/// Default 3; BinderContainer overwrites it from the screen aspect ratio.
		/// </summary>
		public static int slotCount = 3;

		public List<BinderCardSlot> slotList;
		BinderScrollData data;

		protected override void Awake()
		{
			base.Awake();
			// Slots are kept in the order GetComponentsInChildren returns them, which sets the
			// order cards are placed.
			this.slotList = new List<BinderCardSlot>(this.GetComponentsInChildren<BinderCardSlot>());
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// Only the first slotCount slots are cleared.
			for (int i = 0; i < slotCount; i++)
				this.slotList[i].SetCard(null);
		}

		public override void SetData(IScrollItemData scrollData)
		{
			data = scrollData as BinderScrollData;

			bool isHighQuality = GraphicsConfig.AboveNormalQuality;

			Sequence sequence = DOTween.Sequence();
			for (int i = 0; i < this.slotList.Count; i++)
			{
				// Slots past the slot count are hidden.
				this.slotList[i].SetActive(i < slotCount);

				if (i < data.CardElementList.Count)
				{
					if (isHighQuality == true)
					{
						// Flips are staggered by 0.05 seconds, so the third slot starts at 0.1;
						// the flag is true when the slot already holds the same card data.
						sequence.Insert(i * 0.05f, this.slotList[i].GetFlipFrontsideSequence(this.slotList[i].CardData == data.CardElementList[i].CardData));
					}
					this.slotList[i].SetCard(data.CardElementList[i], isHighQuality);
				}
				else
				{
					if (isHighQuality == true)
						this.slotList[i].GetFlipEmptySequence(true).Play();
					else
						this.slotList[i].SetCard(null);
				}
			}

			if (isHighQuality == true)
				sequence.Play();
		}
	}
}
