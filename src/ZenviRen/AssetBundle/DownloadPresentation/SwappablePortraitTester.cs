/*
 * Runs in edit mode and removes itself as soon as play starts. ClearChildren destroys every
 * descendant of TestTarget, including inactive ones, but keeps TestTarget itself.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace ZenviRen.AssetBundle.DownloadPresentation {
    [ExecuteInEditMode]
    public partial class SwappablePortraitTester : MonoBehaviour {
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Awake() {
            if (Application.isPlaying) Destroy(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DisableInPlayMode]
        public void ClearChildren() {
            if (TestTarget != null) {
                // GetComponentsInChildren includes TestTarget's own transform, so Except drops it.
                // ToList takes a snapshot before anything is destroyed.
                List<Transform> children = TestTarget.gameObject.GetComponentsInChildren<Transform>(true).Except(new[] { TestTarget.transform }).ToList();
                foreach (Transform child in children) {
                    // DestroyImmediate is used because deferred Destroy is not allowed in edit
                    // mode.
                    DestroyImmediate(child.gameObject);
                }
            }
        }
    }
}
