/*
 * Keeps a per-type registry of live entities so they can be fetched, updated and cleaned up by
 * concrete type, by extra listing types and by their interfaces. Inject and Register build an
 * EntitySheet for the entity's runtime type from its attributes on first use and cache it. They
 * then route the entity to GameSystem injection, the dispatcher and one InstanceList per listed
 * type. Unregister and Uninject need that sheet to exist already. A removal that hits a list
 * during iteration is deferred: a flag is set, and the end of that pass sweeps out every entity
 * whose IsInitialized is false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;




namespace Melvezo {

//------------------------------------------------------------------------------
// Definitions of a sheet
//------------------------------------------------------------------------------

// EntitySheet ------------------------------
public class EntitySystem {
  /// <summary>
  /// Cached description of one concrete entity type, built once by CreateSheet and read on every
  /// Register and Unregister of that type.
  /// </summary>
  class EntitySheet {
    public Type    Type;
    public bool    UseInjection;     // whether use the injection system
    public bool    UseDispatcher;    // whether use the dispatcher system
    public bool    UseListing;       // whether use the listing system
    public Type[]  ListingAsTypes;   // list own instances as the sub-type.
    public List<Type>
                   Interfaces = new List<Type>();       // the listing subjects of this type. for unlisting.
  }

//------------------------------------------------------------------------------
// EntitySystem
//------------------------------------------------------------------------------

// Class member ------------------------------
  static Dictionary<Type, EntitySheet>       entitySheets;
  /// <summary>
  /// Maps an element type to a factory for an empty List of that type; filled by PrepareAOT or
  /// lazily by CreateList.
  /// </summary>
  static Dictionary<Type, Func<IList>>       listCreators;
  /// <summary>
  /// An entity appears in as many of these lists as its sheet names, so the same object can sit
  /// under its concrete type, each ListingAsTypes entry and each effective interface.
  /// </summary>
  static Dictionary<Type, InstanceList>      typeToList;



//------------------------------------------------------------------------------
// Methods
//------------------------------------------------------------------------------
// ---------------------
// static
// ---------------------
[MethodImpl(MethodImplOptions.NoInlining)]
static EntitySystem () {
  entitySheets  = new Dictionary<Type, EntitySheet>();
  listCreators  = new Dictionary<Type, Func<IList>>();
  typeToList    = new Dictionary<Type, InstanceList>();
}

/// <summary>
/// IsIterating is set while an Update, UpdateInterface or BeginIteration/EndIteration pass runs.
/// UnregisteringHappens records that a removal was requested during that pass.
/// </summary>
class InstanceList {
  public IList   List;
  public bool    IsIterating;
  public bool    UnregisteringHappens;
}

[MethodImpl(MethodImplOptions.NoInlining)]
static IList CreateTypedList<T> () {
  return new List<T>();
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static void PrepareAOT<T> () {
  // Registers a creator built from a compile-time generic instantiation, so CreateList for T skips
  // MakeGenericType and constructor reflection. Dictionary.Add throws if T already has a creator,
  // including one cached earlier by CreateList. Call it once per type, before the first list of T
  // is made.
  listCreators.Add(typeof(T), CreateTypedList<T>);
}




// ---------------------
// Injection & Dispatcher & Listing
// ---------------------
[MethodImpl(MethodImplOptions.NoInlining)]
public static void Inject (EntityBase e) {
  Type t     = e.GetType();
  // A type seen here for the first time gets its sheet built now, so the first Inject or Register
  // of a type pays the reflection cost.
  var  sheet = entitySheets.GetOrDefault(t) ?? CreateSheet(t);
  if ( !sheet.UseInjection )
    return;
  GameSystem.Inject(e);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static void Uninject (EntityBase e) {
  var  sheet = entitySheets.GetOrDefault(e.GetType());
  // Unlike Inject, no sheet is created here; an entity whose type was never injected or registered
  // only produces an error log.
  if ( sheet == null ) {
    Debug.LogError("EntitySystem.Unregister(): No such Type: " + e.GetType());
    return;
  }
  if ( !sheet.UseInjection )
    return;
  GameSystem.Uninject(e);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static void Register (EntityBase e) {
  Type t     = e.GetType();
  var  sheet = entitySheets.GetOrDefault(t) ?? CreateSheet(t);

  if ( sheet.UseDispatcher )
    GameSystem.Dispatcher.RegisterMethods(e);

  // Adds go concrete type first, then each ListingAsTypes entry, then each effective interface;
  // Unregister removes them in the reverse order.
  if ( sheet.UseListing ) {
    AddToInstanceList(sheet.Type, e);
    for ( int i=0; i<sheet.ListingAsTypes.Length; ++i ) {
      AddToInstanceList(sheet.ListingAsTypes[i], e);
    }
    for ( int i=0; i<sheet.Interfaces.Count; ++i ) {
      AddToInstanceList(sheet.Interfaces[i], e);
    }
  }
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static void Unregister (EntityBase e) {
  var  t     = e.GetType();
  var  sheet = entitySheets.GetOrDefault(t);
  if ( sheet == null ) {
    Debug.LogError("EntitySystem.Unregister(): No such Type: " + t);
    return;
  }

  if ( sheet.UseListing ) {
    for ( int i=0; i<sheet.Interfaces.Count; ++i ) {
      RemoveFromInstanceList(sheet.Interfaces[i], e);
    }
    for ( int i=0; i<sheet.ListingAsTypes.Length; ++i ) {
      RemoveFromInstanceList(sheet.ListingAsTypes[i], e);
    }
    RemoveFromInstanceList(sheet.Type, e);
  }

  if ( sheet.UseDispatcher )
    GameSystem.Dispatcher.UnregisterMethods(e);
}


// ---------------------
// Get / List
// ---------------------
[MethodImpl(MethodImplOptions.NoInlining)]
public static int GetTotalEntityCount () {
  int total = 0;
  // Sums every list, interface and listing lists included, so an entity counts once per list it
  // sits in: one listed under its type and one interface adds 2.
  foreach ( var pair in typeToList ) {
    total += pair.Value.List.Count;
  }
  return total;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static List<T> GetList<T> () {
  // Returns the live list, not a copy; null means nothing was ever listed under T, while an empty
  // list means all entries were removed.
  var list = typeToList.GetOrDefault(typeof(T));
  if ( list == null )
    return null;
  return list.List as List<T>;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static List<T> GetNewList<T> () {
  var list = typeToList.GetOrDefault(typeof(T));
  if ( list == null )
    return null;
  var li = list.List as List<T>;
  // Copies the current contents, so later registrations and removals do not change the result.
  return new List<T>(li);
}

// [Note]
// Although this method is convenient,
// caution should be paied to the performance cost of type casting in frequently called cases.
[MethodImpl(MethodImplOptions.NoInlining)]
public static T GetInstance<T> () where T : class {
  return GetInstance(typeof(T)) as T;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static object GetInstance (Type t) {
  var list = typeToList.GetOrDefault(t);
  if ( list == null )
    return null;
  if ( list.List.Count == 0 )
    return null;
  // With several entries this returns whichever is first in list order.
  return list.List[0];
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static T GetUniqueInstance<T> () where T : class {
  return GetUniqueInstance(typeof(T)) as T;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static object GetUniqueInstance (Type t) {
  var list = typeToList.GetOrDefault(t);
  if ( list == null )
    return null;
  if ( list.List.Count != 1 ) // 0 or 2+
    return null;
  return list.List[0];
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static TConcrete GetInstance<TConcrete, TListing> () where TConcrete : class {
  var list = typeToList.GetOrDefault(typeof(TListing));
  if ( list == null )
    return null as TConcrete;
  if ( list.List.Count == 0 )
    return null as TConcrete;
  // Scans the TListing list in order and returns the first entry that casts to TConcrete, so a
  // specific implementer can be picked out of a broader listing.
  for ( int i=0; i<list.List.Count; ++i ) {
    object  obj = list.List[i];
    var ret = obj as TConcrete;
    if ( ret != null )
      return ret;
  }
  return null as TConcrete;
}


// ---------------------
// Iteration
// ---------------------

[MethodImpl(MethodImplOptions.NoInlining)]
public static void Update<T> () where T : EntityBase {
  var list = typeToList.GetOrDefault(typeof(T));
  if ( list == null )
    return;
  // A flag still set means an earlier pass never reached its end, for example BeginIteration
  // without EndIteration; this pass is skipped rather than nested.
  if ( list.IsIterating ) {
    Debug.LogError("EntitySystem.Update(): Last iteration terminated abnormally: " + typeof(T).FullName);
    return;
  }
  list.IsIterating = true;

  var li = list.List as List<T>;
  try {
  for ( int i=0; i<li.Count; ++i ) {
    var e = li[i];
    // Entries with IsInitialized false are skipped but stay in place until the sweep.
    if ( e.IsInitialized ) {
      e.Update();
    }
  }
  } finally {
  // The finally block runs the sweep and clears IsIterating even when an Update throws, so the
  // exception propagates but the list is not left locked. Walking backwards, it removes every
  // entity whose IsInitialized is false; an entity still initialized stays listed.
  if ( list.UnregisteringHappens ) {
    for ( int i=li.Count-1; 0<=i; --i ) {
      var e = li[i];
      if ( !e.IsInitialized )
        li.SwitchingRemove(e);
    }
    list.UnregisteringHappens = false;
  }

  list.IsIterating = false;
  }
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static void UpdateInterface<T> () where T : IEntityUpdate {
  var list = typeToList.GetOrDefault(typeof(T));
  if ( list == null )
    return;
  if ( list.IsIterating ) {
    Debug.LogError("EntitySystem.UpdateInterface(): Last iteration terminated abnormally: " + typeof(T).FullName);
    return;
  }
  list.IsIterating = true;

  var li = list.List as List<T>;
  try {
    for ( int i=0; i<li.Count; ++i ) {
      // Every entry is updated here; unlike Update<T> there is no IsInitialized check.
      li[i].Update();
    }
  }
  catch ( Exception ex ) {
    // The exception is logged and swallowed, which ends the loop early: entries after the one that
    // threw are not updated this pass.
    Debug.LogException(ex);
  }

  if ( list.UnregisteringHappens ) {
    for ( int i=li.Count-1; 0<=i; --i ) {
      // Entries are read as EntityBase to check IsInitialized; everything added to these lists
      // comes through AddToInstanceList, which takes EntityBase.
      var e = li[i] as EntityBase;
      if ( !e.IsInitialized )
        li.SwitchingRemove(e);
    }
    list.UnregisteringHappens = false;
  }
  list.IsIterating = false;
}

// use BeginIteration(), EndIteration() pair in case of semi-iteration state.
// (general state except working on the entity)
[MethodImpl(MethodImplOptions.NoInlining)]
public static List<T> BeginIteration<T> () {
  var list = typeToList.GetOrDefault(typeof(T));
  if ( list == null )
    return null;
  // If a previous pass is still open, the error is logged but the list is still returned and the
  // flag stays set, so the matching EndIteration still sweeps and closes it.
  if ( list.IsIterating ) {
    Debug.LogError("EntitySystem.Update(): Last iteration terminated abnormally: " + typeof(T).Name);
    return list.List as List<T>;
  }
  list.IsIterating = true;
  return list.List as List<T>;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static void EndIteration<T> () {
  var list = typeToList.GetOrDefault(typeof(T));
  if ( list == null )
    return;
  // Without a matching BeginIteration this only logs.
  if ( !list.IsIterating ) {
    Debug.LogError("EntitySystem.EndIteration(): BeginIteration() not invoked: " + typeof(T).Name);
    return;
  }

  if ( list.UnregisteringHappens ) {
    var li = list.List as List<T>;
    for ( int i=li.Count-1; 0<=i; --i ) {
      var e = li[i] as EntityBase;
      if ( !e.IsInitialized )
        li.SwitchingRemove(e);
    }
    list.UnregisteringHappens = false;
  }

  list.IsIterating = false;
}


// ---------------------
// Cleanup
// ---------------------
[MethodImpl(MethodImplOptions.NoInlining)]
public static void Cleanup (bool debug=false) {
  EntityBase obj = null;
  // Interface lists are skipped because every entity in them is also in its concrete type's list
  // and is cleaned up from there.
  foreach ( var pair in typeToList ) {
    if ( pair.Key.IsInterface )
      continue;
    obj = null;
    var li = pair.Value.List;
    // Each round cleans the first entry and expects that call to take it out of this list. If the
    // same object is still first next round, it is logged and dropped with RemoveAt. For entries
    // A, B where A.Cleanup leaves A in place, round 2 removes A and round 3 cleans B.
    while ( 0 < li.Count ) {
      var e = li[0] as EntityBase;
      if ( debug )
        Debug.LogError("EntitySystem.Cleanup(): Entity left: " + e.GetType());
      if ( (object)obj == (object)e ) {
        Debug.LogError("EntitySystem.Cleanup(): Invalid Object: " + e.GetType().FullName);
        li.RemoveAt(0);
        continue;
      }
      e.Cleanup();
      obj = e;
    }
  }
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static void Cleanup<T> () {
  var pair = typeToList.GetOrDefault(typeof(T));
  if ( pair == null )
    return;
  var    li    = pair.List;
  // Works from the end of the list and allows up to three cleanups per starting entry: with 4
  // entries it stops after the 13th call, logs, and clears the list.
  int    total = li.Count;
  int    iter  = 0;
  while ( 0 < li.Count ) {
    var e = li[li.Count-1] as EntityBase;
    e.Cleanup();
    iter++;
    if ( total * 3 < iter ) {
      Debug.LogError("EntitySystem.Cleanup(): Maybe infinite loop happens. Entity is increasing. " + typeof(T).FullName);
      li.Clear();
      break;
    }
  }
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static void CleanupExcept (EntityBase exceptedEntity) {
  // Only the type's list must exist; if the entity is not actually listed, nothing is taken out
  // and every entity gets cleaned.
  var pair = typeToList.GetOrDefault(exceptedEntity.GetType());
  if ( pair == null ) {
    Debug.LogError("EntitySystem.CleanupExcept(): No such Type: " + exceptedEntity.GetType());
    return;
  }
  // The kept entity is taken out of every non-interface list holding it so that Cleanup(false)
  // does not reach it, and it is put back afterwards. It stays in its interface lists.
  var removedFrom = new List<IList>();
  foreach ( var p in typeToList ) {
    if ( !p.Key.IsInterface && p.Value.List.Contains(exceptedEntity) ) {
      p.Value.List.SwitchingRemove(exceptedEntity);
      removedFrom.Add(p.Value.List);
    }
  }
  Cleanup(false);
  // Add appends, so the kept entity ends up last in each list it came from.
  for ( int i=0; i<removedFrom.Count; ++i ) {
    removedFrom[i].Add(exceptedEntity);
  }
}


// ---------------------
// Instancelist Management for Search Index
// ---------------------
[MethodImpl(MethodImplOptions.NoInlining)]
static InstanceList CreateList (Type t) {
  // The reflection path builds a List of t through its parameterless constructor and caches that
  // creator, so reflection runs once per element type.
  var  creator = listCreators.GetOrDefault(t);
  if ( creator == null ) {
    Type ltype = typeof(List<>).MakeGenericType(t);
    ConstructorInfo
         ctorInfo = ltype.GetConstructor(TypeEx.ZERO_TYPE_ARRAY);

    var  func = new Func<IList>(() => ctorInfo.Invoke(null) as IList);
    listCreators.Add(t, func);

    creator = func;
  }

  var  l = new InstanceList();
  l.List            = creator();
  typeToList.Add(t, l);
  return l;
}

[MethodImpl(MethodImplOptions.NoInlining)]
static EntitySheet CreateSheet (Type t) {
  var sheet              = new EntitySheet();
  sheet.Type             = t;
  // Without EntitySheetAttribute injection and dispatcher stay off. Without EntityListingAttribute
  // the type is not listed, and the interfaces collected below go unused.
  var attr               = t.GetAttribute<EntitySheetAttribute>();
  if ( attr != null ) {
    sheet.UseInjection   = attr.UseInjection;
    sheet.UseDispatcher  = attr.UseDispatcher;
  }

  var listing            = t.GetAttribute<EntityListingAttribute>();
  if ( listing != null ) {
    sheet.UseListing     = listing.UseListing;
    sheet.ListingAsTypes = listing.ListingAsTypes;
  }

  var interfaces         = t.GetInterfaces();
  for ( int i=0; i<interfaces.Length; ++i ) {
    var interf = interfaces[i];
    if ( IsEffectiveInterface(interf) ) {
      sheet.Interfaces.Add(interf);
    }
  }

  entitySheets.Add(sheet.Type, sheet);
  return sheet;
}

[MethodImpl(MethodImplOptions.NoInlining)]
static bool IsEffectiveInterface (Type interf) {
  // IEntityUpdate and IEntityBase are excluded only on exact match, while the IsAssignableFrom
  // checks also exclude interfaces derived from IDisposableEntityBase or IResettableEntityBase. An
  // interface derived from IEntityUpdate is kept, giving UpdateInterface a list to walk.
  if ( interf == typeof(IEntityUpdate) )
    return false;
  if ( typeof(IDisposableEntityBase).IsAssignableFrom(interf) )
    return false;
  if ( interf == typeof(IEntityBase) )
    return false;
  if ( typeof(IResettableEntityBase).IsAssignableFrom(interf) )
    return false;
  return true;
}

[MethodImpl(MethodImplOptions.NoInlining)]
static void AddToInstanceList (Type regardAsType, EntityBase e) {
  // Lists are created on first use and never removed from typeToList, so later lookups find an
  // empty list instead of null.
  var list = typeToList.GetOrDefault(regardAsType) ?? CreateList(regardAsType);
  list.List.Add(e);
}

[MethodImpl(MethodImplOptions.NoInlining)]
static void RemoveFromInstanceList (Type regardAsType, EntityBase e) {
  var list = typeToList.GetOrDefault(regardAsType);
  if ( list == null ) {
    Debug.LogError("EntitySystem.Unregister(): No such Type: " + regardAsType);
    return;
  }
  // During a pass the entity stays in place and only the flag is set; the sweep at the end of that
  // pass removes it only if its IsInitialized is false by then.
  if ( list.IsIterating ) {
    list.UnregisteringHappens = true;
  } else {
    list.List.SwitchingRemove(e);
  }
}


}
}
