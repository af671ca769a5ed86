using System.Collections.Generic;

namespace Melvezo
{
    public partial class SceneTag
    {
        /// <summary>
        /// Tags of the active scene.
        /// </summary>
        HashSet<string> tags = new HashSet<string>();
    }
}
