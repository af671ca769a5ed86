/*
 * Uses reflection to find fields marked with PartAttribute on a type and all its base types,
 * caches the result per runtime type, and fills or clears those fields on instances. Inject builds
 * the cache entry on first use. For each instance part field that is empty and marked
 * AutoConstruct, it creates a value through the part type's parameterless constructor. Uninject
 * expects the type to be cached already and calls Cleanup on each part that is set. The optional
 * cord given to Initialize decides where objects get registered, with GameSystem as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using JetBrains.Annotations;

namespace Melvezo
{
// Part Pattern 을 위한 property attribute
[MeansImplicitUse(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign)]
[AttributeUsage(AttributeTargets.Field)]
public partial class PartAttribute : Attribute
{
	public object			Filter;
	/// <summary>
	/// When false, Inject leaves an empty part field null.
	/// </summary>
	public bool				AutoConstruct;
	public bool				HasOverrideFilter;

	public PartAttribute() : this(null)
	{
	}
}
//----------------------------------------
// PartCatalog
public class PartCatalog
{
	/// <summary>
	/// Reflection data for one type, built once by CreateClassInfo and kept until Cleanup.
	/// </summary>
	class ClassInfo
	{
		public class Part
		{
			public FieldInfo		Field;
			public ClassInfo		Class;
			public PartAttribute	Attribute;
		}

		public Type					Type;
		public ConstructorInfo		DefaultConstructor;
		/// <summary>
		/// Part fields of the type and of its base classes, with the most derived class's fields
		/// first.
		/// </summary>
		public List<Part>			Parts = new List<Part>();
		public bool					IsEntity;
		public bool					IsFSMPart;
		/// <summary>
		/// HasSetup and HasInitialize are set when any public method has that name, whatever its
		/// parameters.
		/// </summary>
		public bool					HasSetup;
		public bool					HasInitialize;
	}
	
	/// <summary>
	/// When null, registration goes to GameSystem instead.
	/// </summary>
	private Cord							curCord;
	private Dictionary<Type, ClassInfo>		classInfoes = new Dictionary<Type, ClassInfo>();



	public	PartCatalog()
	{
	}

	public void Initialize(Cord cord = null)
	{
		curCord = cord;
	}

	public void Cleanup()
	{
		classInfoes.Clear();
		curCord = null;
	}

	public void Inject(object obj)
	{
		Type		type = obj.GetType();
		ClassInfo	classInfo = classInfoes.GetOrDefault(type) ?? CreateClassInfo(type);

		for (var i=0; i!=classInfo.Parts.Count; ++i)
		{
			var part = classInfo.Parts[i];
			if (part.Field.IsStatic) continue;

			GetOrConstruct(obj, part);
		}
	}

	/// <summary>
	/// Logs and returns if the type was never cached, either through Inject or as the type of
	/// another part.
	/// </summary>
	public void Uninject(object obj)
	{
		Type		type = obj.GetType();
		ClassInfo	classInfo = classInfoes.GetOrDefault(type);

		if (classInfo == null)
		{
			Debug.LogError("PartCatalog.Uninject(): Never used before: " + type);
			return;
		}
		
		for (var i=0; i!=classInfo.Parts.Count; ++i)
		{
			var part = classInfo.Parts[i];
			if (part.Field.IsStatic) continue;

			InvokeCleanup(obj, part);
		}
	}

	private ClassInfo CreateClassInfo(Type type)
	{
		var classInfo = new ClassInfo();

		classInfo.Type = type;
		// Cached before the parts are walked, so a part of this type (or one leading back to it)
		// finds this entry instead of building it again without end.
		classInfoes.Add(classInfo.Type, classInfo);
		if (!type.IsAbstract)
		{
			// Only a public parameterless constructor is looked up; abstract types keep null, so
			// parts of those types cannot be auto-constructed.
			classInfo.DefaultConstructor = type.GetConstructor(TypeEx.ZERO_TYPE_ARRAY);
		}
		classInfo.IsEntity = type.IsSubclassOf(typeof(EntityBase));
		classInfo.IsFSMPart = type.IsSubclassOf(typeof(FSMPartBase));
		CheckInitializeMethod(classInfo);

		while (type != typeof(object))
		{
			var fields = type.GetFields(
				BindingFlags.Public |
				BindingFlags.NonPublic |
				BindingFlags.Instance |
				BindingFlags.Static |
				BindingFlags.DeclaredOnly);

			for (var i=0; i!=fields.Length; ++i)
			{
				var field = fields[i];
				var attr = field.GetAttribute<PartAttribute>(true);
				if (attr == null) continue;

				// IsSubclassOf is strict, so a field declared exactly as EntityBase is rejected as
				// well.
				if (!field.FieldType.IsSubclassOf(typeof(EntityBase)))
				{
					Debug.LogError("PartCatalog.CreateClassInfo(): [Part] field should be entity: "
						+ field.DumpString());
					continue;
				}

				var part = new ClassInfo.Part();
				part.Field = field;
				// Recurses into the part's own type unless it is cached already.
				part.Class = classInfoes.GetOrDefault(field.FieldType) ?? CreateClassInfo(field.FieldType);
				part.Attribute = attr;

				classInfo.Parts.Add(part);
			}

			type = type.BaseType;
		}

		return classInfo;
	}

	private void CheckInitializeMethod(ClassInfo classInfo)
	{
		var methods = classInfo.Type.GetMethods();
		foreach (var method in methods)
		{
			if (method.Name == "Setup")
			{
				classInfo.HasSetup = true;
			}
			else if (method.Name == "Initialize")
			{
				classInfo.HasInitialize = true;
			}
		}
	}
	
	private object GetOrConstruct(object obj, ClassInfo.Part part)
	{
		var ret = part.Field.GetValue(obj);
		// A value already in the field is kept, so repeated Inject calls keep the same part.
		if (ret != null) return ret;

		if (!part.Attribute.AutoConstruct) return null;

		if (part.Class.DefaultConstructor != null)
		{
			ret = part.Class.DefaultConstructor.Invoke(null);
			part.Field.SetValue(obj, ret);
		}
		else
		{
			Debug.LogError("PartCatalog.GetOrConstruct(): Can't construct automatically. No default constructor: "
				+ part.Class.Type);
			return null;
		}

		return ret;
	}

	private void InvokeCleanup(object obj, ClassInfo.Part part)
	{
		var value = part.Field.GetValue(obj);
		if (value == null) return;

		// Field types were checked to derive from EntityBase, so the cast holds for any non-null
		// value.
		var clean = value as EntityBase;
		clean.Cleanup();

		// Without an Initialize method, the cleaned part stays in the field and the next Inject
		// reuses it.
		if (part.Class.HasInitialize)
		{
			part.Field.SetValue(obj, null);
		}
	}

	private void RegisterObjectToCord(object obj, object overrideFilter)
	{
		if (curCord != null)
		{
			curCord.RegisterObject(obj, overrideFilter);
		}
		else
		{
			GameSystem.RegisterObject(obj, overrideFilter);
		}
	}

	private void UnregisterObjectToCord(object obj, object overrideFilter)
	{
		if (curCord != null)
		{
			curCord.UnregisterObject(obj, overrideFilter);
		}
		else
		{
			GameSystem.UnregisterObject(obj, overrideFilter);
		}
	}
}
}
