/*
 * Message target wrapper: IsHandleable checks a message against a filter, and Dispatch delivers
 * it, returning a bool.
 */
namespace Melvezo
{
    public interface IDispatchAgent
    {
        bool IsValid { get; }
        object Raw { get; }
        string Name { get; }
        IdKey Id { get; }

        bool IsHandleable(MessageCore msg, object filter);
        bool Dispatch(MessageBase msg, object filter);
    }
}
