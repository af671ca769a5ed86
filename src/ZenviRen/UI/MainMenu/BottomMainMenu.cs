/*
 * Controls the bottom main menu bar. On Awake it indexes the child button views by their
 * ButtonType. ShowMainMenu refreshes the Shop and Community buttons from the feature matrix on
 * every call, then shows or hides the bar either instantly or through the Animator. SelectButton
 * and BackButton reset every button before disabling the listed ones. ChangePanelState messages
 * switch the frame look through the status selector.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Melvezo;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using ZenviRen;

namespace ZenviRen.UI.MainMenu
{
    public class BottomMainMenu : MVUIPartBehaviour
    {
        public class ChangePanelState : MessageBase
        {
            public PanelState State;
        }
        public enum ButtonState
        {
            Normal,
            Select,
            Back,
            Disable,
        }
        public enum PanelState
        {
            DefaultFrame,
            NoShadow,
        }
        public enum NewStatus
        {
            On,
            Off,
        }
        [SceneObject("./")]
        StatusSelector statusSelector;
        [SceneObject("Normal")]
        Transform normalRoot;
        public State LastState { get; private set; }
        PanelState panelState;
        Animator animator;
        /// <summary>
        /// Each ButtonType must map to exactly one view, or the indexer calls below throw on a
        /// missing key.
        /// </summary>
        Dictionary<ButtonType, GNBButtonView> buttonViewByType = new Dictionary<ButtonType, GNBButtonView>();

        protected override void Awake()
        {
            base.Awake();
            this.animator = base.GetComponent<Animator>();

            List<GNBButtonView> views = new List<GNBButtonView>(this.normalRoot.GetComponentsInChildren<GNBButtonView>());
            views.ForEach(x =>
            {
                // Dictionary.Add throws if two child views report the same Type.
                buttonViewByType.Add(x.Type, x);
            });

            // Because LastState starts as Show, a first ShowMainMenu(Show) only refreshes the
            // feature buttons and then returns.
            LastState = State.Show;
        }
        [Handler]
        void Handler(ChangePanelState msg)
        {
            this.SetPanelState(msg.State);
        }
        public void ShowMainMenu(State state, bool isFast = false)
        {
            Transform child;

            // During the tutorial every request is turned into Hide.
            if (JoinBattleLineModule.IsTutorial == true)
            {
                state = State.Hide;
            }

            // enable disable menu
            child = this.normalRoot.FindChildByName("Button5_Shop");
            if (child != null)
            {
                FeatureMatrix.SetFeatureButtonState("Shop", child.gameObject);
            }
            child = this.normalRoot.FindChildByName("Button4_Community");
            if (child != null)
            {
                FeatureMatrix.SetFeatureButtonState("Guild", child.gameObject);
            }

            // show or hide
            if (LastState == state)
                return;
            if (isFast)
            {
                // The fast path toggles activity without any animation, so only Hide deactivates
                // the object.
                this.gameObject.SetActive(state != State.Hide);
            }
            else
            {
                // The object must be active for the Animator to play the Hide clip. State values
                // other than Show and Hide only activate the object.
                this.gameObject.SetActive(true);
                this.StopAllCoroutines();
                switch (state)
                {
                    case State.Show:
                        this.animator.Play("Show");
                        break;
                    case State.Hide:
                        this.animator.Play("Hide");
                        break;
                }
            }
            LastState = state;
        }
        public void SelectButton(ButtonType type, params ButtonType[] disables)
        {
            // Every button is reset first, so at most one button ends up in Select.
            this.buttonViewByType.ForEach(x => x.Value.SetState(x.Value.Type == type ? ButtonState.Select : ButtonState.Normal));
            // Disables run after the reset, so a type that is both selected and listed here ends
            // up Disabled.
            disables.ForEach(x => this.buttonViewByType[x].SetState(ButtonState.Disable));
        }
        public void BackButton(ButtonType type, params ButtonType[] disables)
        {
            this.buttonViewByType.ForEach(x => x.Value.SetState(x.Value.Type == type ? ButtonState.Back : ButtonState.Normal));
            disables.ForEach(x => this.buttonViewByType[x].SetState(ButtonState.Disable));
        }
        public void SetButtonIndicator(ButtonType type, bool value)
        {
            this.buttonViewByType[type].ToggleIndicator(value);
        }
        void SetPanelState(PanelState state)
        {
            // panelState starts at its default, DefaultFrame, so an initial DefaultFrame request
            // is ignored.
            if (this.panelState == state)
                return;
            // Only the two defined enum values reach the selector; any other value cast to
            // PanelState is dropped silently.
            if (state == PanelState.NoShadow || state == PanelState.DefaultFrame)
            {
                Debug.Log(string.Format("<UI> {0} {1} : SetPanelState {2}", this.GetType().Name, this.name, state));
                this.statusSelector.Set(state.ToString());
                this.panelState = state;
            }
        }
    }
}
