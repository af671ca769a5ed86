// Stands in for FxPro (the camera bloom/depth-of-field effect): plain; keeps its switches and parameters, renders nothing.
using UnityEngine;

public class FxPro : MonoBehaviour
{
    /// <summary>Bloom settings, written by name through reflection by the scripts.</summary>
    public class BloomHelperParams
    {
        public float BloomIntensity = 1f;
        public float BloomThreshold = 0.8f;
        public float BloomSoftness = 1f;
        public Color BloomTint = Color.white;
        public int Quality = 1;
    }

    public bool BloomEnabled = true;
    public bool DOFEnabled;
    public BloomHelperParams BloomParams = new BloomHelperParams();
}
