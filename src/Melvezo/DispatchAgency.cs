/*
 * Keeps a registry of dispatch agents, one per registered object, indexed by a generated IdKey, by
 * the object itself and, when one is given, by name. Register builds the agent with a per-type
 * ClassInfo cached in classInfoes and adds it to the maps; Unregister removes it and disposes it.
 * Each DispatchTo overload resolves an agent through the matching Find and forwards the message
 * and filter to its Dispatch, returning false when nothing is registered under that key. Cleanup
 * empties all maps and the type cache without calling Dispose on the agents.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo {
public class DispatchAgency
{
    public int Count
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => idToAgent.Count;
    }

    #region Interface
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Initialize()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Cleanup()
    {
        idToAgent.Clear();
        nameToAgent.Clear();
        rawToAgent.Clear();
        classInfoes.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IDispatchAgent Register(object obj, string name = null)
    {
        // Name and object are both checked before anything is added, so a rejected call leaves
        // every map untouched; a null or empty name skips both the name check and the name map.
        if (!name.IsNullOrEmpty()) {
            if (Find(name) != null) {
                Debug.LogError("DispatchAgency.Register(): Name already registered: " + name);
                return null;
            }
        }

        if (Find(obj) != null) {
            Debug.LogError($"DispatchAgency.Register(): Already registered object: {obj.GetType()}");
            return null;
        }

        // The agent gets a fresh id from keyGen and the ClassInfo of the object's runtime type, so
        // objects of one type share one ClassInfo.
        var classInfo = GetClassInfo(obj.GetType());
        var id = keyGen.Generate();
        var agent = new DispatchAgent(obj, id, name, classInfo);
        idToAgent.Add(id, agent);
        rawToAgent.Add(obj, agent);

        if (!name.IsNullOrEmpty()) {
            nameToAgent.Add(name, agent);
        }

        return agent;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Unregister(IDispatchAgent agent)
    {
        if (!agent.IsValid) {
            Debug.LogError("DispatchAgency.Unregister(): Invalid agent.");
            return false;
        }

        // Only a DispatchAgent carries the Name, Id and Raw used to locate its map entries.
        var a = agent as DispatchAgent;
        if (null == a) {
            Debug.LogError($"DispatchAgency.Unregister(): Unknown agent type: {agent.GetType()}");
            return false;
        }

        // All removals run even after one fails; success stays true only if each map held the
        // agent, and Dispose is reached only then.
        var success = true;
        if (!a.Name.IsNullOrEmpty()) {
            success &= nameToAgent.Remove(a.Name);
        }

        success &= idToAgent.Remove(a.Id);
        success &= rawToAgent.Remove(a.Raw);

        if (false == success) {
            Debug.LogError($"DispatchAgency.Unregister(): Not registered: {agent.Raw.GetType()}");
            return false;
        }

        a.Dispose();
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IDispatchAgent Find(IdKey id)
    {
        return idToAgent.GetOrDefault(id);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IDispatchAgent Find(object raw)
    {
        return rawToAgent.GetOrDefault(raw);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IDispatchAgent Find(string name)
    {
        return nameToAgent.GetOrDefault(name);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DispatchTo(IdKey id, MessageBase msg, object filter)
    {
        var agent = Find(id);
        if (null == agent) {
            return false;
        }
        return agent.Dispatch(msg, filter);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DispatchTo(object raw, MessageBase msg, object filter)
    {
        var agent = Find(raw);
        if (null == agent) {
            return false;
        }
        return agent.Dispatch(msg, filter);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DispatchTo(string name, MessageBase msg, object filter)
    {
        var agent = Find(name);
        if (null == agent) {
            return false;
        }
        return agent.Dispatch(msg, filter);
    }
    #endregion


    private Dictionary<IdKey, DispatchAgent> idToAgent = new Dictionary<IdKey, DispatchAgent>();
    private Dictionary<object, DispatchAgent> rawToAgent = new Dictionary<object, DispatchAgent>();
    private Dictionary<string, DispatchAgent> nameToAgent = new Dictionary<string, DispatchAgent>();
    private IdKeyGenerator keyGen = new IdKeyGenerator(0);
    private Dictionary<System.Type, DispatcherRegistry.ClassInfo> classInfoes = new Dictionary<System.Type, DispatcherRegistry.ClassInfo>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private DispatcherRegistry.ClassInfo GetClassInfo(System.Type t)
    {
        // ClassInfo is fetched from DispatcherRegistry once per type and then served from
        // classInfoes until Cleanup clears it.
        var ci = classInfoes.GetOrDefault(t);
        if (null != ci) {
            return ci;
        }

        ci = DispatcherRegistry.GetClassInfo(t);
        classInfoes.Add(t, ci);
        return ci;
    }
}
}
