/*
 * Shows the battle mode list. Awake wires four start buttons to dispatch their BattleMessage
 * types. On an Initialize message, locked modes are moved to the end of the content list, and then
 * every item's slide-in tween starts with a stagger. Arena and rank placement depend on those
 * buttons' State at the moment this message arrives. An ArenaButton that has not handled its own
 * message still reports None and is moved to the end.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Battle
{
    public class BattleContentsSelect : MVUIPartBehaviour
    {
        [SceneObject("./Content")]
        private Transform content;

        [SceneObject("./SpecialMission/StartButton")]
        private Button specialMissionButton;

        [SceneObject("./RandomPVP/StartButton")]
        private Button randomPVPButton;

        [SceneObject("./Challenge/StartButton")]
        private Button challengeButton;

        [SceneObject("./AIPractice/StartButton")]
        private Button aiPracticeButton;

        [SceneObject("./RankPVP")]
        private RankPVPButton rankPVPButton;


        [SceneObject("./AdvancedArena")]
        private ArenaButton arenaButton;

        /// <summary>
        /// Seconds between the start of one item's tween and the next.
        /// </summary>
        public float delay = 0.4f;


        protected override void Awake()
        {
            base.Awake();
            this.specialMissionButton.onClick.AddListener(delegate
            {
                new BattleMessage.GoSpecialMission().Dispatch(null);
            });
            this.randomPVPButton.onClick.AddListener(delegate
            {
                new BattleMessage.GoRandomPVP().Dispatch(null);
            });

            this.aiPracticeButton.onClick.AddListener(delegate
            {
                new BattleMessage.GoAIPractice().Dispatch(null);
            });
            this.challengeButton.onClick.AddListener(delegate
            {
                new BattleMessage.GoChallenge().Dispatch(null);
            });



        }

        [Handler]
        private void OnHandler(Initialize msg)
        {
            // Each move puts the entry's parent last by content's child count, so later moves land
            // after earlier ones. Locked entries end in the order challenge, random PVP, arena,
            // rank.
            if(!msg.ChallengeUnlock)
                challengeButton.transform.parent.SetSiblingIndex(content.childCount - 1);

            if(!msg.RandomPVPUnlock)
                randomPVPButton.transform.parent.SetSiblingIndex(content.childCount - 1);
            
            if(arenaButton.State != ArenaButton.ArenaState.Unlock)
                arenaButton.transform.parent.SetSiblingIndex(content.childCount - 1);

            if(rankPVPButton.State != RankPVPButton.RankPVPState.Unlock)
                rankPVPButton.transform.parent.SetSiblingIndex(content.childCount - 1);
             
            this.Play();
        }

        public class Initialize : MessageBase
        {
            public bool RandomPVPUnlock;
            public bool ChallengeUnlock;
        }

        [Sirenix.OdinInspector.Button]
        private void Play()
        {
            var counter = 0;
            // Returns active items in hierarchy order, so the stagger follows the reordered
            // siblings. Inactive items are skipped and take no delay step.
            var components = content.GetComponentsInChildren<BattleContentsItem>();

            for (int i = 0; i < components.Length; ++i)
            {
                var item = components[i];
                // With the default 0.4, the third item waits 0.8 seconds.
                item.PlayTween(counter * delay);
                counter++;
            }
        }
    }
}
