/*
 * Platform kinds, from Windows at 0 through Etc at 5.
 */
namespace Melvezo
{
    public enum PlatformKind
    {
        Windows,
        OSX,
        Android,
        IOS,
        WebGL,
        Etc,
    }
}
