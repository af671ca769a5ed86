using System;
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.AI;
using GameServerStandIn;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.Data;

namespace Program.Tests
{
    /// <summary>AI practice as the battle hub starts it: GoAIPractice, the deck choice, Story.StartAIPractice, SwitchToDuel, the Duel state.</summary>
    public class DuelFromStartTests
    {
        static IModule Find(string name) => GameSystem.FindModule(name);

        [Fact]
        public void AIPracticeFromTheBattleHubCreatesTheDuelInTheDuelState()
        {
            using var server = new StandInGameServer();
            var token = Guid.NewGuid().ToString();
            server.CreateUser(token, "Tester", "profile_01");
            bool toBattle = false, asked = false;
            // The start logs the known account in to the main menu; then the battle hub and its AI-practice button.
            LoginFlowTests.RunStart(server, token, () =>
            {
                bool idle = GameSystem.FindModule<ZenviRen.Presentation.SceneTransition>()?.InTransition() == false;
                if (!toBattle && idle && Find("MainMenuModule") != null)
                {
                    toBattle = true;
                    // The deck choice popup's prefab (Prefabs/UI/Modal/DeckSelectPopup) is not shipped: the test picks the current
                    // deck, as its select button does.
                    GameSystem.Dispatcher.RegisterHandler<ZenviRen.UI.Modal.ModalModule.OpenDeckSelectPopup>(msg => msg.OnClickSelect());
                    new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch();
                }
                else if (toBattle && !asked && idle && Find("BattleModule") != null)
                {
                    asked = true;
                    new ZenviRen.UI.Battle.BattleMessage.GoAIPractice().Dispatch(null);
                }
                // Story.StartAIPractice, CreateDuelInternal, SwitchToDuel: Duel(BeginState), CreateDuelModules, InitDuel.
                return Find("AIModule") != null && GameSystem.FindModule<DuelModule>()?.Duel != null;
            }, () =>
            {
                UnityStandIn.Engine.RunFrames(60);
                Assert.Equal(MVStateModule.State.Duel, GameSystem.FindModule<MVStateModule>().CurrentState);
                foreach (var name in new[] { "DuelSceneMainModule", "PresentationInterpreter", "TriggerShotModule", "DuelSceneEndModule", "AIPracticeDuelModule", "TurnMarkerController" })
                    Assert.True(Find(name) != null, name + " is not registered");
                var duel = GameSystem.FindModule<DuelModule>().Duel;
                Assert.Equal((DuelParameter.DuelType.PVE, PlayerNo.Player1), (duel.DuelType, duel.MyPlayerNo));
                Assert.Equal((AIMode.Disable, AIMode.AIPractice), (duel.GetAIPlayer(PlayerNo.Player1).AIMode, duel.GetAIPlayer(PlayerNo.Player2).AIMode));
                Assert.Equal(("SHIELDCommander", "SHIELDTrainingHumanoid"), (duel.UserPlayer.Leader.Name, duel.OpponentPlayer.Leader.Name));
                // Both seats play the account's deck: the one the game's table hands to new players.
                var starter = DB.InitialDeckDataRepository.Get("StarterDeck");
                foreach (var player in new[] { duel.UserPlayer, duel.OpponentPlayer })
                    Assert.Equal(starter.Cards.OrderBy(c => c), player.GetDeck().GetCards().Select(c => c.Name).OrderBy(c => c));
                // The start stops here, in the empty DuelScene: DuelSceneMainModule.InitializeDuel -> BattlefieldModule.Initialize finds no
                // "Battlefield" object, so the start presentation, DuelFactory.StartDuel and the presentation-driven turns never run.
            });
        }
    }
}
