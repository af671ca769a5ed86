
namespace ZenviRen.Cutscene.Take
{
    /// <summary>
    /// Opening step. Unless turned off, it queues showing the dim.
    /// </summary>
    public class Start : TakeBase
    {
        protected bool showDim = true;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Start()
        { }

        /// <summary>
        /// showDim false leaves the dim as it is (AdjustTakes passes DialogueSetting's flag).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Start(bool showDim)
        {
            this.showDim = showDim;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            if (showDim)
            {
                controller.AddShot(dialogue.ShowDim);
            }
        }
    }

    /// <summary>
    /// Closing step. It always queues hiding the dim.
    /// </summary>
    public class End : TakeBase
    {
        protected bool showDim = true;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public End()
        { }

        /// <summary>
        /// showDim false leaves the dim as it is (AdjustTakes passes DialogueSetting's flag).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public End(bool showDim)
        {
            this.showDim = showDim;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // this는 END이므로 ShowBoxAll을 지우기는 어렵지만 상황에 따라 WorldMap에서는 사라지고, BattleFiled에서는 나타나는 경우가 있어
            // 위 둘을 구분한다.
            if (dialogue is WorldmapDialogue && showDim)  
            {
                controller.AddShot(dialogue.HideBoxAll);
            }

            controller.AddShot(dialogue.HideDim);
        }
    }
}
