/*
 * Fills the ranking arena result panel from an Initialize message: tier icon state, rank, score
 * with its change, and an experience gauge. Awake hides the panel, and the handler shows it only
 * after every field is set.
 */
using ZenviRen.Localization;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DuelResult
{
    using static ZenviRen.Data.DB;
    public class RankingArenaResultUI : MVUIPartBehaviour
    {
        public class Initialize : MessageBase
        {
            public int Rank;
            public string TierIcon;
            public float Exp;
            public float ExpMax;
            public int Score;
            public int ScoreVariation;
        }

        [SceneObject("./RankNumberText")]
        private Text rankNumberText;

        [SceneObject("./ScoreNumberText")]
        private Text scoreNumberText;

        [SceneObject("./TierIcon_LargeNew_V3")]
        private UI.StateSelector.StateSelector_V3 tierIconSelector;

        [SceneObject("./TierGaugeBar")]
        private MVProgressBar bar;

        [SceneObject("./TierGaugeBar/Text")]
        private Text tierGaugeText;

        protected override void Awake()
        {
            base.Awake();
            this.gameObject.SetActive(false);
        }

        [Handler]
        void Handler(Initialize msg)
        {
            this.tierIconSelector.Set(msg.TierIcon);
            // The '#,###' pattern adds group separators, so rank 12345 shows as 12,345, using the
            // separator of the current culture.
            this.rankNumberText.CheckDefaultFont().text = $"{msg.Rank:#,###}";

            var scoreStr = string.Format(LocalizationDataRepository.TranslateText("Text/RankerListItem/Score"), msg.Score);
            // Both values go through the same localized score pattern; the sign of the change is
            // handled below.
            var scoreVariationStr = string.Format(LocalizationDataRepository.TranslateText("Text/RankerListItem/Score"), msg.ScoreVariation);

            // A gain gets a leading '+', no change is shown as '-', and a loss is left as
            // formatted.
            if (msg.ScoreVariation > 0)
                scoreVariationStr = "+" + scoreVariationStr;
            else if (msg.ScoreVariation == 0)
                scoreVariationStr = "-";

            this.scoreNumberText.CheckDefaultFont().text = $"{scoreStr}({scoreVariationStr})";
            // The bar takes the fraction of ExpMax reached, and the label shows it as a
            // one-decimal percentage: Exp 45 of ExpMax 60 gives 0.75 and '75.0%'.
            this.bar.Value = msg.Exp / msg.ExpMax;
            this.tierGaugeText.text = string.Format("{0:0.0}%", msg.Exp / msg.ExpMax * 100);

            this.gameObject.SetActive(true);
        }
    }
}
