/*
 * A list of Unity objects, whose contents Repository maps by name.
 */
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace Melvezo
{
    public partial class ObjectList
    {
        public List<Object> Objects;
    }
}
