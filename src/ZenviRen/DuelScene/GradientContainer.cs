using Melvezo.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Holds a single gradient strength value.
    /// </summary>
    public class GradientContainer
    {
        public float Strength;
    }
}
