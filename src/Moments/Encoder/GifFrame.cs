using Melvezo;
using UnityEngine;

namespace Moments.Encoder
{

/// <summary>
/// Holds only the size of one frame, not its pixels.
/// </summary>
public class GifFrame
{
    public int Width;
    public int Height;
}

}
