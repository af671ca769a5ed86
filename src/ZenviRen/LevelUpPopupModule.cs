/*
 * Tracks the user's level from server data and opens the level-up popup when it changes. On login,
 * currentLevel records the starting level as a baseline. IsLevelUp compares that baseline with the
 * live level. When the level differs, a LevelUpPopupMessage stores the new level and gathers
 * unlock text; unless the feature is off, it then dispatches the popup call and the analytics. A
 * currentLevel of 0 means there is no baseline yet, so both paths report nothing before login.
 */
using System.Linq;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.UI.Modal;
using Melvezo;
using static Melvezo.ToyModule;
using MVTCG.Network;
using TapjoyUnity;
using UnityEngine;

namespace ZenviRen
{
	public class IsLevelUp : QueryBase { }

	public class UserLevelDataModule : Module
	{
		/// <summary>
		/// Falls back to 0 when no user data is loaded, which the handlers below treat as having no
		/// baseline.
		/// </summary>
		public int Level => serverData.User?.LevelAndExp.TryRead().level ?? 0;
		public int Exp => serverData.User == null ? 0 : serverData.User.LevelAndExp.TryRead().exp;

		public int ActivityPoint => serverData.User?.ProgressRewardRow.ReadByKey(UserValuesKey.ExtraExp)?.progress ?? 0;

		[Injection]

		private ServerDataModule serverData;

		private int currentLevel;

		public void InitCurrentLevel()
		{
			currentLevel = Level;
		}
		
		#region Handler
		[Handler]
		void Handler_LoginSuccess(LoginModule.LoginSuccessMessage msg)
		{
			InitCurrentLevel();
			Tapjoy.SetUserLevel(Level);
		}
		
		[Handler]
		bool Handler(IsLevelUp msg)
		{
			// Returns false before the login baseline exists and whenever the level is unchanged.
			return currentLevel != 0 
			       && currentLevel != Level;
		}
		
		[Handler]
		void Handler_UpdateUserData(LevelUpPopupMessage msg)
		{
			if (currentLevel == 0)
			{
				return;
			}

			if (currentLevel == Level)
			{
				return;
			}
			
			// Recorded before dispatch, so a repeated message at the same level returns early.
			// This happens even when the feature is off and no popup opens.
			currentLevel = Level;

			LevelUnlockContentData unlockContents = null;
			var getMessage = new UnlockMessage.GetLevelUpUnlockMessage();
			var isSuccess = getMessage.Query();
			// unlockContents stays null when the query fails or returns no entries.
			if (isSuccess && getMessage.Message.Any())
			{
				unlockContents = new LevelUnlockContentData(currentLevel, getMessage.Message);
			}

			FeatureOption isFeatureOn = FeatureMatrix.Get(FeatureKey.LevelupPopup);
			// The popup call and log go out only when this feature option is not Off.
			if (isFeatureOn != FeatureOption.Off)
			{
				var message = new ModalModule.OpenLevelUpPopupCall();
				message.Level = Level;
				message.UnlockContents = unlockContents;
				message.OnClickClose = msg.OnClickClose;
				message.UseTopmostLayer = msg.UseTopmostLayer;
				message.Dispatch();

				SendLevelupLogTabjoy(Level);
			}
		}
		#endregion
		private void SendLevelupLogTabjoy(int level)
		{
			var placementID = string.Empty;
			var eventName = string.Empty;

			// Any multiple of 5 gets a placement and any multiple of 10 also gets a named event.
			// Level 15 yields only AccountLevel15, while level 40 yields AccountLevel40 and Level
			// 40.
			if (level % 5 == 0)
				placementID = string.Format("AccountLevel{0}", level);
			if (level % 10 == 0)
				eventName = string.Format("Level {0}", level);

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
		}
	}
}
