using UnityEngine;

namespace Melvezo
{
    public partial class AniGifModule
    {
        /// <summary>
        /// Read-back texture of the output size that each captured frame is copied into.
        /// </summary>
        Texture2D frameTex;
    }
}
