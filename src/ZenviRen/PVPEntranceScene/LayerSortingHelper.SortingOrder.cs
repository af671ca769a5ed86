using UnityEngine;

namespace ZenviRen.PVPEntranceScene
{
    public partial class LayerSortingHelper
    {
        /// <summary>
        /// Added to the sorting order of every canvas and particle renderer under this object.
        /// </summary>
        [SerializeField] private int AdditiveSortingOrder;
    }
}
