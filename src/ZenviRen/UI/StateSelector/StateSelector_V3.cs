/*
 * Holds named States and applies one on request, recording its name; the default state, if one is
 * set, is applied when the component wakes.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen.UI.StateSelector
{
    [DisallowMultipleComponent]
    public partial class StateSelector_V3 : UIBehaviour, IStateSelectorEditor, UI.StateSelector.IStateSelector
    {
        [HideInInspector]
        [SerializeField, Title("Data")]
        List<State> stateList;
        
        [Sirenix.OdinInspector.ShowInInspector, Sirenix.OdinInspector.DisplayAsString, Title("State")]
        private string currentStateName;
        
        [HorizontalGroup("default"), SerializeField, ValueDropdown("StateDropdownList")]
        private string defaultStateName;

        

        protected override void Awake()
        {
            base.Awake();
            // Skipped only when defaultStateName is null; an unmatched name just makes Set return
            // false.
            if (this.defaultStateName != null) this.Set(this.defaultStateName);
        }

        public bool Set(string name)
        {
            // Find takes the first state with a matching name; with no match nothing is applied
            // and currentStateName keeps its old value.
            State state = this.stateList.Find(x => x.Name == name);
            if (state != null)
            {
                state.Apply();
                this.currentStateName = state.Name;
                return true;
            }
            return false;
        }
    }
}
