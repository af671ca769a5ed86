/*
 * Chooses between being active when a value is true (0) or false (1).
 */
namespace IxmeZa
{
    public enum ToggleActive
    {
        WhenTrue,
        WhenFalse,
    }
}
