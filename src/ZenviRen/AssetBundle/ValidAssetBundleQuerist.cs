/*
 * Empty class that serves as the receiver for the query extension methods.
 */
using UnityEngine;

namespace ZenviRen.AssetBundle
{
    public class ValidAssetBundleQuerist
    {
    }
}
