/*
 * Forwards Unity EventSystems drag and drop callbacks on this GameObject to a receiver. Each
 * interface method hands Dispatch the message object for its kind together with the
 * PointerEventData. DisallowMultipleComponent allows only one such component per GameObject.
 */
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.EventSystems;

using Melvezo;

namespace Melvezo
{
	[AddComponentMenu("SUF/Assistant/DragAssistant")]
	[DisallowMultipleComponent]
	public partial class DragAssistant : UnityAssistantBase,
	IDragHandler, IDropHandler, IBeginDragHandler, IEndDragHandler, IInitializePotentialDragHandler
	{
		#region Message
		public class Dragged : PointerMessageBase
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Dragged() { }
		}

		public class Dropped : PointerMessageBase
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Dropped() { }
		}

		public class BeginDragged : PointerMessageBase
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public BeginDragged() { }
		}

		public class EndDragged : PointerMessageBase
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public EndDragged() { }
		}

		public class InitializePotentialDragged : PointerMessageBase
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public InitializePotentialDragged() { }
		}
		#endregion

		/// <summary>
		/// Creates one message object per callback kind, once for the type, and all DragAssistant
		/// instances share them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static DragAssistant()
		{
			draggedMsg = new Dragged();
			droppedMsg = new Dropped();
			beginDraggedMsg = new BeginDragged();
			endDraggedMsg = new EndDragged();
			initializePotentialDraggedMsg = new InitializePotentialDragged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDrag(PointerEventData data)
		{
			Dispatch(draggedMsg, data);
		}

		/// <summary>
		/// Unity calls this on the object under the pointer where a drag ends, which need not be
		/// the dragged object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDrop(PointerEventData data)
		{
			Dispatch(droppedMsg, data);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnBeginDrag(PointerEventData data)
		{
			Dispatch(beginDraggedMsg, data);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnEndDrag(PointerEventData data)
		{
			Dispatch(endDraggedMsg, data);
		}

		/// <summary>
		/// Unity calls this when a drag handler is found under a pressed pointer, before
		/// OnBeginDrag.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnInitializePotentialDrag(PointerEventData data)
		{
			Dispatch(initializePotentialDraggedMsg, data);
		}
	}
}
