/*
 * Declares an empty state class deriving from Singleton of itself.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
  public class Updating : Singleton<Updating>
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Updating() { }

  }
}
