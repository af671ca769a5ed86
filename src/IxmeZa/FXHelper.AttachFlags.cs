namespace IxmeZa
{
    internal partial class FXHelper
    {
        // Which layer object the effect is parented to (checked in this order).
        public bool AttachToFrontLayer;
        public bool AttachToBackLayer;
        public bool AttachToRoot;
    }
}
