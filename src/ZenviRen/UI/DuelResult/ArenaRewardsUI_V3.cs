/*
 * Fills and shows the advanced arena result panel. It is hidden on Awake, and Init makes it
 * visible and writes rank, score with its change, tier icon, tier gauge and today's wins from the
 * given result data.
 */
using ZenviRen.Localization;
using ZenviRen.UI.DeulResult;
using ZenviRen.UI.StateSelector;
using Melvezo;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DuelResult
{
    using static ZenviRen.Data.DB;
    public partial class ArenaRewardsUI : MVUIPartBehaviour
    {
        [SerializeField] private TextTranslator todaysRecordNumberText;
        [SceneObject("./RankNumberText")]
        private Text rankNumberText;

        [SceneObject("./ScoreNumberText")]
        private Text scoreNumberText;

        [SceneObject("./TierIcon_LargeNew_V3")]
        private StateSelector_V3 tierIconSelector;

        [SceneObject("./TierGaugeBar")]
        private MVProgressBar bar;

        [SceneObject("./TierGaugeBar/Text")]
        private Text tierGaugeText;


        protected override void Awake()
        {
            base.Awake();

            // The panel stays hidden until Init is called.
            gameObject.SetActive(false);
        }

        public void Init(DuelResultUI.AdvancedArenaResultData data)
        {
            gameObject.SetActive(true);

            tierIconSelector.Set(data.TierIcon);

            // The rank is shown with thousands separators, e.g. 12345 becomes "12,345".
            FontManager.CheckDefaultFont(rankNumberText).text = string.Format("{0:#,###}", data.Rank);

            string scoreValue = string.Format(LocalizationDataRepository.TranslateText("Text/RankerListItem/Score"), data.Score);
            // The score and its change use the same localized format string.
            string scoreVariationValue = string.Format(LocalizationDataRepository.TranslateText("Text/RankerListItem/Score"), data.ScoreVariation);

            // A positive change gets a leading "+", zero shows "-", and a negative change keeps
            // its formatted text.
            if (data.ScoreVariation > 0)
                scoreVariationValue = "+" + scoreVariationValue;
            else if (data.ScoreVariation == 0)
                scoreVariationValue = "-";

            FontManager.CheckDefaultFont(scoreNumberText).text = string.Format("{0}({1})", scoreValue, scoreVariationValue);

            // Tier icons whose names contain "Platinum" or "Top" always show a full gauge,
            // whatever the Exp values are.
            if(data.TierIcon.Contains("Platinum") || data.TierIcon.Contains("Top"))
            {
                bar.Value = 1f;
                tierGaugeText.text = "100%";
            }
            else
            {
                // The gauge shows Exp as a fraction of ExpMax, and the text shows the same ratio
                // as a percentage with one decimal.
                bar.Value = data.Exp / data.ExpMax;
                tierGaugeText.text = string.Format("{0:0.0}%", (data.Exp / data.ExpMax) * 100f);
            }

            // The format argument must be set before ApplyTranslate, which then refreshes the
            // displayed text.
            todaysRecordNumberText.SetStringFormatArgs(data.TodaysWin);
            todaysRecordNumberText.ApplyTranslate();
        }
    }
}
