using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// The repository's inspector fields and its name map: every listed resource (and the contents of
    /// listed ObjectLists) by its name.
    /// </summary>
    public partial class Repository
    {
        /// <summary>
        /// The main repository of the scene; combining repositories merge into it.
        /// </summary>
        public static Repository Singleton;

        /// <summary>
        /// Merge into the main repository instead of becoming it.
        /// </summary>
        public bool Combine;

        /// <summary>
        /// Set in the inspector to re-run Arrange on the next Update.
        /// </summary>
        public bool ArrangeNow;

        public List<UnityEngine.Object> Resources = new List<UnityEngine.Object>();

        Dictionary<string, UnityEngine.Object> NameMap = new Dictionary<string, UnityEngine.Object>();
    }
}
