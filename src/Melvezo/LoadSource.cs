/*
 * Where loaded data came from: none, web, latest cache or offline cache.
 */
namespace Melvezo
{
    public enum LoadSource
    {
        None,
        Web,
        LatestCache,
        OfflineCache,
    }
}
