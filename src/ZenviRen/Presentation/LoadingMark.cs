/*
 * Spins this object's transform about the back axis at a constant rate of one full turn every
 * duration seconds.
 */
using UnityEngine;

namespace ZenviRen.Presentation {
  public partial class LoadingMark : MonoBehaviour {
    [SerializeField] float duration = 1f;
    float angle;
    Transform tm;

    [Melvezo.UnityHandler]
    void Start() {
      tm = transform;
    }
    [Melvezo.UnityHandler]
    void Update() {
      // A duration of 0.5 gives 720 degrees per second, and the modulo keeps angle within 0 to
      // 360.
      angle += 360f / duration * Time.deltaTime;
      angle %= 360f;
      tm.localRotation = Quaternion.AngleAxis(angle, Vector3.back);
    }
  }

}
