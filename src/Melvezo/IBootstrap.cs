/*
 * Startup contract: BeginHook and EndHook, plus separate initialize calls for the system,
 * environment, assembly catalog, serializer, watcher and module.
 */
namespace Melvezo
{
    public interface IBootstrap
    {
        void BeginHook();
        void EndHook();

        void InitializeSystem();
        void InitializeEnvironment();
        void InitializeAssemblyCatalog(AssemblyCatalog catalog);
        void InitializeSerializer(MessageSerializer serializer);
        void InitializeWatcher();
        void InitializeModule();
    }
}
