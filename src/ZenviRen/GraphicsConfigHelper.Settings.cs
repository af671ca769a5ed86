using UnityEngine;

namespace ZenviRen
{
    public partial class GraphicsConfigHelper
    {
        // Whether the children are shown at each graphics quality.
        [SerializeField] private bool showChildrenWhenLowQuality = true;
        [SerializeField] private bool showChildrenWhenNormalQuality = true;
        [SerializeField] private bool showChildrenWhenHighQuality = true;
    }
}
