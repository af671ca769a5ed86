/*
 * Two filter choices: This at 0 and Override at 1.
 */
namespace Melvezo
{
    public enum Filter
    {
        This,
        Override,
    }
}
