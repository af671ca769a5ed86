using UnityEngine;

namespace Melvezo
{
    public partial class Rotator
    {
        /// <summary>
        /// Degrees per second around each local axis.
        /// </summary>
        public Vector3 Speed;

        Transform tr;
    }
}
