/*
 * Shows a player's name, level and progress toward the next level as a bar and a percentage, and
 * switches to a separate activity-point bar once the player is at the highest level. Awake finds
 * the child texts, bars and groups by name, so it must run before Initialize sets the starting
 * level, fill and visible group. PlayIncreaseAnimation tweens the visible bar to a new value and
 * handles a level-up by filling the bar to full and then refilling it. It then spawns a glow on
 * the visible group. The currentLevel and maxLevel values stored by Initialize decide which path
 * each animation takes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.UI;
using DG.Tweening;
using IxmeZa;
using ZenviRen.CommonTools;
using ZenviRen.Localization;

namespace ZenviRen.CardLevelUpScene
{
    public partial class ExpIndicator : MonoBehaviour
    {
        /// <summary>
        /// 活動點版的尾端定位點
        /// </summary>
        public GameObject TrailEndPivot { get; private set; }

        private void Awake()
        {
            // Every child is found by name, so renaming these objects in the hierarchy breaks the
            // lookups. Both bars are named BarFill, so each one is searched for inside its own
            // group.
            userLevelText = (Text)gameObject.FindChildByName(typeof(Text), "CharLevelText");
            expGroup = gameObject.FindChildByName("ExpBarGroup");
            userExpProgressBar = (MVProgressBar)expGroup.FindChildByName(typeof(MVProgressBar), "BarFill");
            userExpPercentageText = (Text)expGroup.FindChildByName(typeof(Text), "ExpText");
            // Defaults to the experience bar's pivot. Initialize replaces it with the pivot of
            // whichever group it shows.
            TrailEndPivot = expGroup.FindChildByName("TrailEndPivot");
            activityPointGroup = gameObject.FindChildByName("ActivityPointBarGroup");
            userActivityPointProgressBar = (MVProgressBar)activityPointGroup.FindChildByName(typeof(MVProgressBar), "BarFill");
            userActivityPointText = (Text)activityPointGroup.FindChildByName(typeof(Text), "ActivityPointText");
            userNameText = (Text)gameObject.FindChildByName(typeof(Text), "CharNameText");
            receiveGroup = activityPointGroup.FindChildByName("ReceiveGroup");
            receiveGroup.SetActive(false);
        }

        private void OnDisable()
        {
            // Destroys the flash whenever the indicator is disabled, under the same root-name
            // check that CleanUp uses.
            CleanUp();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="userName">玩家名稱</param>
        /// <param name="userLevel">玩家等級</param>
        /// <param name="userExp">玩家經驗值</param>
        /// <param name="maxExp">此等級的最大經驗值</param>
        /// <param name="maxLevel">可練的最高等級</param>
        public void Initialize(string userName, int userLevel, int userExp, int maxExp, int maxLevel)
        {
            userNameText.CheckDefaultFont().text = userName;

            // The ratio is clamped to at most 1 and truncated to a whole percent. For example, 450
            // of 600 gives 0.75 and "75%", while 700 of 600 gives 1 and "100%".
            float ratio = (float)userExp / (float)maxExp;
            ratio = Mathf.Min(1, ratio);
            int expPercentage = (int)(ratio * 100);

            currentLevel = userLevel;
            this.maxLevel = maxLevel;

            // At the top level the activity-point group is shown, using the same ratio.
            if (userLevel == maxLevel)
            {
                expGroup.SetActive(false);
                activityPointGroup.SetActive(true);
                TrailEndPivot = activityPointGroup.FindChildByName("TrailEndPivot");
                userActivityPointText.CheckDefaultFont().text = $"{expPercentage}%";
                userActivityPointProgressBar.Value = ratio;
            }
            else
            {
                expGroup.SetActive(true);
                activityPointGroup.SetActive(false);
                TrailEndPivot = expGroup.FindChildByName("TrailEndPivot");
                userExpPercentageText.CheckDefaultFont().text = $"{expPercentage}%";
                userExpProgressBar.Value = ratio;
            }

            userLevelText.CheckDefaultFont().text = "Lv." + userLevel;
        }

        /// <summary>
        /// 清理此類別資源
        /// </summary>
        public void CleanUp()
        {
            // The flash is destroyed only when its top-level parent is named Root. Otherwise
            // flashGo is left as it is.
            if (flashGo != null && flashGo.transform.root.name.Equals("Root"))
            {
                EffectTool.Destroy(flashGo);
            }
        }

        /// <summary>
        /// 播放增長動畫
        /// </summary>
        /// <param name="toLevel"></param>
        /// <param name="toValue"></param>
        /// <param name="toMaxValue"></param>
        public void PlayIncreaseAnimation(int toLevel, int toValue, int toMaxValue)
        {
            // Each branch first kills the tween stored under the bar's hash code and then starts
            // from the bar's current Value. A call made mid-animation therefore continues from
            // where the bar stands instead of jumping.
            if (currentLevel == maxLevel)
            {
                expGroup.SetActive(false);
                activityPointGroup.SetActive(true);
                ActiveTweenPool.Instance.Kill(userActivityPointProgressBar.GetHashCode());

                var from = userActivityPointProgressBar.Value;
                // The target is clamped to 1 and the text is floored. For example, 3 of 8 points
                // animates to 0.375 and ends showing "37%".
                var tween = DOTweenEx.ToFloat(from, Mathf.Min(1, (float)toValue / toMaxValue), .4f, (f) =>
                {
                    userActivityPointText.CheckDefaultFont().text = $"{Mathf.Floor(f * 100)}%";
                    userActivityPointProgressBar.Value = Mathf.Min(1, f);
                });
                ActiveTweenPool.Instance.Add(userActivityPointProgressBar.GetHashCode(), tween);
            }
            else if (toLevel > currentLevel)
            {
                // currentLevel moves straight to toLevel, so a jump of several levels still plays
                // a single fill to full followed by one refill.
                currentLevel = toLevel;

                ActiveTweenPool.Instance.Kill(userExpProgressBar.GetHashCode());
                var from = userExpProgressBar.Value;
                var tween = DOTweenEx.ToFloat(from, 1, .2f, (f) =>
                {
                    userExpProgressBar.Value = Mathf.Min(1, f);
                    userExpPercentageText.CheckDefaultFont().text = $"{(int)(f * 100)}%";
                });
                // Runs once the bar reaches full. The level label changes only at this point. If
                // the new level is the highest, the view swaps to the activity-point bar and fills
                // that; otherwise the experience bar restarts at 0 and fills toward the new ratio.
                tween.OnComplete(() =>
                {
                    if (currentLevel == maxLevel)
                    {
                        userLevelText.CheckDefaultFont().text = "Lv." + currentLevel;
                        ActiveTweenPool.Instance.Kill(userExpProgressBar.GetHashCode());

                        expGroup.SetActive(false);
                        activityPointGroup.SetActive(true);

                        userActivityPointProgressBar.Value = 0;
                        var activityPointTween = DOTweenEx.ToFloat(0, (float)toValue / toMaxValue, .2f, (f) =>
                        {
                            userActivityPointText.CheckDefaultFont().text = $"{Mathf.Floor(f * 100)}%";
                            userActivityPointProgressBar.Value = Mathf.Min(1, f);
                        });
                        ActiveTweenPool.Instance.Add(userActivityPointProgressBar.GetHashCode(), activityPointTween);
                    }
                    else
                    {
                        userLevelText.CheckDefaultFont().text = "Lv." + currentLevel;
                        ActiveTweenPool.Instance.Kill(userExpProgressBar.GetHashCode());

                        userExpProgressBar.Value = 0;
                        var expTween = DOTweenEx.ToFloat(0, (float)toValue / toMaxValue, .2f, (f) =>
                        {
                            userExpProgressBar.Value = Mathf.Min(1, f);
                            userExpPercentageText.CheckDefaultFont().text = $"{(int)(f * 100)}%";
                        });
                        ActiveTweenPool.Instance.Add(userExpProgressBar.GetHashCode(), expTween);
                    }
                });
                ActiveTweenPool.Instance.Add(userExpProgressBar.GetHashCode(), tween);
            }
            else
            {
                // At the same level below the maximum, the experience group is forced visible. The
                // bar then tweens over 0.4 seconds from its current fill to toValue/toMaxValue.
                expGroup.SetActive(true);
                activityPointGroup.SetActive(false);

                ActiveTweenPool.Instance.Kill(userExpProgressBar.GetHashCode());
                var from = userExpProgressBar.Value;
                var tween = DOTweenEx.ToFloat(from, (float)toValue / toMaxValue, .4f, (f) =>
                {
                    userExpProgressBar.Value = Mathf.Min(1, f);
                    userExpPercentageText.CheckDefaultFont().text = $"{(int)(f * 100)}%";
                });
                ActiveTweenPool.Instance.Add(userExpProgressBar.GetHashCode(), tween);
            }

            // The glow is spawned in every branch, when the animation starts.
            PlayFlashEffect();
        }

        private void PlayFlashEffect()
        {
            // Any earlier flash under Root is removed before a new one is spawned.
            CleanUp();

            // Parents the glow to the experience group when that group is active, and to the
            // activity-point group otherwise.
            flashGo = EffectTool.PlayOnce("Prefabs/FX001/Fx_UI_ExpGet_BarGlow", (!expGroup.activeSelf) ? activityPointGroup.transform : expGroup.transform);
        }
    }
}
