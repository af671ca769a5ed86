/*
 * Holds one shared T per closed generic type, created eagerly through T's parameterless
 * constructor.
 */
namespace Melvezo
{
    public class Singleton<T>
       where T : new()
    {
        public static T Single = new T();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Singleton()
        {
        }

    }

}
