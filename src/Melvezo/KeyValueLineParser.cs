/*
 * Caches, for each type, its public and non-public instance fields and whether every field type
 * passes IsSupported, for use by KeyValueLine serialization. IsValidString rejects string values
 * containing ',' or '=', which would break a key-value line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public class KeyValueLineParser
    {
        public static readonly char[] INVALID_CHARS = new[] { ',', '=' };

        public static Dictionary<Type, ClassInfo> ClassInfoes = new Dictionary<Type, ClassInfo>();

        private static object lockObj = new object();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ClassInfo GetClassInfo(Type type)
        {
            // The lookup and the creation share one lock, so two threads asking about a new type
            // cannot both reach ClassInfoes.Add, which would throw on the duplicate key.
            lock (lockObj)
            {
                return ClassInfoes.GetOrDefault(type) ?? CreateClassInfo(type);
            }
        }

        public class ClassInfo
        {
            public Type Type;
            public List<FieldInfo> Fields;
            public bool IsSerializable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ClassInfo CreateClassInfo(Type type)
        {
            var classInfo = new ClassInfo();

            classInfo.Type = type;
            classInfo.Fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).ToList();
            // A type with no fields counts as serializable, because All returns true on an empty
            // list.
            classInfo.IsSerializable = classInfo.Fields.All(fi => fi.FieldType.IsSupported());
            ClassInfoes.Add(classInfo.Type, classInfo);

            return classInfo;
        }

        /// <summary>
        /// ',', '=' 문자가 있으면 사용불가
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidString(string str)
        {
            if (str.IsNullOrEmpty())
                return true;

            int index = str.IndexOfAny(INVALID_CHARS);

            return index == -1;
        }
    }
}
