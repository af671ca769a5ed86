using Melvezo;
using UnityEngine;
using UnityStandIn;
using Xunit;
using ZenviRen.UI.Guild;
using ZenviRen.UI.Modal;

namespace Program.Tests
{
    /// <summary>Screens' modules: the entrance's slot effect, the scene transition, the guild scene's requests.</summary>
    public class ScreenModuleTests
    {
        [Fact]
        public void SlotEffectPlayedBeforeItsInitializeIsStillInitializedAndPlaysLater()
        {
            Engine.Reset();
            GameSystem.Initialize();
            try
            {
                var slots = new GameObject("Slots");
                slots.transform.SetParent(new GameObject("SlotLayer").transform, false);
                new GameObject("SlotEffect", typeof(ZenviRen.Presentation.PlayableDirectorHelper)).transform.SetParent(new GameObject("EntranceRoot").transform, false);
#pragma warning disable CS0612 // SlotEffect is marked obsolete
                var effect = new ZenviRen.PVPEntranceScene.SlotEffect();
#pragma warning restore CS0612
                GameSystem.RegisterModule(effect);
                effect.Play(); // too early: only logged
                effect.Initialize();
                effect.Play();
                Assert.True(slots.activeSelf);
            }
            finally { GameSystem.Cleanup(); }
        }

        [Fact]
        public void TransitionWithTheNoneEffectRunsTheCallersCallbacksOnceTheSceneIsLoaded()
        {
            Engine.Reset();
            try
            {
                StartScene.Build();
                Engine.RunFrames(90);
                bool loaded = false, transited = false;
                new ZenviRen.Presentation.SceneTransition.TransitSceneMessage
                {
                    NextSceneName = "MainMenuScene",
                    TransitionType = ZenviRen.Presentation.Transition.EffectType.None,
                    OnLoadComplete = () => loaded = true,
                    OnTransitComplete = () => transited = true,
                }.Dispatch();
                Engine.RunFrames(30);
                Assert.Equal("MainMenuScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.True(loaded && transited);
            }
            finally { Engine.Quit(); }
        }
    }
}
