/*
 * Lets a developer dispatch a goal-cleared message from an Odin inspector button, with its comment
 * taken from the serialized Comment field, so the goal alert can be triggered by hand.
 */
using EvtaRel;
using static MVStateModule;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ZenviRen.UI.Modal
{
    public class AlertGoalPopupTest : MVUIPartBehaviour
    {
        public string  Comment;
        public State   Move;
        
        [Button]
        private void ClearGoal()
        {
            AlertGoalModule.ClearGoal alertGoal = new AlertGoalModule.ClearGoal();

            alertGoal.Name = "Test";
            alertGoal.Comment = Comment;
            
            alertGoal.Move = State.MainMenu;
            
            alertGoal.Dispatch();
        }
    }
}
