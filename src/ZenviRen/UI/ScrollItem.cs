/*
 * Base class for items shown in an MVScrollRect. Each item holds the index it was assigned, which
 * is -1 until set, and takes its data through the abstract SetData. UpdateItem does nothing by
 * default and may be overridden to react to scroll updates.
 */
using System.Runtime.CompilerServices;

namespace ZenviRen.UI
{
    public abstract class ScrollItem : MVUIPartBehaviour, IScrollItem
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ScrollItem()
        {
            
        }
        private int index = -1;
        
        public int Index
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => index;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => index = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void UpdateItem(MVScrollRect.ScrollUpdateData updateData)
        {
            
        }

        public abstract void SetData(IScrollItemData scrollData);
    }
}
