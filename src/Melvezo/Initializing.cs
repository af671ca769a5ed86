/*
 * Declares an empty state class deriving from Singleton of itself.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
  public class Initializing : Singleton<Initializing>
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Initializing() { }

  }
}
