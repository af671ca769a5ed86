/*
 * Base type holding PendingArg, which bundles a handler with its delegate info, descriptor and
 * filter; a non-null Handler marks registration.
 */
using System.Runtime.CompilerServices;

using UnityEngine;

namespace Melvezo {
    public class HandlerGroupBase
    {

        protected struct PendingArg
        {
            public HandlerBase Handler;
            public DelegateInfo DgInfo;
            public HandlerDesc Desc;
            public object Filter;

            public bool IsRegisteringArg => this.Handler != null;
        }
    }
}
