/*
 * LateUpdate callback together with an integer LateUpdatePriority.
 */
namespace Melvezo
{
    public interface ILateUpdate
    {
        int LateUpdatePriority { get; }
        void LateUpdate();
    }
}
