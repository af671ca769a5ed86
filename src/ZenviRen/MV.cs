/*
 * Replaces Unity's standalone input module so that a drag begins only once the pointer has moved
 * past pixel thresholds chosen by the dragged object's ScrollRect axes. Once a drag is under way,
 * it cancels the pending press on a different object. It also relays the Assist messages in
 * MVUIMessage, received through [Handler] methods, into matching MVUI messages. Each relay fills
 * one shared static instance, dispatches it through GameSystem with the incoming Filter, then
 * clears its GameObject. MVUIPartBehaviour registers its Dispatcher and itself with GameSystem in
 * Awake and undoes this in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Melvezo;

using ZenviRen;
using ZenviRen.UI;

#pragma warning restore 162

namespace ZenviRen {
    [AddComponentMenu("Event/MV Standalone Input Module")]
    public class MVStandaloneInputModule : StandaloneInputModule
    {
        // x,y: 현재마우스좌표 - 마우스버튼좌표(E), a,b: ScrollRect의 크기에 따라 결정되는 타원체 반지름(E)
        static bool IsOutEllipse(float x, float y, float a, float b)
        {
            // Standard ellipse test; for example x=30, y=0, a=20, b=40 gives 900/400 = 2.25, so
            // the point is outside. Float division by zero does not throw: a zero radius gives
            // infinity (outside) for a nonzero coordinate, and NaN (inside) when the coordinate is
            // also zero.
            return (x * x) / (a * a) + (y * y) / (b * b) >= 1;
        }
        /// <summary>
        /// Pixel thresholds set on the component; they serve as the radii of the ellipse when both
        /// scroll axes are on, and as per-axis limits otherwise.
        /// </summary>
        public int PixelDragThresholdHorizontal;
        public int PixelDragThresholdVertical;

        /// <summary>
        /// An object without a ScrollRect, or a null drag object, is treated as scrolling on both
        /// axes and gets the ellipse test.
        /// </summary>
        bool ShouldStartDrag(GameObject dragObject, Vector2 pressPos, Vector2 currentPos, bool useDragThreshold)
        {
            if (false == useDragThreshold)
            {
                // We don't want to drag when unwanted
                return true;
            }

            bool isHorizonScrollEnabled = true;
            bool isVertiScrollEnabled = true;

            // GameObject scroll comp
            if (null != dragObject)
            {
                // This only logs; GetComponent still returns one of the ScrollRects and its axes
                // are used.
                if (dragObject.GetComponents<ScrollRect>().Length > 1)
                    Debug.LogError("한 오브젝트에 여러개의 ScrollRect가 들어있는 경우는 고려하지 않았으니 수정하세요. by devuser");

                ScrollRect comp = dragObject.GetComponent<ScrollRect>();
                if (comp != null)
                {
                    // scroll dir = 둘 중에 하나라도 true라도 있으면, 둘 다 true 떴을 때 대각선 같은 fuzzy한 방향도 포함이다.
                    isHorizonScrollEnabled = comp.horizontal;
                    isVertiScrollEnabled = comp.vertical;
                }
            }

            // direction of the scroll
            var delta = pressPos - currentPos;
            // Example with horizontal 20 and vertical 10: delta (12, 8) gives 144/400 + 64/100 =
            // 1.0, which is on the boundary and starts the drag.
            if (isHorizonScrollEnabled && isVertiScrollEnabled)
            {
                if (IsOutEllipse(delta.x, delta.y, PixelDragThresholdHorizontal, PixelDragThresholdVertical))
                    return true;
            }
            else
            {
                // With only horizontal scrolling and a threshold of 20, delta (5, 50) does not
                // start a drag, because movement on the other axis is ignored. If neither axis is
                // enabled, this method always returns false while the threshold is in use.
                if (isHorizonScrollEnabled && Mathf.Abs(delta.x) >= PixelDragThresholdHorizontal)
                    return true;

                if (isVertiScrollEnabled && Mathf.Abs(delta.y) >= PixelDragThresholdVertical)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Overrides the base drag step. The begin-drag event is sent once, when the threshold is
        /// first passed, and drag events follow on every frame the pointer moves.
        /// </summary>
        protected override void ProcessDrag(PointerEventData pointerEvent)
        {
            var movingOrDragging = pointerEvent.IsPointerMoving();

            if (movingOrDragging
            && pointerEvent.pointerDrag != null)
            {
                // Checking dragging first keeps begin-drag from firing again on later frames.
                if (!pointerEvent.dragging
                    && ShouldStartDrag(pointerEvent.pointerDrag, pointerEvent.pressPosition, pointerEvent.position, pointerEvent.useDragThreshold))
                {
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
                    pointerEvent.dragging = true;
                }
            }
            // this is for click jittering fix
            if (pointerEvent.dragging && movingOrDragging)
            {
                // When the drag target differs from the pressed object, the pressed object
                // receives pointer-up now. Clearing the press fields and eligibleForClick stops a
                // click from firing on release.
                if (pointerEvent.pointerPress != pointerEvent.pointerDrag)
                {
                    ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);

                    pointerEvent.eligibleForClick = false;
                    pointerEvent.pointerPress = null;
                    pointerEvent.rawPointerPress = null;
                }
                // This also runs on the same frame the drag began, right after begin-drag.
                ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
            }
        }
    }
}
/// <summary>
/// Module that turns Assist messages from UI parts into its own nested MVUI messages, keeping the
/// same filter.
/// </summary>
public class MVUIInputModule : Module
{
    public class MVInputMessageBase : MessageBase
    {
        /// <summary>
        /// The UI object the input happened on; set only during the dispatch.
        /// </summary>
        public GameObject GameObject;
    }

    public class MVUIClick : MVInputMessageBase
    {
    }

    public class MVUIEnter : MVInputMessageBase
    {
    }

    public class MVUIExit : MVInputMessageBase
    {
    }

    public class MVUIHold : MVInputMessageBase
    {
    }

    public class MVUIDrag : MVInputMessageBase
    {
        public Vector2 Delta;
        public Vector2 Origin;
    }

    public class MVUIBeginDrag : MVInputMessageBase
    {
        public Vector2 Origin;
    }

    public class MVUIDrop : MVInputMessageBase
    {
        public Vector2 Position;
    }

    public class MVUIUp : MVInputMessageBase
    {
    }

    public class MVUIDown : MVInputMessageBase
    {
    }

    public const string CARDSPRITE_FILTER = "CardSprite";
    public const string SLOT_FILTER = "Slot";
    public const string DETAIL_FILTER = "DetailCard";
    public const string LEADER_FILTER = "Leader";

    /// <summary>
    /// Each handler below forwards its Assist message to the Dispatch method of the same kind.
    /// </summary>
    [Handler]
    void Handle(ZenviRen.UI.MVUIMessage.AssistDown msg)
    {
        DispatchDown(msg);
    }

    [Handler]
    void Handle(ZenviRen.UI.MVUIMessage.AssistUp msg)
    {
        DispatchUp(msg);
    }

    [Handler]
    void Handle(ZenviRen.UI.MVUIMessage.AssistEnter msg)
    {
        DispatchEnter(msg);
    }

    [Handler]
    void Handle(ZenviRen.UI.MVUIMessage.AssistExit msg)
    {
        DispatchExit(msg);
    }

    [Handler]
    void Handle(ZenviRen.UI.MVUIMessage.AssistDrop msg)
    {
        DispatchDrop(msg);
    }

    [Handler]
    void Handle(ZenviRen.UI.MVUIMessage.AssistDrag msg)
    {
        DispatchDrag(msg);
    }

    [Handler]
    void Handle(ZenviRen.UI.MVUIMessage.AssistBeginDrag msg)
    {
        DispatchBeginDrag(msg);
    }

    [Handler]
    void Handle(ZenviRen.UI.MVUIMessage.AssistHold msg)
    {
        DispatchHold(msg);
    }

    [Handler]
    void Handle(ZenviRen.UI.MVUIMessage.AssistClick msg)
    {
        DispatchClick(msg);
    }

    /// <summary>
    /// One instance per kind is built in the static constructor and reused for every dispatch.
    /// Listeners must read its fields during the call, because GameObject is set to null once
    /// GameSystem.Dispatch returns.
    /// </summary>
    static MVUIClick click;
    static MVUIEnter enter;
    static MVUIExit exit;
    static MVUIHold hold;
    static MVUIBeginDrag beginDrag;
    static MVUIDrag drag;
    static MVUIDrop drop;
    static MVUIUp up;
    static MVUIDown down;

    void DispatchClick(ZenviRen.UI.MVUIMessage.AssistClick msg)
    {
        click.GameObject = msg.GameObject;
        GameSystem.Dispatch(click, msg.Filter);
        click.GameObject = null;
    }

    void DispatchEnter(ZenviRen.UI.MVUIMessage.AssistEnter msg)
    {
        enter.GameObject = msg.GameObject;
        GameSystem.Dispatch(enter, msg.Filter);
        enter.GameObject = null;
    }

    void DispatchHold(ZenviRen.UI.MVUIMessage.AssistHold msg)
    {
        hold.GameObject = msg.GameObject;
        GameSystem.Dispatch(hold, msg.Filter);
        hold.GameObject = null;
    }

    void DispatchDrag(ZenviRen.UI.MVUIMessage.AssistDrag msg)
    {
        drag.GameObject = msg.GameObject;
        // Only GameObject is cleared afterward; Delta and Origin keep the last drag's values until
        // the next drag overwrites them.
        drag.Delta = msg.Delta;
        drag.Origin = msg.Origin;
        GameSystem.Dispatch(drag, msg.Filter);
        drag.GameObject = null;
    }

    void DispatchBeginDrag(ZenviRen.UI.MVUIMessage.AssistBeginDrag msg)
    {
        beginDrag.GameObject = msg.GameObject;
        beginDrag.Origin = msg.Origin;
        GameSystem.Dispatch(beginDrag, msg.Filter);
        beginDrag.GameObject = null;
    }

    void DispatchDrop(ZenviRen.UI.MVUIMessage.AssistDrop msg)
    {
        drop.GameObject = msg.GameObject;
        drop.Position = msg.Position;
        GameSystem.Dispatch(drop, msg.Filter);
        drop.GameObject = null;
    }

    void DispatchExit(ZenviRen.UI.MVUIMessage.AssistExit msg)
    {
        exit.GameObject = msg.GameObject;
        GameSystem.Dispatch(exit, msg.Filter);
        exit.GameObject = null;
    }

    void DispatchUp(ZenviRen.UI.MVUIMessage.AssistUp msg)
    {
        up.GameObject = msg.GameObject;
        GameSystem.Dispatch(up, msg.Filter);
        up.GameObject = null;
    }

    void DispatchDown(ZenviRen.UI.MVUIMessage.AssistDown msg)
    {
        down.GameObject = msg.GameObject;
        GameSystem.Dispatch(down, msg.Filter);
        down.GameObject = null;
    }

    /// <summary>
    /// Builds the shared instances before any Dispatch method can use them.
    /// </summary>
    static MVUIInputModule()
    {
        click = new MVUIInputModule.MVUIClick();
        enter = new MVUIInputModule.MVUIEnter();
        exit = new MVUIInputModule.MVUIExit();
        hold = new MVUIInputModule.MVUIHold();
        beginDrag = new MVUIInputModule.MVUIBeginDrag();
        drag = new MVUIInputModule.MVUIDrag();
        drop = new MVUIInputModule.MVUIDrop();
        up = new MVUIInputModule.MVUIUp();
        down = new MVUIInputModule.MVUIDown();
    }
}
namespace ZenviRen.UI
{
    /// <summary>
    /// Messages sent by UI parts; the module reads their GameObject, payload and Filter, and
    /// re-sends them as MVUI messages.
    /// </summary>
    public class MVUIMessage
    {
        public class MVUIMessageBase : MessageBase
        {
            /// <summary>
            /// The UI object that sent the input.
            /// </summary>
            public GameObject GameObject;
        }

        public class AssistClick : MVUIMessageBase
        {
        }

        public class AssistHold : MVUIMessageBase
        {
        }

        public class AssistBeginDrag : MVUIMessageBase
        {
            public Vector2 Origin;
        }

        public class AssistDrag : MVUIMessageBase
        {
            public Vector2 Delta;
            public Vector2 Origin;
        }

        public class AssistDrop : MVUIMessageBase
        {
            public Vector2 Position;
        }

        public class AssistEnter : MVUIMessageBase
        {
        }

        public class AssistExit : MVUIMessageBase
        {
        }

        public class AssistDown : MVUIMessageBase
        {
        }

        public class AssistUp : MVUIMessageBase
        {
        }
    }
}
namespace ZenviRen {
	/// <summary>
	/// UI component that owns a Dispatcher and joins GameSystem as an object.
	/// </summary>
	public class MVUIPartBehaviour : UIBehaviour, Melvezo.IDispatcherHolder
	{
		public Melvezo.Dispatcher Dispatcher = new Melvezo.Dispatcher();

		protected override void Awake()
		{
			// Method registration runs before GameSystem registration, so the dispatcher has its
			// handlers by the time the object is known to GameSystem.
			Dispatcher.RegisterMethods(this, null, true);
			Melvezo.GameSystem.RegisterObject(this, null);
		}

		protected override void OnDestroy()
		{
			// Unregistering is skipped when GameSystem is no longer initialized, but
			// Dispatcher.Cleanup runs in every case.
			if (Melvezo.GameSystem.IsInitialized)
			{
				Melvezo.GameSystem.UnregisterObject(this, null);
			}
			Dispatcher.Cleanup();
		}

		/// <summary>
		/// The interface property returns the same public Dispatcher field.
		/// </summary>
		Melvezo.Dispatcher Melvezo.IDispatcherHolder.Dispatcher { get { return Dispatcher; } }
	}
}
