/*
 * Holds a gradient texture together with its gradient type and a strength value; only `Strength`
 * can change after construction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public class GradientContainer
    {
        public float Strength;
        public readonly Character.GradientType GradientType;
        public readonly Texture2D Texture;

        public GradientContainer(Character.GradientType gradientType, float strength, Texture2D texture)
        {
            GradientType = gradientType;
            Strength = strength;
            Texture = texture;
        }
    }
}
