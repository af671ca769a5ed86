/*
 * Applies the serialized X and Y scale to this object's transform on Awake, with Z fixed at 1, in
 * the editor as well as in play mode.
 */
using UnityEngine;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public partial class SelectorBox : MonoBehaviour
    {
        [SerializeField] private float scaleX = 1f;
        [SerializeField] private float scaleY = 1f;
        private void Awake()
        {
            this.gameObject.transform.localScale = new Vector3(this.scaleX, this.scaleY, 1.0f);
        }

        void Start()
        {
        }
    }
}
