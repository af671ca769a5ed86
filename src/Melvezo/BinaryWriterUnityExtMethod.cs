/*
 * Extension overloads that encode Unity vectors, quaternions and matrices as consecutive floats
 * through BinaryWriter.Write(float), at 4 bytes per component. Component order is the contract
 * shared with the Read methods in BinaryReaderUnityExtMethod. Changing the order here without
 * changing it there corrupts every value read back. Nothing is written besides the raw components:
 * no length, tag or padding.
 */
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public static class BinaryWriterUnityExtMethod
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(this BinaryWriter writer, Matrix4x4 m)
        {
            // Row-major order: m00, m01, m02, m03 first, then row 1, and so on. ReadMatrix4x4
            // expects exactly this order.
            writer.Write(m.m00);
            writer.Write(m.m01);
            writer.Write(m.m02);
            writer.Write(m.m03);

            writer.Write(m.m10);
            writer.Write(m.m11);
            writer.Write(m.m12);
            writer.Write(m.m13);

            writer.Write(m.m20);
            writer.Write(m.m21);
            writer.Write(m.m22);
            writer.Write(m.m23);

            writer.Write(m.m30);
            writer.Write(m.m31);
            writer.Write(m.m32);
            writer.Write(m.m33);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(this BinaryWriter writer, Vector2 v)
        {
            writer.Write(v.x);
            writer.Write(v.y);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(this BinaryWriter writer, Vector3 v)
        {
            writer.Write(v.x);
            writer.Write(v.y);
            writer.Write(v.z);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(this BinaryWriter writer, Vector4 v)
        {
            writer.Write(v.x);
            writer.Write(v.y);
            writer.Write(v.z);
            writer.Write(v.w);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(this BinaryWriter writer, Quaternion q)
        {
            // x, y, z, w order with w last, the same as ReadQuaternion. The value is written as
            // given, without normalization.
            writer.Write(q.x);
            writer.Write(q.y);
            writer.Write(q.z);
            writer.Write(q.w);
        }
    }
}
