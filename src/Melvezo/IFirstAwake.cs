/*
 * FirstAwake callback together with an integer FirstAwakePriority.
 */
namespace Melvezo
{
    public interface IFirstAwake
    {
        int FirstAwakePriority { get; }
        void FirstAwake();
    }
}
