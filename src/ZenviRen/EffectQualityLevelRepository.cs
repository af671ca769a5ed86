/*
 * Decides whether a particle effect may play at the current quality setting. It does this by
 * looking up two names in a fixed table: the effect's shader name and the particle system's own
 * name. The static constructor fills the table with harm levels. IsAvailable takes the higher of
 * the two levels and compares it with the public, writable QualityLimit. Names not in the table
 * count as level 0.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Linq;
using Melvezo;

namespace ZenviRen
{
    public static class EffectQualityLevelRepository
    {
        /// <summary>
        /// Keys are either shader names or particle system names with their instance suffixes
        /// removed, and values are harm levels. Every entry here is 10, so with QualityLimit at 10
        /// every effect passes.
        /// </summary>
        static private Dictionary<string, int> qualityLevelDB;

        public static int QualityLimit;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static EffectQualityLevelRepository() 
        {
            qualityLevelDB = new Dictionary<string, int>();

            qualityLevelDB["Shader Forge/ETC/Fx_Gaussianblur"] = 10;
            qualityLevelDB["Fx_Duel_SlotResource_Discover"] = 10;
            
            QualityLimit = 10;
            
            qualityLevelDB["Shader Forge/ETC/FX_add_Distortion_ring"] = 10;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool IsAvailable(ParticleSystem ps)
        {
            return GetQualityLevelOf(ps) <= QualityLimit;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static private int GetQualityLevelOf(ParticleSystem ps)
        {
            // Uses the first Renderer on the same GameObject and reads its material's shader.
            Material material = ps.GetComponent<Renderer>().material;

            string shaderName = material.shader.name;
            // Strips " (Instance)" and then "(Clone)", so "Fx_Duel_SlotResource_Discover(Clone)"
            // becomes the table key and gets level 10.
            string psName = ps.name.RemoveSuffix(" (Instance)").RemoveSuffix("(Clone)");

            int shaderQualityLevel = CalculateQualityLevelOf(shaderName);
            int psQualityLevel = CalculateQualityLevelOf(psName);

            // The stricter of the two lookups wins. For example, a listed shader (10) on an
            // unlisted effect (0) gives 10.
            return Mathf.Max(psQualityLevel, shaderQualityLevel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static private int CalculateQualityLevelOf(string shaderOrEffectName)
        {
            // The ContainsKey check comes first, so the indexer only runs for names that are
            // present and cannot throw on a missing key.
            return IsNotPerformanceHarmful(shaderOrEffectName) ? 0 : qualityLevelDB[shaderOrEffectName];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsNotPerformanceHarmful(string shaderOrEffectName)
        {
            return false == qualityLevelDB.ContainsKey(shaderOrEffectName);
        }
    }
}
