/*
 * Two static checks used to decide regional shop behaviour. Each first compares the country value
 * on the ToyModule, when that module is found, with a fixed code, and otherwise falls back to an
 * override.
 */
using Melvezo;
using System.Runtime.CompilerServices;

namespace ZenviRen.UI.Shop
{
    static class ShopHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool IsJapan()
        {
            var toyModule = GameSystem.FindModule<ToyModule>();
            if (toyModule != null && (int)toyModule.Country == 392)
                return true;

            // The InJapan config flag, default false, forces true even when ToyModule is missing
            // or reports another country.
            if (GameSystem.Config.GetBool("InJapan", false))
                return true;

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool IsKorea()
        {
            var toyModule = GameSystem.FindModule<ToyModule>();
            if (toyModule != null && (int)toyModule.Country == 410)
                return true;

            // Inside the editor this returns true whatever the module reports.
            if (UnityPlatform.IsEditor)
                return true;

            return false;
        }
    }
}
