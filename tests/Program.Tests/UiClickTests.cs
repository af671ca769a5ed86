using Melvezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Program.Tests
{
    /// <summary>A press and release of the pointer on a screen's button, through the EventSystem, reaches its module's [Handler].</summary>
    public class UiClickTests
    {
        /// <summary>The pointer device the input module reads: the left button, over the middle of the screen.</summary>
        class Pointer : BaseInput
        {
            public bool Down;
            public override bool GetMouseButton(int button) => Down;
            public override Vector2 mousePosition => new Vector2(Screen.width, Screen.height) / 2;
        }

        [Fact]
        public void BottomMenuBattleClickAsksTheStateMachineForTheBattleScreen()
        {
            Engine.Reset();
            try
            {
                StartScene.Build();
                Engine.RunFrames(90);
                // As StartSceneModule registers it once the MainUI sub-scene is in (not loaded here: its canvases are logged as missing).
                GameSystem.RegisterModule(new ZenviRen.MainUIModule(), ModulePriority.Default);
                MVStateModule.State? asked = null;
                GameSystem.Dispatcher.RegisterHandler<MVStateModule.SwitchToState>(msg => asked = msg.State);

                // A scene's EventSystem with the project's input module, and the menu's Battle button on a canvas.
                var eventSystem = new GameObject("EventSystem", typeof(EventSystem), typeof(ZenviRen.MVStandaloneInputModule));
                var pointer = eventSystem.AddComponent<Pointer>();
                eventSystem.GetComponent<ZenviRen.MVStandaloneInputModule>().inputOverride = pointer;
                var button = new GameObject("Battle", typeof(Image), typeof(Button));
                button.transform.SetParent(new GameObject("Canvas", typeof(Canvas), typeof(GraphicRaycaster)).transform, false);
                button.AddComponent<ZenviRen.UI.UGUIAssistant>().SetEventName("MainMenu/Battle");

                Engine.Frame();
                pointer.Down = true;
                Engine.Frame();
                Assert.Null(asked);
                pointer.Down = false;
                Engine.Frame();
                // UGUIAssistant -> MVUIInputModule.MVUIClick("MainMenu/Battle") -> MainUIModule.OnBattleButton -> SwitchToState(Battle).
                Assert.Equal(MVStateModule.State.Battle, asked);
            }
            finally { Engine.Quit(); }
        }
    }
}
