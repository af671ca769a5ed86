/*
 * Holds the rank standby screen's start button, which plays a click sound and dispatches a
 * field-less StartRankDuel message for its handlers to act on.
 */
using ZenviRen.Sound;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Rank
{
    public class RankStandByUI : MVUIPartBehaviour
    {
        public class StartRankDuel : MessageBase
        {
        }

        #region SceneObjects
        [SceneObject("./StartButton")]
        private Button startButton;
        #endregion

        protected override void Awake()
        {
            base.Awake();

            startButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(Sound.UISound.Click);
                // The sound plays before dispatch, so it is heard even if a handler changes scenes
                // or disables this UI.
                new StartRankDuel().Dispatch();
            });
        }
    }
}
