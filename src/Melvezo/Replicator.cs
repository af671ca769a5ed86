/*
 * Copies, transfers and compares objects field by field through reflection, and reads or writes a
 * single field marked [Key]. Each public method looks up a per-type ClassInfo from GetClassInfo,
 * which reflects over the instance fields once and caches the result in a static dictionary for
 * later calls. Copy, CopyWithoutKey and Compare require both objects to have exactly the same
 * runtime type, while Transfer matches fields by name and type across different types. All copies
 * assign field values directly, so reference-type fields end up shared between source and target.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Melvezo
{
    public class Replicator
    {
        private class ItemInfo
        {
            public bool IsKey;
            public bool IsDeepCopyRequired;
            public FieldInfo Field;
        }

        private class ClassInfo
        {
            public Type Type;
            public ItemInfo KeyItem;
            public List<ItemInfo> Items;
            public Dictionary<string, ItemInfo> NameToItem;
        }


        /// <summary>
        /// Cache of reflected field lists, filled on first use of each type and never cleared.
        /// </summary>
        private static Dictionary<Type, ClassInfo> classes = new Dictionary<Type, ClassInfo>();


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object MemberwiseClone(object obj)
        {
            // MemberwiseClone is protected on object, so it is reached by name through
            // Reflection.Invoke.
            return Reflection.Invoke(obj, "MemberwiseClone");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T MemberwiseClone<T>(T obj)
        {
            return (T)Reflection.Invoke(obj, "MemberwiseClone");
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Copy(object from, object to)
        {
            Type type = from.GetType();
            // A derived instance does not match its base type here, so copying between a base and
            // a subclass object returns false without touching either.
            if (to.GetType() != type)
            {
                return false;
            }

            ClassInfo ci = GetClassInfo(type);
            foreach (var item in ci.Items)
            {
                var value = item.Field.GetValue(from);
                item.Field.SetValue(to, value);
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CopyWithoutKey(object from, object to)
        {
            Type type = from.GetType();
            if (to.GetType() != type)
            {
                return false;
            }

            ClassInfo ci = GetClassInfo(type);
            foreach (var item in ci.Items)
            {
                // The target keeps its own key value while every other field is overwritten.
                if (item.IsKey)
                {
                    continue;
                }

                var value = item.Field.GetValue(from);
                item.Field.SetValue(to, value);
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Transfer(object from, object to)
        {
            ClassInfo fromCI = GetClassInfo(from.GetType());
            ClassInfo toCI = GetClassInfo(to.GetType());
            foreach (var item in fromCI.Items)
            {
                ItemInfo dstItem;

                dstItem = toCI.NameToItem.GetOrDefault(item.Field.Name);
                if (dstItem != null)
                {
                    // Exact type match only: a source int Id and a target long Id are skipped,
                    // while two string Name fields are copied.
                    if (item.Field.FieldType == dstItem.Field.FieldType)
                    {
                        var value = item.Field.GetValue(from);
                        dstItem.Field.SetValue(to, value);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Compare(object lhs, object rhs)
        {
            Type type = lhs.GetType();
            if (rhs.GetType() != type)
            {
                return false;
            }

            ClassInfo ci = GetClassInfo(type);
            foreach (var item in ci.Items)
            {
                bool ret = true;

                var l = item.Field.GetValue(lhs);
                var r = item.Field.GetValue(rhs);
                // object.Equals compares boxed value types by value and reference fields by their
                // Equals, which is reference identity unless the field's type overrides it; the
                // loop returns at the first differing field.
                if (object.Equals(l, r))
                {
                    continue;
                }

                ret = false;
                return ret;
            }

            return true;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetKey(object obj)
        {
            Type type = obj.GetType();
            ClassInfo ci = GetClassInfo(type);
            if (ci.KeyItem == null)
            {
                throw new Exception("No key found: " + type.FullName);
            }

            return ci.KeyItem.Field.GetValue(obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T GetKey<T>(object obj)
        {
            // Unboxing needs the exact type: a key stored in an int field read as GetKey<long>
            // throws InvalidCastException.
            return (T)GetKey(obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetKey(object obj, object key)
        {
            Type type = obj.GetType();
            ClassInfo ci = GetClassInfo(type);
            if (ci.KeyItem == null)
            {
                throw new Exception("No key found: " + type.FullName);
            }

            // FieldInfo.SetValue throws ArgumentException when key cannot be assigned to the
            // field's type.
            ci.KeyItem.Field.SetValue(obj, key);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ClassInfo GetClassInfo(Type type)
        {
            ClassInfo ci = classes.GetOrDefault(type);
            if (ci != null)
            {
                return ci;
            }

            ci = new ClassInfo();
            ci.Type = type;
            ci.Items = new List<ItemInfo>();
            ci.NameToItem = new Dictionary<string, ItemInfo>();

            // Private fields declared in base classes are not returned by this call, so they take
            // no part in copying, comparing or keys.
            var fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            for (int i = 0; i < fields.Length; ++i)
            {
                var finfo = fields[i];
                var item = new ItemInfo();
                item.Field = finfo;
                item.IsKey = finfo.HasAttribute<KeyAttribute>(false);
                item.IsDeepCopyRequired = finfo.HasAttribute<DeepCopyAttribute>(false);
                ci.Items.Add(item);
                // Dictionary.Add throws ArgumentException if two returned fields share a name, as
                // when a derived class hides a base field.
                ci.NameToItem.Add(finfo.Name, item);
                if (item.IsKey)
                {
                    // A second [Key] field throws here before the ClassInfo is cached, so the next
                    // call for this type reflects and throws again.
                    if (ci.KeyItem != null)
                    {
                        throw new Exception("There should be only one [Key] field: " + finfo.Name.DumpString(", "));
                    }

                    ci.KeyItem = item;
                }
            }

            classes.Add(ci.Type, ci);
            return ci;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class KeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DeepCopyAttribute : Attribute
    {
    }
}
