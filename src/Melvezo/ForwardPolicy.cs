/*
 * Forwarding policy; Default is an alias for AlwaysForward, value 0.
 */
namespace Melvezo
{
    public enum ForwardPolicy
    {
        AlwaysForward,
        ForwardIfNotHandled,
        Default = AlwaysForward,
    }
}
