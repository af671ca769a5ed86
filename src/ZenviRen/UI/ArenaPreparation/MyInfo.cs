/*
 * Fills the player's ranking panel from InitMyInfo: rank number, tier icon and name, score, wins,
 * losses and a percentile rate. A rank of 0 hides the whole panel instead.
 */
using Melvezo;
using ZenviRen.Localization;
using ZenviRen.UI.StateSelector;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.ArenaPreparation
{
    public partial class MyInfo : MVUIPartBehaviour
    {
        [SerializeField] private TextTranslator loseText;
        [SerializeField] private TextTranslator rankRateText;
        [SerializeField] private TextTranslator scoreText;
        [SerializeField] private TextTranslator winText;
        public class InitMyInfo : MessageBase
        {
            public string TierDisplayName;
            public string TierIcon;
            public int Rank;
            public int TotalUserCount;
            public int Win;
            public int Lose;
            public int Concede;
            public int Score;
        }

        [SceneObject("./Text_RankNumber")]
        Text rankText;

        [SceneObject("./TierIcon")]
        StateSelector_V3 tierIconSelector;

        [SceneObject("./Text_TierTitle")]
        Text tierText;

        [Handler]
        void Handler(InitMyInfo msg)
        {
            // Returns before any other field is set, so the hidden panel keeps its earlier texts.
            if (msg.Rank == 0)
            {
                gameObject.SetActive(false);
                return;
            }
            else
            {
                FontManager.CheckDefaultFont(rankText).text = msg.Rank.ToString();
            }

            tierIconSelector.Set(msg.TierIcon);

            FontManager.CheckDefaultFont(tierText).text = msg.TierDisplayName;

            scoreText.SetStringFormatArgs(msg.Score);
            scoreText.ApplyTranslate();
            // Conceded games are counted in the shown losses.
            loseText.SetStringFormatArgs(msg.Lose + msg.Concede);
            loseText.ApplyTranslate();

            // Rank as a percentage of all users, rounded to a whole number. For example, rank 12
            // of 1000 gives 1.2, which is shown as 1.
            double ratingRate = Mathf.RoundToInt(((float)msg.Rank / msg.TotalUserCount) * 100f);

            // When rounding gives 0, one decimal is kept by truncating instead. For example, rank
            // 3 of 1000 gives 0.3, while rank 1 of 5000 gives 0.02, which truncates to 0.
            if (ratingRate == 0)
            {
                double localCalc = ((float)msg.Rank / msg.TotalUserCount) * 100f;
                localCalc *= 10f;
                localCalc = Math.Truncate(localCalc);
                localCalc /= 10f;
                ratingRate = localCalc;
            }

            rankRateText.SetStringFormatArgs(ratingRate);
            rankRateText.ApplyTranslate();
            // The rate is shown only when the user count is positive.
            rankRateText.SetActive(msg.TotalUserCount > 0);

            winText.SetStringFormatArgs(msg.Win);
            winText.ApplyTranslate();
        }
    }
}
