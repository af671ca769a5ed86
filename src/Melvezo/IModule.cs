/*
 * Module lifecycle: registration callbacks plus Update, FixedUpdate and LastUpdate ticks.
 */
namespace Melvezo
{
    public interface IModule
    {
        void OnRegistered();
        void OnUnregistering();

        void Update();
        void FixedUpdate();
        void LastUpdate();
    }
}
