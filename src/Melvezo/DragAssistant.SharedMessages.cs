/*
 * One static message object per drag event kind, shared by every DragAssistant instance.
 */
namespace Melvezo
{
	public partial class DragAssistant
	{
		static Dragged draggedMsg;
		static Dropped droppedMsg;
		static BeginDragged beginDraggedMsg;
		static EndDragged endDraggedMsg;
		static InitializePotentialDragged initializePotentialDraggedMsg;
	}
}
