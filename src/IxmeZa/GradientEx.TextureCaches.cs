namespace IxmeZa
{
    using System.Collections.Generic;
    using UnityEngine;

    public static partial class GradientEx
    {
        // Gradient textures by gradient key, without and with alpha.
        private static Dictionary<string, WeakReference<Texture2D>> colorOnlyCache;
        private static Dictionary<string, WeakReference<Texture2D>> withAlphaCache;
    }
}
