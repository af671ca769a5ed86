/*
 * Fills an object's fields and properties, or a type's static ones, by reflection. The members are
 * picked out by GameObject, SceneObject and Asset attributes. Each member is filled in one of
 * three ways: with a GameObject created from a path, with an object found in the scene, or with a
 * resource loaded through Resources. The attribute scan for each type is done once and cached, and
 * a type's cached info starts from copies of its base type's lists. Within one Inject call,
 * members with the same raw path share one created GameObject through the static
 * instantiatedGameObjs dictionary. Uninject clears members in the reverse order to Inject, gathers
 * the created GameObjects into that same dictionary and then destroys them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;


namespace Melvezo
{
  public class AssetInjector
  {
    /// <summary>
    /// Cache keyed by the concrete type; entries are added by CreateClassInfo and never removed,
    /// and Uninject only reads it, so uninjecting a type that was never injected logs an error.
    /// </summary>
    private static Dictionary<Type, ClassInfo> classInfoes = new Dictionary<Type, ClassInfo>();

    /// <summary>
    /// Fills only instance members of obj's runtime type and its base types; static members are
    /// handled by Inject(Type). obj must be non-null because GetType is called on it.
    /// </summary>
    public static void Inject(object obj)
    {
      var objectType = obj.GetType();
      var info       = GetOrCreateClassInfo(objectType);

      foreach (var goInfo in info.GameObjectInfoes)
        InjectGameObj(obj, goInfo);

      // The dictionary only needs to share GameObjects between members of this call, so it is
      // emptied here; the next Inject then creates fresh objects, and Uninject starts with an
      // empty dictionary to gather objects into.
      instantiatedGameObjs.Clear();

      foreach (var soInfo in info.SceneObjectInfoes)
        InjectSceneObj(obj, soInfo);

      foreach (var assetInfo in info.AssetInfoes)
        InjectAsset(obj, assetInfo);
    }


    public static void Uninject(object obj)
    {
      var objectType = obj.GetType();
      var info       = classInfoes.GetOrDefault(objectType);

      if (info == null)
      {
        Debug.LogError($"{nameof( AssetInjector )}.{nameof( Uninject )}(): This type have never injected: {objectType.Name}");
        return;
      }

      foreach (var assetInfo in info.AssetInfoes)
        UninjectAsset(obj, assetInfo);

      foreach (var soInfo in info.SceneObjectInfoes)
        UninjectSceneObj(obj, soInfo);

      foreach (var goInfo in info.GameObjectInfoes)
        UninjectGameObj(obj, goInfo);

      // Destroys every GameObject that UninjectGameObj gathered from the members and empties the
      // dictionary.
      PurgeInstantiatedGameObj();
    }


    /// <summary>
    /// Passing null as the target to the reflection setters is what makes them write static fields
    /// and properties.
    /// </summary>
    public static void Inject(Type type)
    {
      var info = GetOrCreateClassInfo(type);

      foreach (var goInfo in info.StaticGameObjectInfoes)
        InjectGameObj(null, goInfo);

      instantiatedGameObjs.Clear();

      foreach (var soInfo in info.StaticSceneObjectInfoes)
        InjectSceneObj(null, soInfo);

      foreach (var assetInfo in info.StaticAssetInfoes)
        InjectAsset(null, assetInfo);
    }


    /// <summary>
    /// Static counterpart of Uninject(object); it also needs the type to have been injected first
    /// so that its cached info exists.
    /// </summary>
    public static void Uninject(Type type)
    {
      var info = classInfoes.GetOrDefault(type);

      if (info == null)
      {
        Debug.LogError($"{nameof( AssetInjector )}.{nameof( Uninject )}(): This type have never injected: {type.Name}");
        return;
      }

      foreach (var assetInfo in info.StaticAssetInfoes)
        UninjectAsset(null, assetInfo);

      foreach (var soInfo in info.StaticSceneObjectInfoes)
        UninjectSceneObj(null, soInfo);

      foreach (var goInfo in info.StaticGameObjectInfoes)
        UninjectGameObj(null, goInfo);

      PurgeInstantiatedGameObj();
    }

    #region " ClassInfo "

    /// <summary>
    /// Exactly one of Field and Property is set, and the other stays null. IsVirtual is only ever
    /// set for properties. TargetType is the declared type of the member.
    /// </summary>
    private class InfoBase
    {
      public MemberInfo   Member;
      public PropertyInfo Property;
      public bool         IsVirtual;
      public FieldInfo    Field;
      public Type         TargetType;
      public bool         IsStatic;
    }


    private class GameObjectInfo : InfoBase
    {
      public GameObjectAttribute Attr;
      /// <summary>
      /// Built as ParentPath + "/" + Name; it is the key under which members naming the same path
      /// share one GameObject.
      /// </summary>
      public string              RawPath;
    }


    private class SceneObjectInfo : InfoBase
    {
      public SceneObjectAttribute Attr;
    }


    private class AssetInfo : InfoBase
    {
      public AssetAttribute Attr;
    }


    /// <summary>
    /// Each list first holds the entries copied from the base type's ClassInfo and then the type's
    /// own declared members. Static and instance members are kept apart because they are filled by
    /// different Inject overloads.
    /// </summary>
    private class ClassInfo
    {
      public Type Type;
      public Type ParentType;

      public List<GameObjectInfo> GameObjectInfoes       = new List<GameObjectInfo>();
      public List<GameObjectInfo> StaticGameObjectInfoes = new List<GameObjectInfo>();

      public List<SceneObjectInfo> SceneObjectInfoes       = new List<SceneObjectInfo>();
      public List<SceneObjectInfo> StaticSceneObjectInfoes = new List<SceneObjectInfo>();

      public List<AssetInfo> AssetInfoes       = new List<AssetInfo>();
      public List<AssetInfo> StaticAssetInfoes = new List<AssetInfo>();
    }
    #endregion


    /// <summary>
    /// 타입정보를 얻어오거나 생성한다.
    /// </summary>
    private static ClassInfo GetOrCreateClassInfo(Type t)
    {
      // GetOrDefault yields null for an unseen type, which triggers creation and caching.
      return classInfoes.GetOrDefault(t) ?? CreateClassInfo(t);
    }


    /// <summary>
    /// 타입정보를 생성한다.
    /// </summary>
    private static ClassInfo CreateClassInfo(Type type)
    {
      var parentType   = type.BaseType;
      // Recurses up the base chain and stops at object, so base infos are built and cached first.
      // For example, C : B : object builds B's info (which stops at object), then C's info copies
      // B's lists.
      var parentInfo   = (parentType == typeof( object )) ? null : GetOrCreateClassInfo(parentType);
      var classInfo    = new ClassInfo();
      classInfo.Type       = type;
      classInfo.ParentType = parentType;

      // The inherited entries are copied before the own members are parsed, so that AddInfo can
      // find and remove base entries for properties this type overrides.
      if (parentInfo != null)
      {
        classInfo.GameObjectInfoes.AddRange(parentInfo.GameObjectInfoes);
        classInfo.StaticGameObjectInfoes.AddRange(parentInfo.StaticGameObjectInfoes);

        classInfo.SceneObjectInfoes.AddRange(parentInfo.SceneObjectInfoes);
        classInfo.StaticSceneObjectInfoes.AddRange(parentInfo.StaticSceneObjectInfoes);

        classInfo.AssetInfoes.AddRange(parentInfo.AssetInfoes);
        classInfo.StaticAssetInfoes.AddRange(parentInfo.StaticAssetInfoes);
      }

      InspectMember(classInfo);
      classInfoes.Add(classInfo.Type, classInfo);
      return classInfo;
    }


    /// <summary>
    /// 멤버를 검사한다.
    /// </summary>
    private static void InspectMember(ClassInfo classInfo)
    {
      // DeclaredOnly keeps inherited members from being parsed a second time, since they already
      // arrive through the copied parent lists.
      var members = classInfo.Type.GetMembers(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);

      for (var i = 0; i < members.Length; i++)
      {
        var m = members[i];
        // A member carrying more than one of these attributes is parsed by each matching parser
        // and can end up in several lists.
        ParseGameObj(classInfo, m);
        ParseSceneObj(classInfo, m);
        ParseAsset(classInfo, m);
      }
    }


    /// <summary>
    /// InfoBase를 생성해서 공통정보를 채워준다.
    /// </summary>
    private static T ComposeInfo<T>(MemberInfo m) where T : InfoBase, new()
    {
      // Returns null, after logging, for a property that lacks either a getter or a setter, or
      // when no field or property type can be found for the member; every caller drops a null
      // result.
      var info = new T();
      info.Member   = m;
      info.Property = m as PropertyInfo;

      if (info.Property != null)
      {
        if (!info.Property.CanRead || !info.Property.CanWrite)
        {
          Debug.LogError($"{nameof( AssetInjector )}.{nameof( ComposeInfo )}(): Property should be able to read and write: {m.DumpString()}");
          return null;
        }

        info.IsVirtual = info.Property.IsVirtual();
      }

      info.Field      = m as FieldInfo;
      info.TargetType = m.GetFieldOrPropertyType();

      if (info.TargetType == null)
      {
        Debug.LogError($"{nameof( AssetInjector )}.{nameof( ComposeInfo )}(): WTH??: {m.DumpString()}");
        return null;
      }

      info.IsStatic = m.IsStatic();
      return info;
    }


    /// <summary>
    /// 정보를 리스트에 추가시킨다.
    /// 부모 클래스의 Virtual Property는 제거시킨다.
    /// </summary>
    private static void AddInfo<T>(List<T> instanceList, List<T> staticList, T info) where T : InfoBase
    {
      // For a virtual property, any earlier instance entry whose getter has the same base
      // definition is removed. For example, if Base declares virtual P with an attribute and
      // Derived overrides P with one too, Derived's copied Base entry for P is dropped and only
      // Derived's is kept. Only the first match is removed, and only the instance list is
      // searched.
      if (info.IsVirtual)
      {
        var getMethod = info.Property.GetGetMethod(true);

        for (var i = 0; i < instanceList.Count; i++)
        {
          var otherInfo = instanceList[i];

          if (!otherInfo.IsVirtual)
            continue;

          var otherMethod = otherInfo.Property.GetGetMethod(true);

          if (otherMethod.GetBaseDefinition() == getMethod.GetBaseDefinition())
          {
            instanceList.RemoveAt(i);
            break;
          }
        }
      }

      if (info.IsStatic)
        staticList.Add(info);
      else
        instanceList.Add(info);
    }


    /// <summary>
    /// GameObjectAttribute를 파싱한다.
    /// </summary>
    private static void ParseGameObj(ClassInfo classInfo, MemberInfo m)
    {
      var attr = m.GetAttribute<GameObjectAttribute>(false);

      if (attr == null)
        return;

      var info = ComposeInfo<GameObjectInfo>(m);

      if (info == null)
        return;

      info.Attr    = attr;
      info.RawPath = attr.ParentPath + "/" + attr.Name;

      // Only GameObject or a subclass of Component, which includes Transform, is accepted; any
      // other type is logged and the member is skipped.
      if ((info.TargetType != typeof( GameObject )) && !info.TargetType.IsSubclassOf(typeof( Component )))
      {
        Debug.LogError($"AssetInjector.ParseGameObj(): Invalid GameObject type: {m.DumpString()}");
        return;
      }

      AddInfo(classInfo.GameObjectInfoes, classInfo.StaticGameObjectInfoes, info);
    }


    /// <summary>
    /// SceneObjectAttribute를 파싱한다.
    /// </summary>
    private static void ParseSceneObj(ClassInfo classInfo, MemberInfo m)
    {
      var attr = m.GetAttribute<SceneObjectAttribute>(false);

      if (attr == null)
        return;

      var info = ComposeInfo<SceneObjectInfo>(m);

      if (info == null)
        return;

      info.Attr = attr;

      if ((info.TargetType != typeof( GameObject )) && !info.TargetType.IsSubclassOf(typeof( Component )))
      {
        Debug.LogError($"AssetInjector.ParseSceneObj(): Invalid SceneObject type: {m.DumpString()}");
        return;
      }

      AddInfo(classInfo.SceneObjectInfoes, classInfo.StaticSceneObjectInfoes, info);
    }


    /// <summary>
    /// AssetAttribute를 파싱한다.
    /// </summary>
    private static void ParseAsset(ClassInfo classInfo, MemberInfo m)
    {
      var attr = m.GetAttribute<AssetAttribute>(false);

      if (attr == null)
        return;

      var info = ComposeInfo<AssetInfo>(m);

      if (info == null)
        return;

      info.Attr = attr;

      // Accepted types are UnityEngine.Object subclasses, string and byte[]; the last two are
      // filled from a TextAsset's text or bytes.
      if (info.TargetType.IsSubclassOf(typeof( UnityEngine.Object )) || (info.TargetType == typeof( String )) || (info.TargetType == typeof( Byte[] )))
        AddInfo(classInfo.AssetInfoes, classInfo.StaticAssetInfoes, info);
      else
        Debug.LogError($"AssetInjector.ParseAsset(): Invalid asset type: {m.DumpString()}");
    }

    #region " GameObject "

    /// <summary>
    /// 인젝트 대상의 RawPath에 해당하는 인스턴스를 찾거나 생성해서 타입에 맞게 대입해준다.
    /// </summary>
    private static void InjectGameObj(object obj, GameObjectInfo info)
    {
      // Reuses the GameObject already created in this Inject pass for the same RawPath; otherwise
      // creates one from the attribute's name and parent path tokens and records it under that
      // key.
      var go = instantiatedGameObjs.GetOrDefault(info.RawPath);

      if (go == null)
      {
        go = GameObjectEx.Create(info.Attr.Name, info.Attr.ParentPathTokens, false);
        instantiatedGameObjs.Add(info.RawPath, go);
      }

      if (info.TargetType == typeof( GameObject ))
      {
        SetValue(info, obj, go);
        return;
      }

      if (info.TargetType == typeof( Transform ))
      {
        SetValue(info, obj, go.transform);
        return;
      }

      // Any other Component type is taken from the GameObject, or added to it if it is not already
      // there.
      var com = go.GetOrAddComponent(info.TargetType);
      SetValue(info, obj, com);
    }


    /// <summary>
    /// 인젝트 해제 대상의 필드값을 instantiatedGameObjs에 넣어준다.
    /// </summary>
    private static void UninjectGameObj(object obj, GameObjectInfo info)
    {
      // If no GameObject has been gathered yet for this RawPath, takes one from the member's
      // current value, so that members sharing a path are destroyed only once. If that value is
      // neither a GameObject nor a Component, this logs an error and leaves the member as it is.
      GameObject go = instantiatedGameObjs.GetOrDefault(info.RawPath);

      if (go == null)
      {
        if (info.TargetType == typeof( GameObject ))
          go = GetValue(info, obj) as GameObject;
        else
        {
          var com = GetValue(info, obj) as Component;

          if (com != null)
            go = com.gameObject;
        }

        if (go == null)
        {
          Debug.LogError($"{nameof( AssetInjector )}.{nameof( UninjectGameObj )}(): Do not modify injected value: {info.Member.DumpString()}");
          return;
        }

        instantiatedGameObjs.Add(info.RawPath, go);
      }

      SetValue(info, obj, null);
    }


    /// <summary>
    /// 사용하지 않는 게임오브젝트를 제거한다.
    /// </summary>
    private static void PurgeInstantiatedGameObj()
    {
      if (instantiatedGameObjs.Count > 0)
      {
        foreach (var kv in instantiatedGameObjs)
        {
          var go = kv.Value;

          // Unity's null comparison also skips objects that have already been destroyed.
          if (go != null)
            GameObjectEx.Destroy(go);
        }

        instantiatedGameObjs.Clear();
      }
    }


    /// <summary>
    /// Static and shared by all calls. During Inject it maps a RawPath to the GameObject created
    /// for it and is cleared at the end of that step; during Uninject it gathers the GameObjects to
    /// destroy.
    /// </summary>
    private static Dictionary<string, GameObject> instantiatedGameObjs = new Dictionary<string, GameObject>();
    #endregion

    #region " SceneObject "

    /// <summary>
    /// 인젝트 대상에 SceneObject를 찾아서 타입에 맞게 대입해준다.
    /// </summary>
    private static void InjectSceneObj(object obj, SceneObjectInfo info)
    {
      GameObject go;

      // A local path is searched below the injected component's own GameObject, so it needs an
      // instance target that is a Component; other paths are searched globally.
      if (info.Attr.IsLocalPath)
      {
        if (obj == null)
        {
          Debug.LogError($"{nameof( AssetInjector )}.{nameof( InjectSceneObj )}(): Static field can't use LocalPath: {info.Member.DumpString()} / {info.Attr.Path}");
          return;
        }

        var com = obj as Component;

        if (com == null)
        {
          Debug.LogError($"{nameof( AssetInjector )}.{nameof( InjectSceneObj )}(): Only component type can use LocalPath: {info.Member.DumpString()} / {info.Attr.Path}");
          return;
        }

        go = com.gameObject.FindChild(info.Attr.PathTokens);
      }
      else
      {
        go = GameObjectEx.Find(info.Attr.PathTokens);
      }

      if (go == null)
      {
        Debug.LogError($"{nameof( AssetInjector )}.{nameof( InjectSceneObj )}(): Can't find the SceneObject: {info.Member.DumpString()} / {info.Attr.Path}");
        return;
      }

      if (info.TargetType == typeof( GameObject ))
      {
        SetValue(info, obj, go);
        return;
      }

      // When the found GameObject lacks the requested component, an error is logged and the member
      // keeps its old value.
      var component = go.GetComponent(info.TargetType);

      if (component == null)
      {
        Debug.LogError($"{nameof( AssetInjector )}.{nameof( InjectSceneObj )}(): Can't find the Component: {info.Member.DumpString()} / {info.Attr.Path}");
        return;
      }

      SetValue(info, obj, component);
    }


    /// <summary>
    /// 인젝트 해제 대상의 필드값을 null로 셋해준다.
    /// </summary>
    private static void UninjectSceneObj(object obj, SceneObjectInfo info)
    {
      SetValue(info, obj, null);
    }

    #endregion

    #region " Asset "

    /// <summary>
    /// 인젝트 대상에 AssetAttribute에 정의된 에셋을 로드해서 타입에 맞게 대입해준다.
    /// </summary>
    private static void InjectAsset(object obj, AssetInfo info)
    {
      // Non-Component UnityEngine.Object types are loaded with a type filter. Component targets
      // are loaded untyped because the resource is a GameObject, and string and byte[] targets are
      // loaded untyped because they come from a TextAsset.
      var asset = (info.TargetType.IsSubclassOf(typeof( UnityEngine.Object )) && !info.TargetType.IsSubclassOf(typeof( Component )))
        ? Resources.Load(info.Attr.Path, info.TargetType)
        : Resources.Load(info.Attr.Path);

      if (asset == null)
      {
        Debug.LogError($"{nameof( AssetInjector )}.{nameof( InjectAsset )}(): No such asset: {info.Member.DumpString()} / {info.Attr.Path}");
        return;
      }

      // Clones the loaded asset so that the member owns its own copy; UninjectAsset destroys that
      // copy later.
      if (info.Attr.Instancing)
        asset = UnityEngine.Object.Instantiate(asset);

      if (info.TargetType == typeof( string ))
      {
        var ta = asset as TextAsset;

        if (ta == null)
        {
          Debug.LogError($"{nameof( AssetInjector )}.{nameof( InjectAsset )}(): Asset is not a TextAsset: {info.Member.DumpString()} / {info.Attr.Path}");
          return;
        }

        SetValue(info, obj, ta.text);
      }
      else if (info.TargetType == typeof( byte[] ))
      {
        var ta = asset as TextAsset;

        if (ta == null)
        {
          Debug.LogError($"{nameof( AssetInjector )}.{nameof( InjectAsset )}(): Asset is not a TextAsset: {info.Member.DumpString()} / {info.Attr.Path}");
          return;
        }

        SetValue(info, obj, ta.bytes);
      }
      else if (info.TargetType.IsSubclassOf(typeof( Component )))
      {
        var go = asset as GameObject;

        if (go == null)
        {
          Debug.LogError($"{nameof( AssetInjector )}.{nameof( InjectAsset )}(): Asset is not a GameObject: {info.Member.DumpString()} / {info.Attr.Path}");
          return;
        }

        // The component is looked up on the loaded GameObject's root, or on its clone when
        // Instancing is set.
        var com = go.GetComponent(info.TargetType);

        if (com == null)
        {
          Debug.LogError($"{nameof( AssetInjector )}.{nameof( InjectAsset )}(): Can't find the Component: {info.Member.DumpString()} / {info.Attr.Path}");
          return;
        }

        SetValue(info, obj, com);
      }
      else
      {
        SetValue(info, obj, asset);
      }
    }


    /// <summary>
    /// 인젝트 해제 대상의 필드값을 null로 셋해준다.
    /// </summary>
    private static void UninjectAsset(object obj, AssetInfo info)
    {
      // Only instanced values are destroyed; a Component clone is removed with its whole
      // GameObject. Values that were not instanced are released simply by setting the member to
      // null.
      if (info.Attr.Instancing)
      {
        var asset = GetValue(info, obj);
        var com   = asset as Component;

        if (com != null)
          UnityEngine.Object.Destroy(com.gameObject);
        else
          UnityEngine.Object.Destroy(asset as UnityEngine.Object);
      }

      SetValue(info, obj, null);
    }
    #endregion

    #region " Utils "

    /// <summary>
    /// InfoBase에 담겨진 멤버정보에 따라 필드나 프로퍼티의 값을 받아온다.
    /// </summary>
    private static object GetValue(InfoBase info, object obj)
    {
      // A null Field means the member is a property. A null obj reads a static member.
      return (info.Field == null) ? info.Property.GetValue(obj, null) : info.Field.GetValue(obj);
    }


    /// <summary>
    /// InfoBase에 담겨진 멤버정보에 따라 필드나 프로퍼티에 값을 넣어준다.
    /// </summary>
    private static void SetValue(InfoBase info, object obj, object value)
    {
      // A null obj writes a static member. Uninject calls this with a null value to clear a
      // member.
      if (info.Field != null)
        info.Field.SetValue(obj, value);
      else
        info.Property.SetValue(obj, value, null);
    }
    #endregion
  }
}
