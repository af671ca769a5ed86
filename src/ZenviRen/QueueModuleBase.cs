/*
 * An abstract queue module that requires start-wait and cancel methods and defines an empty
 * back-button lock message.
 */
using Melvezo;

namespace ZenviRen
{
    public abstract class QueueModuleBase : Module
    {
        public class LockBackButton : MessageBase
        {
        }

        public abstract void StartWait();
        public abstract void Cancel();
    }
}
