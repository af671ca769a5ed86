/*
 * Declares an empty state class deriving from Singleton of itself.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
  public class BeginState : Singleton<BeginState>
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BeginState() { }

  }
}
