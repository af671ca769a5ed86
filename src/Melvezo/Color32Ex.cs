using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Unity의 Color32 클래스를 확장합니다.
    /// </summary>
    public static class Color32Ex
    {
        /// <summary>
        /// [0..255] 범위의 R, G, B 값으로 초기화된 Color32 인스턴스를 생성 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color32 FromInt(int r, int g, int b)
        {
            // Each int is cast to byte without a check, so values outside 0..255 keep only their
            // low 8 bits (256 becomes 0, -1 becomes 255). Alpha is always fully opaque.
            return new Color32((byte)r, (byte)g, (byte)b, 255);
        }

        /// <summary>
        /// [0..255] 값을 가지는 R, G, B, A 값으로 초기화된 Color32 인스턴스를 생성 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color32 FromInt(int r, int g, int b, int a)
        {
            // Same unchecked byte cast as the three-channel overload, which applies to alpha as
            // well.
            return new Color32((byte)r, (byte)g, (byte)b, (byte)a);
        }

        /// <summary>
        /// 어떤 Color32 값이 동일한지 비교 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Equals(Color32 lhs, Color32 rhs)
        {
            // Compares the four channels one by one, so two colours are equal only when all of r,
            // g, b and a match exactly.
            return (lhs.r == rhs.r) && (lhs.g == rhs.g) && (lhs.b == rhs.b) && (lhs.a == rhs.a);
        }

        /// <summary>
        /// 0xAARRGGBB 값으로 표현된 색상 값을 Color32 값으로 변환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color32 FromUIntARGB(uint value)
        {
            // The local names do not match the channels they feed: the variable b holds bits
            // 16..23 (RR) and r holds bits 0..7 (BB).
            byte a = (byte)((value & 0xFF000000) >> 24);
            byte b = (byte)((value & 0x00FF0000) >> 16);
            byte g = (byte)((value & 0x0000FF00) >> 8);
            byte r = (byte)((value & 0x000000FF) >> 0);

            // Arguments are in Color32(r, g, b, a) order, so 0xFF112233 gives r=0x11, g=0x22,
            // b=0x33, a=0xFF.
            return new Color32(b, g, r, a);
        }

        /// <summary>
        /// 0xRRGGBBAA 값으로 표현된 색상 값을 Color32 값으로 변환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color32 FromUIntRGBA(uint value)
        {
            // Here the local names are shifted by one channel: a holds the top byte, which is red
            // in 0xRRGGBBAA.
            byte a = (byte)((value & 0xFF000000) >> 24);
            byte b = (byte)((value & 0x00FF0000) >> 16);
            byte g = (byte)((value & 0x0000FF00) >> 8);
            byte r = (byte)((value & 0x000000FF) >> 0);

            // 0x11223344 gives r=0x11, g=0x22, b=0x33, a=0x44. The swapped local names make this
            // order correct.
            return new Color32(a, b, g, r);
        }

        /// <summary>
        /// [0..1] 범위의 R, G, B, A 값으로 초기화된 Color32 인스턴스를 생성 반환 합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color32 FromFloat(float r, float g, float b, float a)
        {
            // Multiplying by 255 and casting truncates toward zero, so 1.0 gives 255 but 0.5 gives
            // 127, not 128.
            return new Color32((byte)(255 * r), (byte)(255 * g), (byte)(255 * b), (byte)(255 * a));
        }
    }
}
