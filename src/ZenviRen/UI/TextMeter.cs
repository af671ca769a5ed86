/*
 * A meter that writes ApplyValue into a Text on the same object, formatted with the format string.
 * It also runs in edit mode.
 */
using System.Runtime.CompilerServices;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(Text))]
    [ExecuteInEditMode]
    public class TextMeter : Meter
    {
        [SerializeField]
        private Text text = default;
        [SerializeField]
        private string format = "0";
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEnable()
        {
            InitImage();
            base.OnEnable();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnApply()
        {
            text.text = ApplyValue.ToString(format);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitImage()
        {
            // Rebinds to this object's Text when the serialized one is missing or on another
            // object. This happens before base.OnEnable so the text is ready for OnApply.
            if (text == null || text.transform != transform)
            {
                text = this.GetOrAddComponent<Text>();
            }
        }
    }
}
