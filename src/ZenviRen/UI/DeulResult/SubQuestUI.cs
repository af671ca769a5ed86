/*
 * Shows a stage's difficulty and its sub-quest clear marks on the duel result screen. Awake
 * gathers one StatusSelector per child into a list and hides the object. Initialize then shows it,
 * sets the difficulty state, pops the stage's sub-quest results from the story module and lights
 * as many leading marks as there are cleared entries, but only on a win.
 */
namespace ZenviRen.UI.DeulResult
{
    using System.Collections.Generic;
    using Melvezo;
    using UnityEngine;

    public class SubQuestUI : MVUIPartBehaviour
    {
        [Injection] private StoryModule storyModule;
        [SceneObject("./")]
        private StatusSelector difficultySelector;
        private List<StatusSelector> clearList;

        protected override void Awake()
        {
            base.Awake();

            this.clearList = new List<StatusSelector>();

            for (

                int i = 0;
                i < this.transform.childCount;
                i++)
            {
                this.clearList.Add(this.transform.GetChild(i).GetComponent<StatusSelector>());
            }

            // Stays hidden until Initialize turns it on.
            this.gameObject.SetActive(false);
        }

        public void Initialize(int stageID, bool isWin)
        {
            this.gameObject.SetActive(true);

            // Any difficulty other than Normal or Hard leaves the selector as it was.
            switch (ZenviRen.Data.DB.SpecialMissionDataManager.GetStageDifficultyByID(stageID))
            {
                case ZenviRen.Data.StageDifficulty.Normal:
                    this.difficultySelector.Set("Difficulty_Normal");
                    break;
                case ZenviRen.Data.StageDifficulty.Hard:
                    this.difficultySelector.Set("Difficulty_Hard");
                    break;
            }

            var clearList = this.storyModule.PopSubQuest(stageID);

            // Only the number of true entries counts, not their positions: [true, false, true]
            // gives 2, so marks 0 and 1 show Normal.
            var count = clearList.FindAll(x => x).Count;
            for (int i = 0; i < this.clearList.Count; i++)
            {
                // On a loss, every mark is Disable.
                this.clearList[i].Set(i < count && isWin ? "Normal" : "Disable");
            }
        }
    }
}
