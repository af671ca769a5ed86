/*
 * Fills in and shows the level-up modal. InitLevelUpPopup binds the scene fields, writes the new
 * level and passes the unlock data to the contents panel. It then sends analytics, brings the
 * canvas to the front, plays a sound and shows the HP gained since the previous level. The confirm
 * handler hides the canvas and releases the bound fields, so InitLevelUpPopup must run again
 * before each showing.
 */
using Assets.Scripts.UserLevelUp;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using Melvezo;
using static Melvezo.ToyModule;
using IxmeZa;
using static ZenviRen.LoginModule;
using static MVUIInputModule;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen
{
	using static ZenviRen.Data.DB;
	[InjectionHelper.Prefab("Prefabs/UI/Modal/UserLevelUpInfo", "UserLevelUpInfoCanvas")]
	public partial class LevelUpPopupController : Module
	{
		[InjectionHelper.SceneObject("UserLevelUpInfoCanvas/TopMessageGroup/LevelGroup/NumberText")]
		private Text levelText;
		[InjectionHelper.SceneObject("UserLevelUpInfoCanvas/ConfirmButton/Button/Text")]
		private Text buttonConfirmText;
		[InjectionHelper.SceneObject("UserLevelUpInfoCanvas/TopMessageGroup/BonusHpGroup/ValueText")]
		private Text totalHpText;
		[InjectionHelper.SceneObject("UserLevelUpInfoCanvas/TopMessageGroup/BonusHpGroup/IncreaseText")]
		private Text bonusHpText;

		private InjectionHelper injection = new InjectionHelper();

		public void InitLevelUpPopup(int level, LevelUnlockContentData unlockContents)
		{
			// Binds the attributed scene fields; every text access below depends on this running
			// first.
			injection.Fill(this);
			FontManager.CheckDefaultFont(levelText).text = level.ToString();
			unlockContentsPanel.GetComponent<UnlockContentsController>().InitContents(unlockContents);

			SendLevelupLogTabjoy(level);
			{
				// Renders against the main camera with sorting order 500, so the popup draws over
				// canvases with lower orders.
				var canvas = levelUpInfoCanvas.GetComponent<Canvas>();
				canvas.worldCamera = Camera.main;
				canvas.sortingOrder = 500;
			}
			SoundModule.PlaySoundGroup("UI_LevelUP");

			var bonusDb = LevelBonusTableData.LevelBonusTable;
			var lastLevel = level - 1;
			// The HP gain is the table difference between this level and the one before. At level
			// 1 or below, lastLevel is 0 or less, so the gain is 0 and the panel hides. For
			// example, at level 3 with BonusHp 20 at level 3 and 10 at level 2, the text shows
			// +10.
			var increaseHp = lastLevel <= 0 
				? 0
				: bonusDb[level].BonusHp - bonusDb[lastLevel].BonusHp;
			if (increaseHp > 0)
			{
				bonusHpPanel.SetActive(true);
				var bonusHp = bonusDb[level].BonusHp;
				var defaultHp = CommonConstants.GetOrDefault("LeaderHpDefault",
					CommonConstants.DefaultIntValues["LeaderHpDefault"]);
				
				// The total is the leader's default HP plus this level's full bonus, shown beside
				// the increase.
				FontManager.CheckDefaultFont(totalHpText).text = (defaultHp + bonusHp).ToString();
				FontManager.CheckDefaultFont(bonusHpText).text = $"+{increaseHp}";
			}
			else
			{
				bonusHpPanel.SetActive(false);
			}
			FontManager.CheckDefaultFont(buttonConfirmText).text = LocalizationDataRepository.TranslateText("Text/LevelUpPopup/Button/ConfirmText");
		}

		[Handler("UserLevelUpInfoCanvas/ConfirmButton")]
		public void OnClosePopup(MVUIClick msg)
		{
			SoundModule.PlayUISound(UISound.Confirm);
			levelUpInfoCanvas.SetActive(false);
			// Releases the fields bound in InitLevelUpPopup; the next showing must fill them
			// again.
			injection.Clear(this);
		}
		
		private void SendLevelupLogTabjoy(int level)
		{
			var placementID = string.Empty;
			var eventName = string.Empty;

			// Only levels 5 to 30 in steps of 5 get a placement, and of those only 10, 15, 20 and
			// 30 also get a named event; any other level sends neither.
			switch (level)
			{
				case 5:
					placementID = "AccountLevel5";
					break;
				case 10:
					placementID = "AccountLevel10";
					eventName = "Level 10";
					break;
				case 15:
					placementID = "AccountLevel15";
					eventName = "Level 15";
					break;
				case 20:
					placementID = "AccountLevel20";
					eventName = "Level 20";
					break;
				case 25:
					placementID = "AccountLevel25";
					break;
				case 30:
					placementID = "AccountLevel30";
					eventName = "Level 30";
					break;
			}
			
			if (!placementID.IsNullOrEmpty())
			{
				var tapjoyPlacement = new CreateTapjoyPlacement();
				tapjoyPlacement.placementID = placementID;
				tapjoyPlacement.Dispatch();
			}
			if (!eventName.IsNullOrEmpty())
			{
				var tapjoyZENMETIXEvent = new ZENMETIXTrackingEvent();
				tapjoyZENMETIXEvent.eventName = eventName;
				tapjoyZENMETIXEvent.Dispatch();
			}
			
			// The user level is reported for every level, including ones that match no case above.
			Tapjoy.SetUserLevel(level);
		}
	}
}
