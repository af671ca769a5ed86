namespace Melvezo
{
    /// <summary>
    /// Marks the message protocol class that AssemblyCatalog.CreateDefaultProtocol instantiates.
    /// </summary>
    public interface ITagProtocol
    {
    }
}
