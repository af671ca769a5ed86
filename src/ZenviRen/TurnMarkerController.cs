/*
 * Shows the turn marker and turn countdown during a duel, and ends the local player's main phase
 * when the countdown runs out. SetTurnData runs once per turn: it records whose turn it is and
 * replaces the timer chore with a fresh coroutine, then sets the marker's visibility and turn
 * text. A StartTurnTimerMessage sets the deadline and calls Execute on that chore. The chore
 * redraws one side's timer every frame until the deadline passes, then calls EndTurnByTimeout.
 * isMyTurn, mainPhaseEndTime and updateText are shared, and the start handler does nothing until
 * SetTurnData has created the chore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Melvezo;
using EvtaRel;
using EvtaRel.Duel;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.UI.StateSelector;
using EvtaRel.Duel.Action;


namespace ZenviRen
{
    public partial class TurnMarkerController : Module
    {
        /// <summary>
        /// Each side has a matching set of widgets: a group whose state is switched, a
        /// minutes:seconds text, and a seconds text with a hundredths text beneath it.
        /// </summary>
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/OpponentTurnGroup")]
        private StateSelector_V3    opponentTurnGroup;
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/OpponentTurnGroup/TimerBG/TimerText")]
        private Text                turnOpponentTimerText;
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/OpponentTurnGroup/TimerBG/SecTimerText")]
        private Text                secOpponentTimerText;
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/OpponentTurnGroup/TimerBG/SecTimerText/MSecTimerText")]
        private Text                mSecOpponentTimerText;
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/MyTurnGroup")]
        private StateSelector_V3    myTurnGroup;
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/MyTurnGroup/TimerBG/TimerText")]
        private Text                turnMyTimerText;
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/MyTurnGroup/TimerBG/SecTimerText")]
        private Text                secMyTimerText;
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/MyTurnGroup/TimerBG/SecTimerText/MSecTimerText")]
        private Text                mSecMyTimerText;

        /// <summary>
        /// Selects which side's widgets the coroutine writes to; both SetTurnData and the start
        /// handler assign it.
        /// </summary>
        private bool                isMyTurn;
        private Chore               updateText;
        /// <summary>
        /// UTC deadline for the current main phase. Until a StartTurnTimerMessage sets it, it holds
        /// its default value or the previous turn's deadline.
        /// </summary>
        DateTime                    mainPhaseEndTime;

        /// <summary>
        /// Read anew from the clock each time and may be negative. For example, a deadline 12.34 s
        /// ahead gives 12.34, so two reads in one frame can differ slightly.
        /// </summary>
        public float TimeLeft => (float)(mainPhaseEndTime - DateTime.UtcNow).TotalSeconds;

        public override void OnUnregistering()
        {
            // Ends the timer chore when the module is unregistered, the same call SetTurnData
            // makes before replacing it.
            updateText.CancelIfNotOnStack();
        }

        public void SetTurnData(DuelParameter.DuelType duelType, int turn, bool isMyTurn, PlayerNo playerNo, Phase phase)
        {
            void Play()
            {
                this.isMyTurn = isMyTurn;

                // The old chore is cancelled before a new one is made, so only one coroutine
                // drives the widgets. The new coroutine captures this turn's playerNo and turn for
                // the timeout check.
                updateText.CancelIfNotOnStack();
                updateText = Chore.Create(UpdateTurnTimerText(playerNo, turn));

                // The chore is replaced before this return, so the countdown and timeout still
                // work in duel types that show no marker.
                if (duelType.IsTurnMarkerOff())
                    return;

                // The whole marker is hidden while the "HideTurnMarker" config is on.
                turnMarkerPrefab.SetActive(!GameSystem.IsConfigOn("HideTurnMarker"));
                turnText.SetStringFormatArgs(turn);
                turnText.ApplyTranslate();

                // The active side's group is shown; the other group is reset to "SecondsOrMore",
                // then hidden along with its timer background. The active side's background is
                // left for the start handler to show.
                if (isMyTurn)
                {
                    myTurnGroup.SetActive(true);
                    opponentTurnGroup.Set("SecondsOrMore");
                    opponentTurnGroup.SetActive(false);
                    opponentTimerBG.SetActive(false);
                }
                else
                {
                    opponentTurnGroup.SetActive(true);
                    myTurnGroup.Set("SecondsOrMore");
                    myTurnGroup.SetActive(false);
                    myTimerBG.SetActive(false);
                }
            }

            Play();
        }

        [Handler]
        public void OnHandle(StartTurnTimerMessage msg)
        {
            // updateText stays null until SetTurnData has run, so a start message that arrives
            // before any turn data is ignored.
            bool EnableObjects() =>
                myTimerBG != null && opponentTimerBG != null &&
                updateText != null &&
                opponentTurnGroup != null && myTurnGroup != null;


            if (!EnableObjects()) 
                return;

            isMyTurn = msg.IsMyTurn;
            // For example, a TurnTime of 90 puts the deadline 90 s from now, and the first redraw
            // shows "01:30".
            mainPhaseEndTime = DateTime.UtcNow + TimeSpan.FromSeconds(msg.TurnTime);
            // Only the background of the side whose turn it is stays visible.
            opponentTimerBG.SetActive(!isMyTurn);
            myTimerBG.SetActive(isMyTurn);
            updateText.Execute();
        }

        [Handler]
        public void Onhandle(RestartTurnTimerMessage msg)
        {
            // The timer is not restarted here; a DuelActionRestartTurnTimer for the local player
            // is queued with the duel module.
            var du = GameSystem.FindModule<DuelModule>();

            du.AddDuelAction(new DuelActionRestartTurnTimer(du.Duel.MyPlayerNo));
        }

        IEnumerator UpdateTurnTimerText(PlayerNo playerNo, int turn)
        {
            while (true)
            {
                // Timeout is handled once, and then the coroutine stops for good.
                if (TimeLeft <= 0)
                {
                    EndTurnByTimeout(playerNo, turn);
                    yield break;
                }

                // In the last ten seconds, whole seconds and hundredths are shown apart. For
                // example, 7.456 gives "07" and (int)(0.456 * 100) = 45, shown as "45".
                if (TimeLeft <= 10)
                {
                    if (isMyTurn)
                    {
                        myTurnGroup.Set("LessThanSeconds");
                        FontManager.CheckDefaultFont(secMyTimerText).text = $"{(int)TimeLeft:D2}";
                        FontManager.CheckDefaultFont(mSecMyTimerText).text = $"{(int)(TimeLeft % 1 * 100):D2}";
                    }
                    else
                    {
                        opponentTurnGroup.Set("LessThanSeconds");
                        FontManager.CheckDefaultFont(secOpponentTimerText).text = $"{(int)TimeLeft:D2}";
                        FontManager.CheckDefaultFont(mSecOpponentTimerText).text = $"{(int)(TimeLeft % 1 * 100):D2}";
                    }
                }
                else
                {
                    // Above ten seconds, the cast happens before the division. For example, 75.8
                    // gives 75 / 60 = 1 and 75 % 60 = 15, shown as "01:15".
                    if (isMyTurn)
                    {
                        myTurnGroup.Set("SecondsOrMore");
                        FontManager.CheckDefaultFont(turnMyTimerText).text = $"{(int)TimeLeft / 60:D2}:{(int)TimeLeft % 60:D2}";
                    }
                    else
                    {
                        opponentTurnGroup.Set("SecondsOrMore");
                        FontManager.CheckDefaultFont(turnOpponentTimerText).text = $"{(int)TimeLeft / 60:D2}:{(int)TimeLeft % 60:D2}";
                    }
                }

                // Waits one update per pass, so the display refreshes every frame.
                yield return WaitFor.Update();
            }
        }

        void EndTurnByTimeout(PlayerNo playerNo, int turn)
        {
            void Play()
            {
                var du = GameSystem.FindModule<DuelModule>();

                // The phase ends only if it is still the local player's main phase, for the same
                // player and turn the timer was started with. A leftover timer from an earlier
                // turn, or the opponent's timer, changes nothing.
                if (du.Duel.TurnSide == du.Duel.MyPlayerNo
                    && du.Duel.TurnSide == playerNo
                    && du.Duel.Phase == Phase.MainPhase
                    && du.Duel.Turn == turn)
                {
                    var action = du.Duel.CreateEndPhaseAction(true);
                    // In a PvP duel the action goes through AddDuelActionAndIgnoreOtherAction; any
                    // other duel module queues it normally.
                    var pvpModule = du as PvpModule;

                    if (pvpModule != null)
                        pvpModule.AddDuelActionAndIgnoreOtherAction(action);
                    else
                        du.AddDuelAction(action);
                }
            }

            Play();
        }
    }
}
