using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityStandIn;
using Xunit;


namespace Program.Tests
{
    /// <summary>The start as the Player runs it: the first scene, then frames.</summary>
    public class StartTests
    {
        [Fact]
        public void BootGoesFromSplashToTheBootstrapLookup()
        {
            var errors = new List<string>();
            Engine.Reset();
            System.Action<string, string, LogType> onLog = (msg, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(msg); };
            Engine.LogReceived += onLog;
            try
            {
                StartScene.Build();
                // SplashLoader hands over to FirstAwake on its 15th frame.
                Engine.RunFrames(20);
            }
            finally { Engine.LogReceived -= onLog; }

            var execution = GameObject.Find("Execution");
            Assert.NotNull(execution);
            var initial = execution.GetComponent(StartScene.Script("Melvezo.InitialExecution"));
            Assert.NotNull(initial);
            Assert.Equal("MVEditorBootstrap", initial.GetType().GetField("BootstrapName").GetValue(initial));
            Assert.DoesNotContain(errors, e => e.Contains("There is No LastExecution"));

            // InitializeBootstrap looked the class up: it either made the bootstrap or said that it found no such class.
            var bootstrap = initial.GetType().GetField("bootstrap", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(initial);
            bool lookedUp = bootstrap != null || errors.Exists(e => e.Contains("InitializeBootstrap(): No such Bootstrap class: MVEditorBootstrap"));
            Assert.True(lookedUp, "the boot stopped before InitialExecution looked up its bootstrap: " + string.Join(" | ", errors));
            if (bootstrap != null) Assert.Equal("MVEditorBootstrap", bootstrap.GetType().Name);
        }

        [Fact]
        public void BootstrapModulesRunTheStateMachineMessagesAndChores()
        {
            Engine.Reset();
            try
            {
                StartScene.Build();
                Engine.RunFrames(90);

                // MVBootstrap registered MVStateModule, whose FSM entered the first scene's state; its BeginState registered
                // StartSceneModule, whose loading chore waited across frames for MVSceneLoadModule's LoadCompleted message
                // for SoundScene and then registered the sound and transition modules.
                var states = Melvezo.GameSystem.FindModule<MVStateModule>();
                Assert.NotNull(states);
                Assert.Equal(MVStateModule.State.Start, states.CurrentState);
                Assert.NotNull(Melvezo.GameSystem.FindModule<ZenviRen.Presentation.SceneTransition>());
            }
            finally { Engine.Quit(); }
        }
    }
}
