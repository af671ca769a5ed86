/*
 * Fixed card image heights and their ratio, set once in the static constructor.
 */
using UnityEngine;

namespace ZenviRen.Data
{
    public static class MagicNumbers
    {
        /// <summary>
        /// 구 원본 이미지 높이
        /// </summary>
        public static readonly float OLD_CARDIMAGE_HEIGHT;
        
        /// <summary>
        /// 신 원본 이미지 높이
        /// </summary>
        public static readonly float CARDIMAGE_HEIGHT;
        
        public static readonly float OLDTOCARD_RATIO;

        static MagicNumbers()
        {
            if (true)
            {
                CARDIMAGE_HEIGHT = 1024;
                OLD_CARDIMAGE_HEIGHT = 711;
            }

            // Computed after both heights are assigned; with unassigned zeros it would be NaN.
            // Here 711 / 1024 ≈ 0.694.
            OLDTOCARD_RATIO = OLD_CARDIMAGE_HEIGHT / CARDIMAGE_HEIGHT;
        }
    }
}
