/*
 * Converts Unity vectors and quaternions to and from comma-separated text, and passes the other
 * types it accepts to StringConv. The object-based ToString and ToType check support first, then
 * choose a typed overload by exact runtime type. Other supported types fall through to
 * StringConv.To or to the object's own ToString. The typed writers share one static StringBuilder,
 * which all callers use. Readers split on commas, drop empty parts and parse each part with the
 * invariant culture. On a wrong part count they log an error and return zero or identity.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Melvezo
{
    public class ConvertEx
    {
        /// <summary>
        /// Shared buffer for every typed ToString. Each writer sets Length to 0 before appending,
        /// so text from an earlier call never carries into the next result.
        /// </summary>
        static StringBuilder sb = new StringBuilder(128);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ConvertEx()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsSupported(object obj)
        {
            // A null obj throws NullReferenceException at GetType before any check runs.
            return IsSupported(obj.GetType());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsSupported(System.Type t)
        {
            // Only these four Unity structs are recognized here; StringConv accepts or refuses
            // every other type.
            if (t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Vector2) || t == typeof(Quaternion))
            {
                return true;
            }

            return StringConv.IsSupported(t);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ToString(object obj)
        {
            System.Type t = obj.GetType();

            // Types that pass the check through StringConv match none of the branches below, so
            // they reach obj.ToString() without an error.
            if (IsSupported(t))
            {
                if (t == typeof(Vector2))
                {
                    return ToString((Vector2)obj);
                }
                else if (t == typeof(Vector3))
                {
                    return ToString((Vector3)obj);
                }
                else if (t == typeof(Vector4))
                {
                    return ToString((Vector4)obj);
                }
                else if (t == typeof(Quaternion))
                {
                    return ToString((Quaternion)obj);
                }
            }
            else
            {
                // Unsupported types are logged and still converted with their own ToString, so the
                // caller always gets a string back.
                Debug.LogError("ConvertEx.ToString(): Unknown Type: Use default ToString(): " + obj.GetType().Name);
            }

            return obj.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object ToType(System.Type t, string str)
        {
            // An unsupported type returns null, not a default value, so a caller that unboxes to a
            // struct has to test for null first.
            if (IsSupported(t) == false)
            {
                Debug.LogError("ConvertEx.ToType(): Unknown Type: " + t.Name);
                return null;
            }

            if (t == typeof(Vector2))
            {
                return ToVector2(str);
            }
            else if (t == typeof(Vector3))
            {
                return ToVector3(str);
            }
            else if (t == typeof(Vector4))
            {
                return ToVector4(str);
            }
            else if (t == typeof(Quaternion))
            {
                return ToQuaternion(str);
            }

            // Reached only for supported types other than the four structs; StringConv handles
            // their parsing.
            return StringConv.To(t, str);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ToString(Vector2 value)
        {
            sb.Length = 0;
            // Appends use the invariant culture, so (1.5, 2) becomes "1.5, 2" whatever the
            // current decimal mark is, and reads back as two parts.
            sb.Append(value.x.ToString(CultureInfo.InvariantCulture)).Append(", ").Append(value.y.ToString(CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Vector2 ToVector2(string str)
        {
            // Empty entries are removed, so "1,,2" still yields two parts, while "1, 2, 3" yields
            // three and is refused.
            string[] splited = str.Split(Separator.COMMA_SEPARATORS, System.StringSplitOptions.RemoveEmptyEntries);
            if (splited == null || splited.Length != 2)
            {
                Debug.LogError("ConvertEx.ToVector2(): Invalid Format: " + str);
                return Vector2.zero;
            }

            Vector2 result;
            // Convert.ToSingle accepts the leading space written after each comma. A part that is
            // not a number throws FormatException here instead of being logged.
            result.x = Convert.ToSingle(splited[0], CultureInfo.InvariantCulture);
            result.y = Convert.ToSingle(splited[1], CultureInfo.InvariantCulture);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ToString(Vector3 value)
        {
            // Same layout as the Vector2 writer: (1, 2.5, -3) becomes "1, 2.5, -3".
            sb.Length = 0;
            sb.Append(value.x.ToString(CultureInfo.InvariantCulture)).Append(", ").Append(value.y.ToString(CultureInfo.InvariantCulture)).Append(", ").Append(value.z.ToString(CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Vector3 ToVector3(string str)
        {
            // Exactly three parts are needed; a Vector2 string such as "1, 2" is refused and gives
            // Vector3.zero.
            string[] splited = str.Split(Separator.COMMA_SEPARATORS, System.StringSplitOptions.RemoveEmptyEntries);
            if (splited == null || splited.Length != 3)
            {
                Debug.LogError("ConvertEx.ToVector3(): Invalid Format: " + str);
                return Vector3.zero;
            }

            Vector3 result;
            result.x = Convert.ToSingle(splited[0], CultureInfo.InvariantCulture);
            result.y = Convert.ToSingle(splited[1], CultureInfo.InvariantCulture);
            result.z = Convert.ToSingle(splited[2], CultureInfo.InvariantCulture);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ToString(Vector4 value)
        {
            sb.Length = 0;
            sb.Append(value.x.ToString(CultureInfo.InvariantCulture)).Append(", ").Append(value.y.ToString(CultureInfo.InvariantCulture)).Append(", ").Append(value.z.ToString(CultureInfo.InvariantCulture)).Append(", ").Append(value.w.ToString(CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Vector4 ToVector4(string str)
        {
            // Exactly four parts are needed; "1, 2, 3" logs and returns Vector4.zero.
            string[] splited = str.Split(Separator.COMMA_SEPARATORS, System.StringSplitOptions.RemoveEmptyEntries);
            if (splited == null || splited.Length != 4)
            {
                Debug.LogError("ConvertEx.ToVector4(): Invalid Format: " + str);
                return Vector4.zero;
            }

            Vector4 result;
            result.x = Convert.ToSingle(splited[0], CultureInfo.InvariantCulture);
            result.y = Convert.ToSingle(splited[1], CultureInfo.InvariantCulture);
            result.z = Convert.ToSingle(splited[2], CultureInfo.InvariantCulture);
            result.w = Convert.ToSingle(splited[3], CultureInfo.InvariantCulture);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ToString(Quaternion value)
        {
            sb.Length = 0;
            // Components are written x, y, z, w, the same order in which ToQuaternion reads them
            // back.
            sb.Append(value.x.ToString(CultureInfo.InvariantCulture)).Append(", ").Append(value.y.ToString(CultureInfo.InvariantCulture)).Append(", ").Append(value.z.ToString(CultureInfo.InvariantCulture)).Append(", ").Append(value.w.ToString(CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Quaternion ToQuaternion(string str)
        {
            string[] splited = str.Split(Separator.COMMA_SEPARATORS, System.StringSplitOptions.RemoveEmptyEntries);
            if (splited == null || splited.Length != 4)
            {
                Debug.LogError("ConvertEx.ToQuaternion(): Invalid Format: " + str);
                // Malformed input yields identity instead of zeros, because an all-zero quaternion
                // is not a usable rotation.
                return Quaternion.identity;
            }

            Quaternion result;
            // Values are stored as read, without normalizing, so "0, 0, 0, 2" produces a
            // quaternion of length 2.
            result.x = Convert.ToSingle(splited[0], CultureInfo.InvariantCulture);
            result.y = Convert.ToSingle(splited[1], CultureInfo.InvariantCulture);
            result.z = Convert.ToSingle(splited[2], CultureInfo.InvariantCulture);
            result.w = Convert.ToSingle(splited[3], CultureInfo.InvariantCulture);
            return result;
        }
    }

}
