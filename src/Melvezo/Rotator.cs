/*
 * Spins its transform each frame by Speed, in Euler degrees per second in local space; a Speed of
 * (0, 90, 0) makes a quarter turn per second about local Y.
 */
using UnityEngine;

namespace Melvezo
{
    [AddComponentMenu("SUF/Rotator")]
    public partial class Rotator : MonoBehaviour
    {
        void Awake()
        {
            tr = GetComponent<Transform>();
        }

        void Update()
        {
            Quaternion rot = tr.localRotation;
            var eulerArgles = rot.eulerAngles;

            eulerArgles += this.Speed * Time.deltaTime;

            tr.localRotation = Quaternion.Euler(eulerArgles);
        }
    }
}
