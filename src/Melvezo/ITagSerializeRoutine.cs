namespace Melvezo
{
    /// <summary>
    /// Marks a class whose serialize routines the MessageSerializer parses at boot
    /// (Bootstrap.InitializeSerializer).
    /// </summary>
    public interface ITagSerializeRoutine
    {
    }
}
