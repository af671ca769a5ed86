/*
 * Shows or hides an objective display of the given type with one message that carries both a text
 * key and a literal text.
 */
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SetObjectiveControllerShot : PresentationShotBase
    {
        /// <summary> 引数付きコンストラクタ </summary>
        public SetObjectiveControllerShot(
            ObjectiveControllerType type,
            string textKey,
            string text,
            bool isShow) : base()
        {
            this.messages.Add(this.duration, new SetObjectiveControllerMessage()
            {
                Type = type,
                TextKey = textKey,
                Text = text,
                IsShow = isShow,
            });
        }
    }
}
