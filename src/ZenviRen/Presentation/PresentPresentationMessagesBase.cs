using System.Collections.Generic;
using EvtaRel;

namespace ZenviRen.Presentation
{
        /// <summary>
        /// Base for messages aimed at a single card.
        /// </summary>
        public class CardIdMessageBase : PresentationMessageBase
	{
	        /// <summary>
		/// 해당 카드id 메시지가 원하는 대상
		/// </summary>
		public int CardID;

		/// <summary>
		/// true일 경우 트리거에 의해서 발동되는 이펙트.
		/// </summary>
		public bool IsByTrigger;
	}

	/// <summary>
	/// Covers several slots of the same player at once.
	/// </summary>
	public class MultipleSlotMessageBase : PlayerMessageBase
	{
		public List<int> SlotIndices;
	}
}
