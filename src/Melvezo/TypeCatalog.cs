/*
 * Keeps a registry of live objects keyed by type and name, and uses reflection to fill fields and
 * properties marked with InjectionAttribute from it. Register files an object under its concrete
 * type, each base class below object and each interface it implements. It then completes any
 * injections queued while waiting for that object and announces the object through the Dispatcher
 * passed to Initialize. Inject reads a per-type ClassInfo, built on first use, and resolves each
 * member from the registry or from EntitySystem. Members marked PostInject are queued when nothing
 * is found yet. Uninject and Unregister undo these steps, and Cleanup drops all state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
  public class TypeCatalog
  {
    /// <summary>
    /// Reflected data per concrete type, filled by GetOrCreateClassInfo and kept until Cleanup;
    /// Unregister and Uninject only read it.
    /// </summary>
    private Dictionary<Type, ClassInfo> classInfoes = new Dictionary<Type, ClassInfo>();
    /// <summary>
    /// Type, then name, then object. A null name is stored as string.Empty, so an unnamed Register
    /// and an unnamed Find meet on the same slot.
    /// </summary>
    private Dictionary<Type, Dictionary<object, object>> typeMap = new Dictionary<Type, Dictionary<object, object>>();
    private Dictionary<string, Type> typeNameToType = new Dictionary<string, Type>();
    /// <summary>
    /// Queued injections keyed by member type and then by attribute Name; Register looks here only
    /// with the object's concrete type, not its base classes or interfaces.
    /// </summary>
    private Dictionary<Type, Dictionary<object, List<PostInjectEntry>>> typeToPostInjection = new Dictionary<Type, Dictionary<object, List<PostInjectEntry>>>();
    /// <summary>
    /// Queue for attributes that set TypeName, keyed by that string and matched against the
    /// FullName of the type being registered.
    /// </summary>
    private Dictionary<string, Dictionary<object, List<PostInjectEntry>>> typeNameToPostInjection = new Dictionary<string, Dictionary<object, List<PostInjectEntry>>>();

    private Dispatcher dispatcher;

    public class Registered : MessageBase
    {
      public new Type Type;
      public object Name;
      public object Instance;
    }

    public class Unregistered : MessageBase
    {
      public new Type Type;
      public object Name;
      public object Instance;
    }

    /// <summary>
    /// One message object per kind is reused for every notification; after each dispatch Instance
    /// is cleared, while Type and Name keep their last values.
    /// </summary>
    private Registered registeredMsg = new Registered();
    private Unregistered unregisteredMsg = new Unregistered();

    private class InjectionInfo
    {
      public MemberInfo MemberInfo;
      public InjectionAttribute Attribute;
      public PropertyInfo Property;
      public bool IsVirtual;
      public FieldInfo Field;
      public Type MemberType;
      public bool IsEntity;
      public bool IsInterface;
    }

    private class ClassInfo
    {
      public Type Type;
      public Type ParentType;
      public List<Type> Types = new List<Type>();
      public List<Type> Interfaces;
      public List<InjectionInfo> Injections = new List<InjectionInfo>();
    }

    /// <summary>
    /// Must run before any Register or Unregister that adds or removes a concrete-type slot, since
    /// those calls dispatch through this object.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Initialize(Dispatcher dispatcher_)
    {
      this.dispatcher = dispatcher_;
    }

    /// <summary>
    /// Afterwards Find returns null for everything and queued post-injections are gone; Initialize
    /// must be called again before registering, because the dispatcher becomes null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Cleanup()
    {
      typeNameToPostInjection.Clear();
      typeToPostInjection.Clear();
      typeNameToType.Clear();

      typeMap.Clear();
      classInfoes.Clear();
      this.dispatcher = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Register(object obj, object name = null)
    {
      var type = obj.GetType();
      var info = GetOrCreateClassInfo(type);

      // The type becomes reachable by full name even when every slot was already taken, and
      // before PostInject, so members waiting for it by type name find it there.
      typeNameToType.AddOrUpdate(type.FullName, type);

      // Types holds the concrete type first, then each base class up to object. For Foo : Bar
      // implementing IBaz, Register(foo, "x") tries typeMap[Foo]["x"], typeMap[Bar]["x"] and
      // typeMap[IBaz]["x"]. A slot already held keeps its object, but the call still returns true
      // if any other slot was added.
      bool result = false;
      foreach (var t in info.Types)
      {
        var results = AddToTypemap(t, name, obj);
        // Post-injection and the Registered message happen only when the concrete-type slot was
        // newly taken. They run in this order, so waiting members are already set before listeners
        // hear of the object.
        if (results && t == type)
        {
          PostInject(type, name);
          NotifyRegistered(type, name, obj);
        }
        result |= results;
      }

      foreach (var t in info.Interfaces)
      {
        result |= AddToTypemap(t, name, obj);
      }

      return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Unregister(object obj, object name = null)
    {
      var type = obj.GetType();
      var info = classInfoes.GetOrDefault(type);

      if (info == null)
        return false;

      var result = false;
      // A slot is cleared only if it still holds this exact object, so slots taken earlier by
      // another object stay. Queued post-injections and the object's injected members are left as
      // they are.
      foreach (var t in info.Types)
      {
        var results = RemoveFromTypemap(t, name, obj);
        if (results && t == type)
        {
          NotifyUnregistered(type, name, obj);
        }
        result |= results;
      }

      foreach (var t in info.Interfaces)
      {
        result |= RemoveFromTypemap(t, name, obj);
      }

      return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public T Find<T>(object objName = null) where T : class
    {
      // Null both when nothing is registered and when the registered object is not a T.
      return Find(typeof(T), objName) as T;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Find(Type type, object objName = null)
    {
      var names = typeMap.GetOrDefault(type);

      if (names == null)
        return null;

      return names.GetOrDefault(objName ?? string.Empty);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Find(string typeName, object objName = null)
    {
      // Expects the full type name recorded by Register; the mapping disappears once the last
      // object under that type is unregistered.
      var type = typeNameToType.GetOrDefault(typeName);
      if (type == null)
        return null;

      var names = typeMap.GetOrDefault(type);
      if (names == null)
        return null;

      return names.GetOrDefault(objName ?? string.Empty);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Inject(object obj)
    {
      var type = obj.GetType();
      var info = GetOrCreateClassInfo(type);

      // Inherited members come first, then the type's own, and an overriding virtual property
      // replaces its base entry. An exception from one member is logged and the loop continues.
      for (int i = 0; i < info.Injections.Count; ++i)
      {
        var injection = info.Injections[i];
        try
        {
          InjectMember(obj, injection);
        }
        catch (Exception)
        {
          Debug.LogError("TypeCatalog.Inject(): Failed to injection: " + injection.MemberInfo.DumpString());
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Uninject(object obj)
    {
      var type = obj.GetType();
      // Only the existing cache is read, so a type never registered or injected gets an error log
      // and nothing is cleared.
      var info = classInfoes.GetOrDefault(type);

      if (info == null)
      {
        Debug.LogError("TypeCatalog.Uninject(): This object type has never injected: " + obj.GetType());
        return;
      }

      for (int i = 0; i < info.Injections.Count; ++i)
      {
        var injection = info.Injections[i];
        UninjectMember(obj, injection);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ClassInfo GetOrCreateClassInfo(Type t)
    {
      return classInfoes.GetOrDefault(t) ?? CreateClassInfo(t);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ClassInfo CreateClassInfo(Type type)
    {
      // Base classes are built recursively first, stopping at object, so each level is inspected
      // once and shared by its derived types.
      Type baseType = type.BaseType;
      ClassInfo baseInfo = null;
      if (baseType != typeof(object))
        baseInfo = GetOrCreateClassInfo(baseType);
      var classInfo = new ClassInfo();

      classInfo.Type = type;
      classInfo.ParentType = baseType;
      classInfo.Types.Add(type);
      classInfo.Interfaces = type.GetInterfaces().ToList();

      if (baseInfo != null)
      {
        classInfo.Types.AddRange(baseInfo.Types);
        classInfo.Injections.AddRange(baseInfo.Injections);
      }

      InspectMember(classInfo);

      classInfoes.Add(classInfo.Type, classInfo);

      return classInfo;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InspectMember(ClassInfo classInfo)
    {
      // DeclaredOnly keeps this to members written on this type, since inherited injections were
      // copied from the base info; non-public members are included.
      var members = classInfo.Type.GetMembers(
        BindingFlags.NonPublic
        | BindingFlags.Instance
        | BindingFlags.Public
        | BindingFlags.DeclaredOnly
        | BindingFlags.SetField
        | BindingFlags.SetProperty);

      for (int i = 0; i < members.Length; ++i)
      {
        var member = members[i];
        var attr = member.GetAttribute<InjectionAttribute>(false);
        if (attr == null)
          continue;

        var info = new InjectionInfo();
        info.MemberInfo = member;
        info.Attribute = attr;
        info.Property = member as PropertyInfo;
        if (info.Property != null)
          info.IsVirtual = info.Property.IsVirtual();
        info.Field = member as FieldInfo;
        info.MemberType = member.GetFieldOrPropertyType();
        info.IsEntity = info.MemberType.IsSubclassOf(typeof(EntityBase));
        info.IsInterface = info.MemberType.IsInterface;

        AddInjectionInfo(classInfo, info);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddInjectionInfo(ClassInfo classInfo, InjectionInfo info)
    {
      // An override shares its getter's base definition with the property it overrides. With
      // Base.Target virtual and Derived.Target overriding it, both marked, Derived's list drops
      // Base's entry and appends its own at the end.
      if (info.IsVirtual)
      {
        var getMethod = info.Property.GetGetMethod(true);
        for (int i = 0; i < classInfo.Injections.Count; ++i)
        {
          var injection = classInfo.Injections[i];
          if (!injection.IsVirtual)
            continue;
          var injectionGetMethod = injection.Property.GetGetMethod(true);
          if (injectionGetMethod.GetBaseDefinition() != getMethod.GetBaseDefinition())
            continue;
          classInfo.Injections.RemoveAt(i);
          break;
        }
      }

      classInfo.Injections.Add(info);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool AddToTypemap(Type type, object name, object obj)
    {
      var names = typeMap.GetOrDefault(type);
      if (names == null)
      {
        names = new Dictionary<object, object>();
        typeMap.Add(type, names);
      }

      // The first object under a type and name wins; a second one under the same pair makes this
      // return false.
      return names.TryAdd(name ?? string.Empty, obj);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool RemoveFromTypemap(Type type, object name, object obj)
    {
      var names = typeMap.GetOrDefault(type);

      if (names == null)
        return false;

      name = name ?? string.Empty;

      var o = names.GetOrDefault(name);

      if (o != obj)
        return false;

      names.Remove(name);

      // With the last name gone, the full-name mapping goes too, so Find(string) stops resolving
      // the type until it is registered again.
      if (names.Count == 0)
      {
        typeMap.Remove(type);
        typeNameToType.Remove(type.FullName);
      }

      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool InjectMember(object obj, InjectionInfo info)
    {
      object target = null;

      if (info.IsEntity)
        target = InjectFromEntity(info);
      else
      {
        // If TypeName names a type not yet registered, targetType is null and neither the registry
        // nor EntitySystem is tried. Otherwise the registry by attribute Name comes first, then
        // EntitySystem by member type.
        var targetType = FindTargetType(info);
        if (targetType != null)
        {
          target = Find(targetType, info.Attribute.Name);
          if (target == null)
            target = InjectFromEntity(info);
        }
      }

      if (target == null)
      {
        // With nothing found, PostInject queues the member, CanBeNull leaves it unchanged, and any
        // other case logs an error; each path returns false.
        if (info.Attribute.PostInject)
        {
          AddPostInjection(obj, info);
          return false;
        }

        if (info.Attribute.CanBeNull)
          return false;

        Debug.LogError("GameSystem.InjectMember(): Can't find the Type: " + info.MemberInfo.DumpString());
        return false;
      }

      if (info.Field != null)
      {
        info.Field.SetValue(obj, target);
      }
      else if (info.Property != null)
      {
        info.Property.SetValue(obj, target, null);
      }
      else
      {
        Debug.LogError("GameSystem.InjectMember(): FAIL: " + info.MemberInfo.DumpString());
      }

      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private object InjectFromEntity(InjectionInfo info)
    {
      // The unique instance is tried first. Only when there is none and the member may not be null
      // is any instance taken, with a warning when one is found.
      object target = EntitySystem.GetUniqueInstance(info.MemberType);

      if (target == null && !info.Attribute.CanBeNull)
      {
        target = EntitySystem.GetInstance(info.MemberType);
        if (target != null)
          Debug.LogWarning("EntitySystem.Inject(): Multiple Entity: " + info.MemberInfo.DumpString());
      }

      return target;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UninjectMember(object obj, InjectionInfo info)
    {
      if (info.Attribute.PostInject)
      {
        RemovePostInjection(obj, info);
      }

      if (info.Property != null)
      {
        // IModule objects keep their injected values; for them only the post-injection queue is
        // cleaned.
        if (!(obj is IModule))
          info.Property.SetValue(obj, null, null);
      }
      else if (info.Field != null)
      {
        if (!(obj is IModule))
          info.Field.SetValue(obj, null);
      }
      else
      {
        Debug.LogError("GameSystem.Uninject(): FAIL: " + info.MemberInfo.DumpString());
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private Type FindTargetType(InjectionInfo info)
    {
      var attr = info.Attribute;

      // A set TypeName overrides the member's declared type.
      if (!attr.TypeName.IsNullOrEmpty())
        return typeNameToType.GetOrDefault(attr.TypeName);

      return info.MemberType;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void NotifyRegistered(Type type, object name, object obj)
    {
      registeredMsg.Type = type;
      registeredMsg.Name = name;
      registeredMsg.Instance = obj;
      // Clearing Instance keeps the reused message from holding the object after dispatch.
      dispatcher.Dispatch(null, registeredMsg, type.FullName);
      registeredMsg.Instance = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void NotifyUnregistered(Type type, object name, object obj)
    {
      unregisteredMsg.Type = type;
      unregisteredMsg.Name = name;
      unregisteredMsg.Instance = obj;
      dispatcher.Dispatch(null, unregisteredMsg, type.FullName);
      unregisteredMsg.Instance = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddPostInjection(object obj, InjectionInfo info)
    {
      Dictionary<object, List<PostInjectEntry>> nameMap;
      var attr = info.Attribute;

      if (attr.TypeName.IsNullOrEmpty())
      {
        // This key choice must match GetPostInjectionNameMap, which RemovePostInjection uses to
        // find the same list.
        nameMap = typeToPostInjection.GetOrNew(info.MemberType);
      }
      else
      {
        nameMap = typeNameToPostInjection.GetOrNew(attr.TypeName);
      }

      var list = nameMap.GetOrNew(info.Attribute.Name ?? string.Empty);

      var entry = new PostInjectEntry();
      entry.Obj = obj;
      entry.Info = info;
      list.Add(entry);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RemovePostInjection(object obj, InjectionInfo info)
    {
      var nameMap = GetPostInjectionNameMap(info);
      if (nameMap == null)
        return;
      var list = nameMap.GetOrDefault(info.Attribute.Name ?? string.Empty);
      if (list == null)
        return;

      var entry = new PostInjectEntry();
      entry.Obj = obj;
      entry.Info = info;
      // PostInjectEntry is a struct without its own Equals, so Remove matches by field values and
      // removes the first entry with an equal object and the same InjectionInfo.
      list.Remove(entry);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PostInject(Type type, object name)
    {
      name = name ?? string.Empty;
      PostInject(typeToPostInjection.GetOrDefault(type), name);
      PostInject(typeNameToPostInjection.GetOrDefault(type.FullName), name);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PostInject(Dictionary<object, List<PostInjectEntry>> nameMap, object name)
    {
      if (nameMap == null)
        return;

      var list = nameMap.GetOrDefault(name);
      if (list == null)
        return;

      // Entries stay listed after injection, so each later registration under the same type and
      // name sets them again until Uninject removes them.
      for (int i = 0; i < list.Count; ++i)
      {
        var entry = list[i];
        InjectMember(entry.Obj, entry.Info);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private Dictionary<object, List<PostInjectEntry>> GetPostInjectionNameMap(InjectionInfo info)
    {
      var attr = info.Attribute;

      if (!attr.TypeName.IsNullOrEmpty())
      {
        return typeNameToPostInjection.GetOrDefault(attr.TypeName);
      }

      return typeToPostInjection.GetOrDefault(info.MemberType);
    }

    private struct PostInjectEntry
    {
      public object Obj;
      public InjectionInfo Info;
    }
  }
}
