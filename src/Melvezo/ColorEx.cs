/*
 * Builds Unity colors from 0–255 integer channels, or from an alpha-first eight-digit hex string,
 * by dividing each channel by 255.
 */
using UnityEngine;

namespace Melvezo
{
    public static class ColorEx
    {
        public static Color FromInt(int r, int g, int b)
        {
            return new Color(r / 255.0f, g / 255.0f, b / 255.0f);
        }

        public static Color FromInt(int r, int g, int b, int a)
        {
            return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
        }

        public static Color FromARGB(string str)
        {
            // A ten-character string loses its first two characters. Any other length except eight
            // logs and returns black. Non-hex digits throw from uint.Parse.
            if (str.Length == 10) str = str.Substring(2);
            if (str.Length != 8)
            {
                Debug.LogError("ColorEx.FromARGB(): Invalid Format: " + str);
                return Color.black;
            }

            var color = uint.Parse(str, System.Globalization.NumberStyles.HexNumber);

            // "FF8000C0" gives a=255, r=128, g=0, b=192.
            var a = (byte)(color >> 24);
            var r = (byte)((color & 0xff0000) >> 16);
            var g = (byte)((color & 0xff00) >> 8);
            var b = (byte)(color & 0xff);
            return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
        }
    }
}
