/*
 * Shows the level-up popup: it sets the level text, fills the unlocked-content list, plays the
 * level-up sound, shows the HP gained at this level when there is any, and then opens. The confirm
 * button plays a sound and closes the popup. Initialize can also add a caller's close callback,
 * which runs on the same click.
 */
using System;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class UserLevelUpPopup : BasePopup
    {
        [UnityEngine.SerializeField] private Assets.Scripts.UserLevelUp.UnlockContentsController unlockContents;
        [UnityEngine.SerializeField] private UnityEngine.GameObject bonusHpPanel;
        [SceneObject("./TopMessageGroup/LevelGroup/NumberText")] private Text levelText;
        [SceneObject("./TopMessageGroup/BonusHpGroup/ValueText")]     private Text totalHpText;
        [SceneObject("./TopMessageGroup/BonusHpGroup/IncreaseText")]  private Text bonusHpText;

        [SceneObject("./ConfirmButton")] private Button confirmButton;

        protected override void Awake()
        {
            base.Awake();
            confirmButton.onClick.AddListener(OnClickConfirm);
        }

        public void Initialize(int level, LevelUnlockContentData unlockContents, Action onClickClose)
        {
            levelText.CheckDefaultFont().text = level.ToString();
            
            // 잠금 해제된 보상 리스트
            this.unlockContents.InitContents(unlockContents);
            
            // 전용 사운드
            SoundModule.PlaySoundGroup("UI_LevelUP");
            
            // 보너스 HP
            var levelBonusData = Data.LevelBonusTableData.LevelBonusTable;
            var prevLevel = level - 1;

            // Bonus HP is the table's cumulative value at this level minus the value at the
            // previous level. For example, 300 at level 5 and 250 at level 4 give +50. Level 1 or
            // lower yields 0 and hides the panel.
            var bonusHp = prevLevel <= 0 ? 0 : (levelBonusData[level].BonusHp - levelBonusData[prevLevel].BonusHp);
            if (bonusHp > 0)
            {
                // 레벨증가에 따른 수치증가가 있으면 패널 처리
                bonusHpPanel.SetActive(true);
                var levelBonusHp = levelBonusData[level].BonusHp;
    
                var heroHp = Data.DB.CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
                // The total is the leader's base HP (with 1000 given as the default) plus the
                // cumulative bonus, for example 1000 + 300 = 1300.
                var totalHp = (heroHp + levelBonusHp);
                totalHpText.CheckDefaultFont().text = totalHp.ToString();
                bonusHpText.CheckDefaultFont().text = "+" + bonusHp;   
            }
            else
            {
                // 증가내용이 없으면 비표시
                bonusHpPanel.SetActive(false);
            }

            if (onClickClose != null)
                confirmButton.onClick.AddListener(() => onClickClose());
            
            Open();
        }

        private void OnClickConfirm()
        {
            SoundModule.PlayUISound(UISound.Confirm);

            QuickClose();
        }
    }
}
