/*
 * Relays Unity's transform, canvas and RectTransform change callbacks as messages, with one type
 * per callback and no payload. Each handler passes a shared static instance to Dispatch, so all
 * TransformAssistant components use the same seven message objects and no event allocates.
 * DisallowMultipleComponent keeps one assistant per GameObject, so an object relays each callback
 * through a single component.
 */
using UnityEngine;

namespace Melvezo
{
    [AddComponentMenu("SUF/Assistant/TransformAssistant")]
    [DisallowMultipleComponent]
    public class TransformAssistant : UnityAssistantBase
    {
        //////////////////////////////////////////////////////////////////////////
        #region Message Class
        public class BeforeTransformParentChanged : UIMessageBase { } public static BeforeTransformParentChanged beforeTransformParentChangedMsg = new BeforeTransformParentChanged();
        /// <summary>
        /// These messages carry no fields, so one static instance can be shared by every component;
        /// the message type alone tells receivers which change happened.
        /// </summary>
        public class TransformParentChanged : UIMessageBase { } public static TransformParentChanged transformParentChangedMsg = new TransformParentChanged();
        public class TransformChildrenChanged : UIMessageBase { } public static TransformChildrenChanged transformChildrenChangedMsg = new TransformChildrenChanged();
        public class CanvasGroupChanged : UIMessageBase { } public static CanvasGroupChanged canvasGroupChangedMsg = new CanvasGroupChanged();
        public class CanvasHierarchyChanged : UIMessageBase { } public static CanvasHierarchyChanged canvasHierarchyChangedMsg = new CanvasHierarchyChanged();
        public class RectTransformDimensionsChanged : UIMessageBase { } public static RectTransformDimensionsChanged rectTransformDimensionsChangedMsg = new RectTransformDimensionsChanged();
        public class RectTransformRemoved : UIMessageBase { } public static RectTransformRemoved rectTransformRemovedMsg = new RectTransformRemoved();
        #endregion

        //////////////////////////////////////////////////////////////////////////
        #region Unity Callbacks
        [UnityHandler]
        void OnBeforeTransformParentChanged() { Dispatch(beforeTransformParentChangedMsg); }

        /// <summary>
        /// Unity calls OnBeforeTransformParentChanged before a reparent and this one after it, so
        /// receivers can pair the two messages around the change.
        /// </summary>
        [UnityHandler]
        void OnTransformParentChanged() { Dispatch(transformParentChangedMsg); }

        [UnityHandler]
        void OnTransformChildrenChanged() { Dispatch(transformChildrenChangedMsg); }

        [UnityHandler]
        void OnCanvasGroupChanged() { Dispatch(canvasGroupChangedMsg); }

        [UnityHandler]
        void OnCanvasHierarchyChanged() { Dispatch(canvasHierarchyChangedMsg); }

        /// <summary>
        /// Unity's callback name ends in Change while the relayed message type ends in Changed.
        /// </summary>
        [UnityHandler]
        void OnRectTransformDimensionsChange() { Dispatch(rectTransformDimensionsChangedMsg); }

        [UnityHandler]
        void OnRectTransformRemoved() { Dispatch(rectTransformRemovedMsg); }
        #endregion
    }
}
