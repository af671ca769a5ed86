/*
 * Relays transform changes to subscribers: each instance invokes its serialized event when its
 * transform moves or its rect is resized. A static map from Transform to combined delegates lets
 * other code trigger that event by transform alone. In play mode, enabling registers the instance
 * in the map and disabling removes it; in edit mode, enabling dispatches once instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Melvezo;

[ExecuteInEditMode]
public class TransformAssistant : UIBehaviour 
{
    public static void DispatchChanged(Transform transform) 
    {
		// A key whose delegate became null after every listener was removed still returns early
		// without a warning, which is why the call is null-conditional.
		if (listeners.ContainsKey(transform)) 
		{
			var action = listeners[transform];
			action?.Invoke();
			return;
		}
		
        Debug.LogWarning("There are no listener for " + transform.name, transform);
    }
    [Serializable] 
    public class RectTransformChangedEvent : UnityEngine.Events.UnityEvent<Transform> 
    {
    }

    /// <summary>
    /// Guards against re-entry when a subscriber's handler causes another dispatch on this same
    /// instance.
    /// </summary>
    bool isDispatching = false;
	
    [SerializeField] private RectTransformChangedEvent transformChanged = new RectTransformChangedEvent();
    public RectTransformChangedEvent TransformChanged { get => transformChanged; }
    
    protected override void OnEnable() {
        base.OnEnable();
		
		if (Application.isPlaying == true)
		{
			AddListener(transform, this.DispatchChanged);
			return;
		}
        DispatchChanged();
    }

    protected override void OnDisable() {
        base.OnDisable();
        RemoveListener(transform, this.DispatchChanged);
    }
	
    [UnityHandler]
    private void LateUpdate()
    {
	    // DispatchChanged clears hasChanged, so a moved transform dispatches from here at most
	    // once per frame.
	    if (transform.hasChanged == true)
	    {
		    DispatchChanged();	
	    }
    }
	
    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        DispatchChanged();
    }

    public static void AddListener(Transform target, Action action)
    {
		if (listeners.ContainsKey(target) == false) 
		{
			listeners.Add(target, action);
			return;
		}
		
		// Combine appends the action, so one transform can fan out to several callbacks, invoked
		// in registration order.
		listeners[target] = (Action) Delegate.Combine(listeners[target], action);
    }

    public static void RemoveListener(Transform target, Action action)
    {
		if (listeners.ContainsKey(target) == false) return;
		// Remove yields null once the last action is gone, but the key stays in the map.
		listeners[target] = (Action) Delegate.Remove(listeners[target], action);
    }
	
	private static Dictionary<Transform, Action> listeners = new Dictionary<Transform, Action>();
	
    private void DispatchChanged() 
    {
		if (isDispatching) 
		{
            Debug.LogWarning("Already dispatching... Infinite loop?");
            return;
        }

		isDispatching = true;

        TransformChanged.Invoke(transform);
		// Cleared after the handlers run, so transform changes they make during the event do not
		// trigger another dispatch in LateUpdate.
		transform.hasChanged = false;
		
		isDispatching = false;
    }
}

public static class TransformAssistantEx
{
    /// <summary>
    /// Extension form, so any Transform can be dispatched with transform.DispatchChanged().
    /// </summary>
    public static void DispatchChanged(this Transform transform)
    {
        TransformAssistant.DispatchChanged(transform);
    }
}
