/*
 * Declares an empty state class deriving from Singleton of itself.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
  public class EndState : Singleton<EndState>
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public EndState() { }

  }
}
