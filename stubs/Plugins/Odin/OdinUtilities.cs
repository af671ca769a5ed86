// Stands in for the helpers of Odin's Sirenix.Utilities that the scripts call (collection and reflection extensions).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        /// <summary>Calls action on every element, in order.</summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
            return source;
        }

        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            int i = 0;
            foreach (var item in source) action(item, i++);
            return source;
        }

        /// <summary>Each element (as object) turned into a T by the converter, lazily.</summary>
        public static IEnumerable<T> Convert<T>(this IEnumerable source, Func<object, T> converter)
        {
            foreach (var item in source) yield return converter(item);
        }

        public static bool IsNullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;

        public static void AddRange<T>(this IList<T> list, IEnumerable<T> collection)
        {
            foreach (var item in collection) list.Add(item);
        }
    }

    public static class MemberInfoExtensions
    {
        /// <summary>The value of a field or property of obj (null for a static one), read by reflection.</summary>
        public static object GetMemberValue(this MemberInfo member, object obj)
        {
            switch (member)
            {
                case FieldInfo f: return f.GetValue(obj);
                case PropertyInfo p: return p.GetGetMethod(true).Invoke(obj, null);
                default: throw new ArgumentException("Can't get the value of a " + member.GetType().Name);
            }
        }

        public static void SetMemberValue(this MemberInfo member, object obj, object value)
        {
            switch (member)
            {
                case FieldInfo f: f.SetValue(obj, value); break;
                case PropertyInfo p: p.GetSetMethod(true).Invoke(obj, new[] { value }); break;
                default: throw new ArgumentException("Can't set the value of a " + member.GetType().Name);
            }
        }
    }
}
