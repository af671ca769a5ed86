/*
 * Lists rankers in a scroll view, filling it from a SetList message and then centring the entry at
 * startIndex.
 */
using System.Collections;
using System.Collections.Generic;

using Melvezo;

using ZenviRen.UI;

namespace ZenviRen.UI.ArenaPreparation
{
    public class RankerList : MVUIPartBehaviour
    {
        public class SetList : MessageBase
        {
            public List<IScrollItemData> List;
            public int startIndex;
        }
        
        [SceneObject("./")] 
        MVScrollRect scrollRect;

        protected override void Awake()
        {
            base.Awake();
            scrollRect.Init();
        }

        [Handler]
        IEnumerator Handler(SetList msg)
        {
            scrollRect.SetData(msg.List);
            // Waits one fixed update after SetData so the new items exist before scrolling to one
            // of them.
            yield return WaitFor.FixedUpdate();

            scrollRect.MoveToItem(msg.startIndex, MVScrollRect.SnapPosition.Center, 0.5f);
        }
    }
}
