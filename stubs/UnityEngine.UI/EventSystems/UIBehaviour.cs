// Stand-in for UnityEngine.EventSystems.UIBehaviour: the MonoBehaviour base of every UI component.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        [System.NonSerialized] bool destroyed;

        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        /// <summary>
        /// Unity's IsDestroyed only tests this == null, but this flag makes it true as soon as
        /// OnDestroy runs.
        /// </summary>
        protected virtual void OnDestroy() { destroyed = true; }

        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => destroyed || this == null;

        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnBeforeTransformParentChanged() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnDidApplyAnimationProperties() { }
        protected virtual void OnCanvasGroupChanged() { }
        protected virtual void OnCanvasHierarchyChanged() { }
    }
}
