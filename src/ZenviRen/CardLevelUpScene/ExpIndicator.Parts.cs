using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;

namespace ZenviRen.CardLevelUpScene
{
    /// <summary>
    /// The indicator's bars and texts, found by name in Awake, and the level being shown.
    /// </summary>
    public partial class ExpIndicator
    {
        private Text userNameText;
        private Text userLevelText;

        private GameObject expGroup;
        private MVProgressBar userExpProgressBar;
        private Text userExpPercentageText;

        private GameObject activityPointGroup;
        private MVProgressBar userActivityPointProgressBar;
        private Text userActivityPointText;
        private GameObject receiveGroup;

        /// <summary>
        /// The bar glow effect of the last gain, destroyed on CleanUp.
        /// </summary>
        private GameObject flashGo;

        private int currentLevel;
        private int maxLevel;
    }
}
