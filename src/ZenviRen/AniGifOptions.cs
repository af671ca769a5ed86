/*
 * Static GIF capture settings exposed as a development variable group, split into sections by
 * separator attributes.
 */
using Melvezo;

using UnityEngine;

namespace ZenviRen
{
    [DevVariableGroup]
    public static class AniGifOptions
    {
        public static int Repeat;
        [DevVariableSeparator]
        public static GifCaptureMode CaptureMode;
        public static float MarginLeft;
        public static float MarginTop;
        public static float MarginRight;
        public static float MarginBottom;
        [DevVariableSeparator]
        public static int ImageWidth;
        public static int ImageHeight;
        /// <summary>
        /// Only frame rate and quality have starting values; the other fields start at their type
        /// defaults.
        /// </summary>
        public static int FrameRate = 15;
        public static int Quality = 20;
    }
}
