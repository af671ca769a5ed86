using Melvezo;
using UnityEngine;

namespace Moments.Encoder
{

/// <summary>
/// Size and pixels (Color32, bottom row first) of one frame.
/// </summary>
public class GifFrame
{
    public int Width;
    public int Height;
    public Color32[] Data;
}

}
