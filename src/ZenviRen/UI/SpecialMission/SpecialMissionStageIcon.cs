/*
 * Shows one stage icon on a mission map. Awake finds the Current, Locked and Unlocked layers and
 * the star checkboxes under ProgressGauge, hides the layers and clears the stars. Init then shows
 * the layer for the stage's clear state and returns how many of its three stars are earned. For
 * the unlock animation, ReadyToAddStage is called first, and then the tween from AddIcon
 * crossfades Unlocked out and Current in, re-enabling the Animator and button when it finishes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenviRen.UI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Melvezo;
using ZenviRen.Data;
using ZenviRen.Localization;

namespace ZenviRen.UI.SpecialMission
{
    partial class SpecialMissionStageIcon : MonoBehaviour
    {
        /// <summary>
        /// Star checkboxes in child order. SetAchieve indexes the first three, so ProgressGauge
        /// needs at least three StatusSelectors.
        /// </summary>
        private List<StatusSelector> achieveList;
        private CanvasGroup current;
        private CanvasGroup locked;
        private CanvasGroup unlocked;
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Awake()
        {
            current = transform.FindChildByName<CanvasGroup>("Current");
            locked = transform.FindChildByName<CanvasGroup>("Locked");
            unlocked = transform.FindChildByName<CanvasGroup>("Unlocked");

            // get all child checkbox
            achieveList = new List<StatusSelector>(transform.FindChildByName("ProgressGauge").GetComponentsInChildren<StatusSelector>());
            foreach (StatusSelector achieve in achieveList)
            {
                achieve.Set("NoAchieve");
            }
            current.SetActive(false);
            locked.SetActive(false);
            unlocked.SetActive(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Init(int index, SpecialMissionData data)
        {
            if (data.ClearData.State == StageState.Cleared)
            {
                unlocked.SetActive(true);
                // The stage number is padded to two digits, so 7 shows as "07" and 12 stays "12".
                unlocked.GetComponentInChildren<Text>().CheckDefaultFont().text = (data.Number).ToString().PadLeft(2, '0');
                GetComponent<Button>().interactable = true;
            }
            else if (data.ClearData.State == StageState.ToClear)
            {
                current.SetActive(true);
                current.GetComponentInChildren<Text>().CheckDefaultFont().text = (data.Number).ToString().PadLeft(2, '0');
                GetComponent<Button>().interactable = true;
            }
            else if (data.ClearData.State == StageState.NotCleared)
            {
                locked.SetActive(true);
                GetComponent<Button>().interactable = false;
            }

            // This runs for every state, so locked stages still show their earned stars.
            return SetAchieve(data.ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int SetAchieve(int stageID)
        {
            var currentStoryData = GameSystem.FindModule<StoryHistoryModule>().GetSubQuestInfo(stageID);

            // The flags map in order to checkboxes 0, 1 and 2.
            bool[] list = { currentStoryData.star1, currentStoryData.star2, currentStoryData.star3 };
            for (int i = 0; i < list.Length; ++i)
            {
                achieveList[i].Set(list[i] ? "Achieve" : "NoAchieve");
            }
            // The star count is 0 to 3: star1 and star3 set, with star2 unset, returns 2.
            return list.Count(x => x);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadyToAddStage()
        {
            unlocked.SetActive(true);
            // The number is copied from the Current layer's text, which Init fills only for a
            // stage in the ToClear state.
            unlocked.GetComponentInChildren<Text>().CheckDefaultFont().text = current.GetComponentInChildren<Text>().text;

            current.SetActive(true);
            current.alpha = 0f;
            // The Animator and button stay off until the tween from AddIcon completes.
            gameObject.GetComponent<Animator>().enabled = false;
            GetComponent<Button>().interactable = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Tween AddIcon()
        {
            var sequence = DOTween.Sequence();
            // Both fades are joined at the start of the sequence, so they run in parallel over one
            // second. OnComplete belongs to the whole sequence and fires after both finish.
            sequence
                .Join(DOTween.To(() => unlocked.alpha, x => unlocked.alpha = x, 0f, 1f).SetEase(Ease.Linear))
                .OnComplete(() =>
                {
                    unlocked.SetActive(false);
                    gameObject.GetComponent<Animator>().enabled = true;
                    GetComponent<Button>().interactable = true;
                });
            sequence
                .Join(DOTween.To(() => current.alpha, x => current.alpha = x, 1f, 1f).SetEase(Ease.Linear));

            return sequence;
        }
    }
}
