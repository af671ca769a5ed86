/*
 * Extension methods that decode Unity vectors, quaternions and matrices from a BinaryReader as
 * consecutive 4-byte floats, each read through BinaryReader.ReadSingle. The field order matches
 * the Write overloads in BinaryWriterUnityExtMethod, so a value written there reads back unchanged
 * here. The methods keep no state. Callers must read values in the same sequence they were
 * written, because the stream has no type markers.
 */
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public static class BinaryReaderUnityExtMethod
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Matrix4x4 ReadMatrix4x4(this BinaryReader reader)
        {
            // The matrix is read row by row, 64 bytes in all: a stream holding 1..16 gives
            // m00..m03 = 1..4 and m10 = 5. If the stream ends part way, ReadSingle throws
            // EndOfStreamException, and the floats already read stay consumed.
            Matrix4x4 m = new Matrix4x4();

            m.m00 = reader.ReadSingle();
            m.m01 = reader.ReadSingle();
            m.m02 = reader.ReadSingle();
            m.m03 = reader.ReadSingle();
            m.m10 = reader.ReadSingle();
            m.m11 = reader.ReadSingle();
            m.m12 = reader.ReadSingle();
            m.m13 = reader.ReadSingle();
            m.m20 = reader.ReadSingle();
            m.m21 = reader.ReadSingle();
            m.m22 = reader.ReadSingle();
            m.m23 = reader.ReadSingle();
            m.m30 = reader.ReadSingle();
            m.m31 = reader.ReadSingle();
            m.m32 = reader.ReadSingle();
            m.m33 = reader.ReadSingle();

            return m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector2 ReadVector2(this BinaryReader reader)
        {
            // Vector2 uses 8 bytes, Vector3 uses 12 and Vector4 uses 16, with components always in
            // x, y, z, w order.
            Vector2 v = new Vector2();

            v.x = reader.ReadSingle();
            v.y = reader.ReadSingle();

            return v;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 ReadVector3(this BinaryReader reader)
        {

            Vector3 v = new Vector3();

            v.x = reader.ReadSingle();
            v.y = reader.ReadSingle();
            v.z = reader.ReadSingle();
            
            return v;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector4 ReadVector4(this BinaryReader reader)
        {
            Vector4 v = new Vector4();

            v.x = reader.ReadSingle();
            v.y = reader.ReadSingle();
            v.z = reader.ReadSingle();
            v.w = reader.ReadSingle();
            
            return v;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Quaternion ReadQuaternion(this BinaryReader reader)
        {
            // w comes last and the result is not normalized, so the quaternion comes back exactly
            // as it was stored.
            Quaternion q = new Quaternion();

            q.x = reader.ReadSingle();
            q.y = reader.ReadSingle();
            q.z = reader.ReadSingle();
            q.w = reader.ReadSingle();

            return q;
        }
    }
}
