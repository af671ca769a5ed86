/*
 * Keeps weak references to handler-carrying objects, grouped by a filter object, and forwards them
 * to Melvezo.GameSystem for registration. Handlers is a static front over one shared
 * EventHandlerHelper. An object added while its filter group is registered is registered at once;
 * objects added earlier are registered when Register runs for that filter, and Unregister reverses
 * it. Calls reach GameSystem only while GameSystem.IsInitialized is true.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using IxmeZa;

namespace ZenviRen.Presentation
{
    internal class EventHandlerHelper
    {
        /// <summary>
        /// State for one filter: whether it is registered, and the objects added under it, held
        /// weakly so they can be collected without being removed first.
        /// </summary>
        private class Value
        {
            public bool                   Registered;
            public readonly List<WeakReference> Objects = new List<WeakReference>();
        }
        
        // The dictionary needs a nonnull key.
        private static object                 nullObj         = new object();
        private        Dictionary<object,Value> filteredHandlers = new Dictionary<object, Value>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetKey(object obj)
        {
            // Null maps to the nullObj sentinel, so Add(x) and Add(x, null) share one group.
            if (obj == null)
                return nullObj;
            
            else
                return obj;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Value GetValue(object overrideFilter)
        {
            var key = GetKey(overrideFilter);
            
            // A group is created on first lookup, even from Remove or Unregister on an unknown
            // filter; ClearUnused later drops it if it is unregistered and empty.
            if (!filteredHandlers.ContainsKey(key))
                filteredHandlers.Add(key, new Value());
            
            return filteredHandlers[key];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsValid(WeakReference weakRef)
        {
            if (weakRef.IsAlive)
            {
                // A Unity object can still be alive as a managed object after being destroyed, so
                // IsDestroyed also decides validity here.
                if (weakRef.Target is UnityEngine.Object)
                {
                    var obj = weakRef.Target as UnityEngine.Object;
                    return !obj.IsDestroyed();
                }
                else
                    return weakRef.IsAlive;
            }
            else
                return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddObjectHasHandler<T>(T objHasHandler, object overrideFilter = null) where T : class
        {
            var filteredData = GetValue(overrideFilter);
            
            // Duplicates are not checked: adding the same object twice stores two references, and
            // Remove drops both because RemoveAll matches every reference to it.
            filteredData.Objects.Add(new WeakReference(objHasHandler));
            
            if(filteredData.Registered && Melvezo.GameSystem.IsInitialized)
                Melvezo.GameSystem.RegisterObject(objHasHandler, overrideFilter);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveObjectHasHandler<T>(T objHasHandler, object overrideFilter = null) where T : class
        {
            var filteredData = GetValue(overrideFilter);

            // The object is unregistered before its reference is dropped from the group.
            if(filteredData.Registered && Melvezo.GameSystem.IsInitialized)
                Melvezo.GameSystem.UnregisterObject(objHasHandler, overrideFilter);
            
            filteredData.Objects.RemoveAll(weakRef => weakRef.Target == (object)objHasHandler);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearUnused()
        {
            // Keys are collected first because removing from a dictionary while enumerating it
            // throws.
            List<object> invalidKeys = new List<object>(); 
            foreach (var pair in filteredHandlers)
            {
                pair.Value.Objects.RemoveAll(weakRef => !IsValid(weakRef));
                
                // Registered groups are kept even when empty, so later Adds under that filter
                // still register at once.
                if(!pair.Value.Registered && pair.Value.Objects.Count == 0)
                    invalidKeys.Add(pair.Key);
            }

            foreach (var invalidKey in invalidKeys)
                filteredHandlers.Remove(invalidKey);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterToGameSystem(object overrideFilter = null)
        {
            // GameSystem still receives the caller's original filter, which may be null, not the
            // sentinel key.
            var registeringData = GetValue(GetKey(overrideFilter));
            registeringData.Registered = true;
            
            foreach (WeakReference weakRef in registeringData.Objects)
            {
                if(IsValid(weakRef) && Melvezo.GameSystem.IsInitialized)
                    Melvezo.GameSystem.RegisterObject(weakRef.Target, overrideFilter);
            }
            
            // Dead or destroyed entries are pruned after registering, so the list only keeps live
            // objects.
            registeringData.Objects.RemoveAll(weakRef => !IsValid(weakRef));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnregisterFromGameSystem(object overrideFilter = null)
        {
            var data = GetValue(GetKey(overrideFilter));

            // An unregistered group has nothing to undo; only pruning happens.
            if (!data.Registered)
            {
                ClearUnused();
                return;
            }
            
            data.Registered = false;

            foreach (WeakReference weakRef in data.Objects)
            {
                // Only IsAlive is checked here, so a destroyed Unity object that is still in
                // memory is passed to UnregisterObject.
                if (!weakRef.IsAlive)
                    continue;
                
                if (Melvezo.GameSystem.IsInitialized)
                    Melvezo.GameSystem.UnregisterObject(weakRef.Target, overrideFilter);
            }
            // Runs after the flag is cleared, so this group is removed if it is now empty.
            ClearUnused();
        }
    }

    public static class Handlers
    {
        /// <summary>
        /// One process-wide helper, so every caller shares the same groups.
        /// </summary>
        private static readonly EventHandlerHelper HELPER = new EventHandlerHelper();
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Add<T>(T obj, object overrideFilter = null) where T : class
        {
            HELPER.AddObjectHasHandler(obj, overrideFilter);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Remove<T>(T obj, object overrideFilter = null) where T : class
        {
            HELPER.RemoveObjectHasHandler(obj, overrideFilter);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Register(object overrideFilter = null)
        {
            HELPER.RegisterToGameSystem(overrideFilter);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Unregister(object overrideFilter = null)
        {
            HELPER.UnregisterFromGameSystem(overrideFilter);
        }
    }
}
