using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// Background variant that reports itself as the colour type; the colour is set on the
    /// background image when the background is made.
    /// </summary>
    public class CharacterBoxColorBackground : CharacterBoxBackground
    {
        public CharacterBoxColorBackground(Image imageComponent, Color color) : base(imageComponent) { Image.ChangeColorTo(color); }
        public override CharacterBoxBackgroundType BackgroundType() { return CharacterBoxBackgroundType.Color; }
    }
}
