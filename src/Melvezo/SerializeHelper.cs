/*
 * Encodes and decodes a fixed set of types to binary streams with BinaryWriter and BinaryReader.
 * Types lists what may be synchronized, and TypeToMinSize gives the fewest bytes each encoding can
 * occupy. Filters are written as an Int16 tag followed by a payload chosen by the filter's runtime
 * type. Vectors and quaternions are written as 32-bit floats in x, y, z, w order, and each
 * Deserialize reads them back in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Melvezo.GameSystem;
using UnityEngine;

namespace Melvezo
{
    public class SerializeHelper
    {
        /// <summary>
        /// By declaration order String is 0, Token is 1 and None is 2; these numbers are the tags
        /// on the wire.
        /// </summary>
        private enum FilterType
        {
            String, Token, None,
        }

        // Types에 담긴 타입들만 네트워크 안에서 동기화할 수 있습니다.
        public static Type[] Types =
        {
            typeof(Type),
            typeof(Vector2),
            typeof(Vector3),
            typeof(Vector4),
            typeof(Quaternion),
            typeof(IdKey),
        };

        /// <summary>
        /// Type maps to 1 because BinaryWriter.Write(string) emits a length prefix of at least one
        /// byte, so an empty name still takes 1 byte. The others are four bytes per float
        /// component, for example Vector3 = 4 * 3 = 12, and 8 bytes for IdKey.
        /// </summary>
        public static Dictionary<Type, int> TypeToMinSize;

        static SerializeHelper()
        {
            TypeToMinSize = new Dictionary<Type, int>();
            TypeToMinSize.Add(typeof(Type), 1);
            TypeToMinSize.Add(typeof(Vector2), sizeof(float) * 2);
            TypeToMinSize.Add(typeof(Vector3), sizeof(float) * 3);
            TypeToMinSize.Add(typeof(Vector4), sizeof(float) * 4);
            TypeToMinSize.Add(typeof(Quaternion), sizeof(float) * 4);
            TypeToMinSize.Add(typeof(IdKey), sizeof(long));
        }

        public static bool IsSupported(Type type)
        {
            return Types.Contains(type);
        }

        public static int GetMinSize(Type type)
        {
            return TypeToMinSize.GetOrDefault(type);
        }

        /// <summary>
        /// Example: filter "ab" becomes a 2-byte tag 0, a 1-byte length 2 and two UTF-8 bytes, 5
        /// bytes in all. Null or any type other than string and TokenFilter writes only tag 2.
        /// </summary>
        public static void WriteFilter(BinaryWriter writer, object filter)
        {
            string autoKey = filter as string;
            if (autoKey != null)
            {
                writer.Write((Int16)FilterType.String);
                writer.Write(autoKey);
                return;
            }

            var token = filter as TokenFilter;
            if (token != null)
            {
                writer.Write((Int16)FilterType.Token);
                // ReadFilter reads this payload back with ReadInt32.
                writer.Write(token.Value);
                return;
            }

            writer.Write((Int16)FilterType.None);
        }

        public static object ReadFilter(BinaryReader reader)
        {
            // Any tag other than String or Token, including None, yields null.
            var filterType = (FilterType)reader.ReadInt16();
            if (filterType == FilterType.String)
            {
                return reader.ReadString();
            }

            if (filterType == FilterType.Token)
            {
                int value = reader.ReadInt32();
                // The stream carries only the integer; the token object itself is obtained from
                // GameSystem.ChannelMaster.
                return GameSystem.ChannelMaster.SpawnToken(value);
            }

            return null;
        }

        public static void Serialize(BinaryWriter writer, Type target)
        {
            // Only the type name is written; the matching Deserialize has to resolve it back to a
            // Type.
            writer.Write(target.FullName);
        }

        public static void Deserialize(BinaryReader reader, out Type target)
        {
            string typeName = reader.ReadString();
            // The name is not assembly-qualified, so Type.GetType only finds types in the calling
            // assembly or mscorlib; otherwise the loaded assemblies are searched, and target is null if none has it.
            target = Type.GetType(typeName)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
        }

        public static void Serialize(BinaryWriter writer, Vector2 target)
        {
            writer.Write(target.x);
            writer.Write(target.y);
        }

        public static void Deserialize(BinaryReader reader, out Vector2 target)
        {
            // Each float takes 4 bytes, so a Vector2 consumes 8 bytes, matching its TypeToMinSize
            // entry.
            target.x = reader.ReadSingle();
            target.y = reader.ReadSingle();
        }

        public static void Serialize(BinaryWriter writer, Vector3 target)
        {
            writer.Write(target.x);
            writer.Write(target.y);
            writer.Write(target.z);
        }

        public static void Deserialize(BinaryReader reader, out Vector3 target)
        {
            target.x = reader.ReadSingle();
            target.y = reader.ReadSingle();
            target.z = reader.ReadSingle();
        }

        public static void Serialize(BinaryWriter writer, Vector4 target)
        {
            writer.Write(target.x);
            writer.Write(target.y);
            writer.Write(target.z);
            writer.Write(target.w);
        }

        public static void Deserialize(BinaryReader reader, out Vector4 target)
        {
            target.x = reader.ReadSingle();
            target.y = reader.ReadSingle();
            target.z = reader.ReadSingle();
            target.w = reader.ReadSingle();
        }

        public static void Serialize(BinaryWriter writer, Quaternion target)
        {
            // The raw components are written without normalization, so the quaternion is
            // reproduced exactly as stored.
            writer.Write(target.x);
            writer.Write(target.y);
            writer.Write(target.z);
            writer.Write(target.w);
        }

        public static void Deserialize(BinaryReader reader, out Quaternion target)
        {
            target.x = reader.ReadSingle();
            target.y = reader.ReadSingle();
            target.z = reader.ReadSingle();
            target.w = reader.ReadSingle();
        }

        public static void Serialize(BinaryWriter writer, IdKey key)
        {
            // The cast to long fixes the encoding at 8 bytes, matching TypeToMinSize.
            writer.Write((long)key);
        }
    }
}
