using System.Collections.Generic;
using Melvezo;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Base for listeners that register with the game system on construction and remove themselves
    /// through Destroy.
    /// </summary>
    public class DynamicHandlerBase
    {
        private List<DynamicHandlerBase> dynamicHandlers;

        protected DynamicHandlerBase()
        {
            GameSystem.RegisterObject(this, null);
        }

        public void Initialize(List<DynamicHandlerBase> cHandlers)
        {
            dynamicHandlers = cHandlers;
            dynamicHandlers.Add(this);
        }

        /// <summary>
        /// Destroy must follow Initialize, since the shared list is assigned there; OnDestroy runs
        /// last so cleanup happens after unregistering.
        /// </summary>
        public void Destroy()
        {
            dynamicHandlers.Remove(this);
            GameSystem.UnregisterObject(this, null);
            OnDestroy();
        }

        public virtual void OnDestroy()
        {
        }
    }
}
