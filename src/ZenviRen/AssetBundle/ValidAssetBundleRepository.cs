/*
 * Contract that lists the valid asset bundle names and refreshes them through Update.
 */
using System.Collections.Generic;

namespace ZenviRen.AssetBundle
{
    public interface ValidAssetBundleRepository
    {
        List<string> ValidAssetBundleNames();
        void Update();
    }
}
