using UnityEngine;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// Background variant that reports itself as the colour type; the colour itself lives on the
    /// character box template.
    /// </summary>
    public class CharacterBoxColorBackground : CharacterBoxBackground
    {
        public override CharacterBoxBackgroundType BackgroundType() { return CharacterBoxBackgroundType.Color; }
    }
}
