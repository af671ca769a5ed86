/*
 * Runs the UI tutorials. It keeps clearedList, the keys of cleared tutorials, which it rebuilds
 * from the account's tutorialProgress string on login or Reconnect and writes back to the server
 * as a comma-joined string. It also marks the matching tutorials cleared in
 * TutorialDataRepository. currentTutorial is the tutorial in progress: CheckCall picks the next
 * uncleared one, and ProgressStep parses it until it waits or clears, then saves and moves on. The
 * remaining messages pass their fields to tutorialBehaviour, wait for shop, scroll or mail events
 * before advancing, or reset and clear progress for debugging.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZenviRen.UI;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI.Shop;
using ZenviRen.UI.HomeMenu;
using EvtaRel.Duel;
using ZenviRen.UI.Modal;
using Melvezo;
using MVTCG.Network;
using RPC = ZenviRen.Protocol.SilvervineRPC;
using ZenviRen.Cutscene;

namespace ZenviRen
{
	using static ZenviRen.Data.DB;
	public partial class TutorialModule : Melvezo.Module
	{
		public class ProgressCall : MessageBase {}
		public class CheckCall : MessageBase {}
		public class MessageCall : MessageBase
		{
			public string Text;
			public float PositionY;
			public bool ShowBackground;
			public float AdditionalDelay;
		}
		public class HighlightCall : MessageBase
		{
			/// <summary>
			/// With IsWait set, the highlight handler also waits for a click, passing
			/// IsWaitInputBlock on.
			/// </summary>
			public string Target;
			public float Scale;
			public string AdditionalTarget;
			public string AttentionTarget;
			public bool IsWait;
			public bool IsWaitInputBlock;
		}
		public class WaitClickCall : MessageBase
		{
			public bool IsWaitInputBlock;
		}
		public class InputBlockCall : MessageBase
		{
			public bool IsBlock;
		}
		public class WaitActiveCall : MessageBase
		{
			public string Target;
		}
		public class WaitInactiveCall : MessageBase
		{
			public string Target;
			public bool InputBlock;
		}
		public class StarterDeckSpecialCall : MessageBase { }
		public class WaitShopLoadSpecialCall : MessageBase { public string ShopType; }
		public class EnableAttendanceCheckCall : MessageBase {};  // 출석부 활성화
		public class WaitMailRewardCall : MessageBase { };
		public class MailRewardOpenCall : MessageBase { };

        ///////////////////////////////////////////////////////////////////////////////////////////////////////
		// TutorialModule Debug Call

		public class DebugResetAllCall : MessageBase{}
		public class DebugClearAllCall : MessageBase{}
		public class DebugClearCall : MessageBase
		{
			public string Key;
		}
		public class DebugResetCall : MessageBase
		{
			public string Key;
		}
		public class DebugShopResetCall : MessageBase { }
		public class SkipAllCall : MessageBase { }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////
		// TutorialModule Debug Button Call

		public class DebugButtonCall : MessageBase{ public bool IsOpen; }
        /// <summary>
        /// Target is looked up by object name; CardName, when set, limits the bubble to a target
        /// whose CardView shows that card.
        /// </summary>
        public class SayCall : MessageBase
        {
            public string Target;
            public string CardName;
            public string Text;
            public PointF AdditionalOffset;
        };
        public class ScrollHomeMenuCall : MessageBase { public string Target; };

        /// <summary>
        /// Completed is filled only when Key names a known tutorial.
        /// </summary>
        public class AskPrerequisiteTutorialCompleted : QueryBase
        {
            public string Key;
            [QueryReply]
            public bool Completed;
        };
        /// <summary>
        /// This PlayerPrefs key is only deleted, on each login, by Migration_PatchDate.
        /// </summary>
        public const string LOCAL_KEY = "UITutorialProgress";
        /// <summary>
        /// Static, so it outlives the module; LoadClearedList sets it when the PVP marker is
        /// loaded, and OnRegistered saves the marker when it is set.
        /// </summary>
        public static bool IsPvpTutorial = false;
		/// <summary>
		/// Used by DebugButtonCall while the debug panel is open; SORTING_ORDER restores the normal
		/// order when it closes.
		/// </summary>
		private readonly int DEBUG_SORTING_ORDER = 6;	// Silvervine.Client.Platform.UnityCanvas : 5
		private readonly int SORTING_ORDER = 4;			// GameCamera WorldCanvas : 0, UICanvas : 1000

		[Injection]
		MVTCG.Network.ServerDataModule serverData = null;

		/// <summary>
		/// Returns an empty list when there is no user, the account can't be read, the campaign
		/// query fails, or the last finished normal stage is below 100002. Otherwise it splits the
		/// saved string on commas. For example "A,B," gives ["A","B",""], then the campaign clear
		/// key is appended if missing. The trailing empty entry is skipped by LoadClearedList.
		/// </summary>
		List<string> Progress
		{
			get
			{
				var result = new List<string>();

				var account = serverData.User;
				if( account == null )
					return result;

				var accountData = account.Account.TryRead();
				if( accountData == null)
				{
					Trace.Error("TutorialModule - Progress Get: Account is null");
					return result;
				}

				{
					// 모든 튜토리얼은 초보자 거리 장비까지 클리어하고 시작함.
					var finishedQuery = new StoryHistoryModule.GetMaxFinishedQuery( DuelParameter.DuelType.CampaignStage, Data.StageDifficulty.Normal );

					// 우선 쿼리부터 하는데
					if( finishedQuery.Query( null ) == false )
						return result;

					// 초보자 거리 장비까지 클리어 했다면 100002
					if( finishedQuery.LastID < 100002 )
						return result;
				}

				var loadString = accountData.tutorialProgress ?? string.Empty;
				result = loadString.Split(',').ToList();

				result.AddIfNotExist(TutorialConstants.CAMPAIGN_100002_CLEAR);

				return result;
			}
		}
		/// <summary>
		/// In-memory cleared keys, the source of truth for SaveToServer; AddKey appends without
		/// checking duplicates.
		/// </summary>
		List<string> clearedList;
		Tutorial currentTutorial;
		bool waitMailReward;

		public bool IsAutoStarting { get; private set; }
		public bool IsPlaying	// 현재 진행중인 튜토리얼이 있는지 체크 (씬 변경시 튜토리얼 체크를 위해 추가)
		{
			get
			{
				return currentTutorial != null && currentTutorial.ClearedThisScene == false && currentTutorial.Cleared == false;
			}
		}

		/// <summary> 출첵 활성화 여부 </summary>
		public bool AttendanceCheckEnabled
		{
			get{ return clearedList.Contains(TutorialConstants.ENABLE_ATTENDANCECHECK); }
		}


		/// <summary>
		/// Clears bubbles and overlays, then parses the current tutorial. It stops when there is no
		/// tutorial, when Parse returns false, or when the tutorial isn't cleared yet. If Parse
		/// leaves currentTutorial null, the continue runs ResetObjects once more and then exits at
		/// the null check. A cleared tutorial is saved, its funnel messages are sent, the rating
		/// popup may open, and the next tutorial is parsed in the same loop.
		/// </summary>
		void ProgressStep()
		{
			while(true)
			{
				ResetObjects();

				if(currentTutorial == null)
					break;

				if(currentTutorial.Parse() == false)
					break;

				if(currentTutorial == null)
					continue;

				if(currentTutorial.Cleared == false)
					break;

				SaveProgress(currentTutorial.Key);
				foreach (string funnelMessage in currentTutorial.FunnelMessages)
					SendFunnel(funnelMessage);

				if(currentTutorial.OpenRatingPopup)
					OpenRatingPopup();

				currentTutorial = StartNext();
			}
		}

		/// <summary>
		/// Takes tutorials from the repository until it finds one whose key isn't in clearedList,
		/// marking skipped ones cleared; returns null when Start runs out.
		/// </summary>
		Tutorial StartNext()
		{
			while(true)
			{
				var tutorial = TutorialDataRepository.Start();
				if(tutorial == null)
					return null;

				if( clearedList.Contains(tutorial.Key))
				{
					tutorial.SetCleared();
					continue;
				}

				return tutorial;
				
			}
		}

		/// <summary>
		/// Destroys every spoken bubble; the behaviour is told whether a tutorial is still active.
		/// </summary>
		void ResetObjects()
		{
			while(true)
			{
				foreach(GameObject gameObject in speechBubbleInstances)
					GameObject.Destroy(gameObject);
				speechBubbleInstances.Clear();

				tutorialBehaviour.ResetObjects(currentTutorial != null);
				break;
			}
		}

		/// <summary>
		/// Without a logged-in user neither the key is added nor anything is saved.
		/// </summary>
		void SaveProgress(string tutorialKey)
		{
			while(true)
			{
				if(serverData.User == null)
					return;

				AddKey(tutorialKey);
				break;
			}

			SaveToServer();
		}

		/// <summary>
		/// clearedList is new and empty here, so when IsPvpTutorial is set the marker is always
		/// added and saved, provided a user exists.
		/// </summary>
		public override void OnRegistered()
		{
			while(true)
			{
				clearedList = new List<string>();

				currentTutorial = null;
				ResetObjects();

				if(IsPvpTutorial == false)
					break;

				if(clearedList.Contains(TutorialConstants.PVP_TUTORIAL_MARKER))
					break;

				SaveProgress(TutorialConstants.PVP_TUTORIAL_MARKER);
				break;
			}
		}

		public override void OnUnregistering()
		{
			while(true)
			{
				currentTutorial = null;
				ResetObjects();
				break;
			}
		}

		public bool Any()
		{
			return !TutorialDataRepository.AllCleared();
		}

		public bool HideBackButton() {
			return !TutorialDataRepository.Cleared(TutorialConstants.SHOW_BACKBUTTON_KEY);
		}

		/// <summary>
		/// The repository is reloaded before LoadClearedList so SetCleared marks the fresh tutorial
		/// objects.
		/// </summary>
		public void Reconnect(GameObject go)
		{
			while(true)
			{
				TutorialDataRepository.Load(true);

				tutorialBehaviour = go.GetComponentInChildren<TutorialBehaviour>();
				break;
			}

			clearedList = new List<string>();
			LoadClearedList();
		}

		[Handler]
		void OnHandle( ProgressCall call )
		{
			ProgressStep();
		}

		/// <summary>
		/// A repeatable tutorial is reset when the active scene is one of its starting scenes; the
		/// reset handler nulls currentTutorial and removes its key. A new tutorial is picked only
		/// when none is current, and ProgressStep runs only if GoOn agrees.
		/// </summary>
		[Handler]
		void OnHandle( CheckCall call )
		{
			while(true)
			{
				DebugResetCall debugResetCall;

				var activeScene = SceneManager.GetActiveScene();

				var currentScene = activeScene.name;

				if(currentTutorial != null)
				{
					if(currentTutorial.IsRepeatable)
					{
						if( currentTutorial.StartingScenes.Exists(startingScene => startingScene.Scene == currentScene))
						{
							debugResetCall = new DebugResetCall();
							debugResetCall.Key = currentTutorial.Key;
							debugResetCall.Dispatch();
						}						
					}
				}

				if(currentTutorial == null)
					currentTutorial = StartNext();
				break;
			}

			if(currentTutorial == null)
				return;
			
			if(currentTutorial.GoOn())
				ProgressStep();
		}

		[Handler]
		void OnHandle( MessageCall call )
		{
			tutorialBehaviour.ShowMessage( call.Text, call.PositionY, call.ShowBackground, call.AdditionalDelay );
		}

		[Handler]
		void OnHandle( HighlightCall call )
		{
			while(true)
			{
				tutorialBehaviour.Highlight( call.Target, call.AdditionalTarget, call.AttentionTarget );
				break;
			}

			if(call.IsWait == false)
				return;

			while(true)
			{
				tutorialBehaviour.WaitForClick(call.IsWaitInputBlock);
				break;
			}
		}

		[Handler]
		void OnHandle( WaitClickCall call )
		{
			tutorialBehaviour.WaitForClick(call.IsWaitInputBlock);
		}

		[Handler]
		void OnHandle( InputBlockCall call )
		{
			tutorialBehaviour.InputBlock( call.IsBlock );
		}

		[Handler]
		void OnHandle( WaitActiveCall call )
		{
			tutorialBehaviour.WaitActive( call.Target );
		}

		[Handler]
		void OnHandle( WaitInactiveCall call )
		{
			tutorialBehaviour.WaitInactive( call.Target, call.InputBlock );
		}

		[Handler]
		void OnHandle( StarterDeckSpecialCall call )
		{
			ProgressStep();
		}

		[Handler]
		void OnHandle( WaitShopLoadSpecialCall call )
		{
			Chore.Execute(WaitShopLoad, call.ShopType);
		}

		/// <summary>
		/// The key is added before ProgressStep so AttendanceCheckEnabled is already true during
		/// the step; it reaches the server only with a later SaveToServer.
		/// </summary>
		[Handler]
		void OnHandle( EnableAttendanceCheckCall call )
		{
			while(true)
			{
				AddKey(TutorialConstants.ENABLE_ATTENDANCECHECK);
				ProgressStep();

				new AttendanceCheckModule.AutoRewardCall().Dispatch();
				break;
			}
		}

		/// <summary>
		/// Saves an empty progress string first, then reloads all tutorial definitions.
		/// </summary>
		[Handler]
		void OnHandle( DebugResetAllCall call )
		{
			while(true)
			{
				clearedList = new List<string>();

				SaveToServer();

				ResetObjects();

				TutorialDataRepository.Load(true);
				break;
			}
		}

		[Handler]
		void OnHandle( SkipAllCall call )
		{
			currentTutorial = null;

			SkipAllTutorial();
		}

		[Handler]
		void OnHandle( DebugClearAllCall call )
		{
			currentTutorial = null;

			SkipAllTutorial();
		}

		/// <summary>
		/// Reloads the tutorial's definition and marks it not cleared. If any of its activities is
		/// EnableAttendanceCheck, the attendance key is dropped too, so replaying it re-enables
		/// attendance. The key is removed and the shorter list is saved.
		/// </summary>
		[Handler]
		void OnHandle( DebugResetCall call )
		{
			while( true)
			{
				Tutorial tutorial;

				currentTutorial = null;

				TutorialDataRepository.Reload(call.Key);

				tutorial = TutorialDataRepository.Get(call.Key);

				tutorial.SetNotCleared();

				foreach (var group in tutorial.Elements)
				{
					foreach (TutorialActivityBase tutorialActivity in group.Value)
					{
						while( true)
						{
							if(tutorialActivity is EnableAttendanceCheck)
							{
								clearedList.Remove(TutorialConstants.ENABLE_ATTENDANCECHECK);
							}
							break;
						}
					}
							
				}

				RemoveKey(call.Key);

				SaveToServer();

				ResetObjects();

				break;
			}
		}

		/// <summary>
		/// After marking and saving, the CheckCall handler runs directly so the next tutorial
		/// starts at once.
		/// </summary>
		[Handler]
		void OnHandle( DebugClearCall call )
		{
			while( true)
			{
				Tutorial tutorial;

				tutorial = TutorialDataRepository.Get(call.Key);

				tutorial.SetCleared();

				currentTutorial = null;

				break;
			}			

			AddKey(call.Key);

			SaveToServer();

			ResetObjects();

			OnHandle(new CheckCall());
		}

		[Handler]
		void OnSwitch(MVStateModule.SwitchToWorldmap msg)
		{
			while(true)
			{
				if (msg.AutoStartStageID.HasValue == true)
					IsAutoStarting = true;
				else
					IsAutoStarting = false;
				break;
			}
		}

		[Handler]
		void OnHandle( DebugButtonCall msg )
		{
			while(true)
			{
				if (FeatureMatrix.Get("Debug") != FeatureOption.Enabled)
					break;

				if (msg.IsOpen)
				{
					tutorialBehaviour.SetSortingOrder(DEBUG_SORTING_ORDER);
					break;
				}

				tutorialBehaviour.SetSortingOrder(SORTING_ORDER);
				break;
			}
		}

		/// <summary>
		/// The repository is reloaded before the cleared list is rebuilt from the new account, so
		/// cleared flags land on fresh objects.
		/// </summary>
		[Handler]
		void OnHandle(LoginModule.LoginSuccessMessage msg)
		{
			while(true)
			{
				Migration_PatchDate();

				currentTutorial = null;

				ResetObjects();

				TutorialDataRepository.Load(true);

				clearedList = new List<string>();

				LoadClearedList();
				break;
			}
		}
		/// <summary>
		/// Tries Melvezo's finder first, then Unity's GameObject.Find, and logs and returns when
		/// both fail. A mismatched card name also returns without a bubble. Each bubble is recorded
		/// so that ResetObjects destroys it at the next step.
		/// </summary>
		[Handler]
		void OnHandle( SayCall msg )
		{
			UnityEngine.GameObject gameObject;
			gameObject = Melvezo.GameObjectEx.Find(msg.Target);
			if( gameObject == null )
				gameObject = UnityEngine.GameObject.Find(msg.Target);
			if( gameObject == null )
			{		
				UnityEngine.Debug.LogError( string.Format("{0}를 찾을 수 없습니다.", msg.Target) );
				return;
			}

			CardView cardView;
			cardView = gameObject.GetComponentInChildren<CardView>();
			if( cardView != null && msg.CardName != null )
			{
				EvtaRel.CardInfo card;
				card = cardView.GetCardInfo();

				if( card.CardName != msg.CardName )
					return;
			}

			ZenviRen.Cutscene.SpeechBubble speechBubble;
			speechBubble = ZenviRen.Cutscene.SpeechBubble.PopInstant(gameObject.transform, cardView, msg.Text, msg.AdditionalOffset);

			speechBubbleInstances.Add(speechBubble.gameObject);
		}

		[Handler]
		void OnHandle( ScrollHomeMenuCall msg )
		{
			while(true)
			{
				HomeMenuMap menu;

				menu = Melvezo.GameObjectEx.Find<HomeMenuMap>("HomeMenuMap");
				if( menu == null )
					return;

				if( false == msg.Target.IsNullOrEmpty() )
				{
					menu.MoveToButton(msg.Target);
					break;
				}

				menu.TutorialOverviewMapScroll();
				break;
			}

			Chore.Execute(WaitScrollEnd);
		}

		/// <summary>
		/// An unknown key returns false and leaves Completed untouched. Otherwise Completed is the
		/// AND over prerequisites that target tutorials, so a tutorial with none counts as
		/// completed.
		/// </summary>
		[Handler]
		bool OnQuery( AskPrerequisiteTutorialCompleted query)
		{
			while(true)
			{
				Tutorial tutorial;

				tutorial = TutorialDataRepository.Get(query.Key);

				if(tutorial == null)
					return false;

				bool completed = true;

				foreach(var req in tutorial.Prerequisites)
				{
					if (req.TargetValue != Prerequisite.Target.Tutorial)
						continue;

					completed &= TutorialHelper.TutorialCleared(req.ClearedValue, req.What);
				}

				query.Completed = completed;
				break;
			}

			return true;
		}

		[Handler]
		void OnHandle( DebugShopResetCall msg )
		{
			PlayerPrefsModule playerPrefsModule;
			playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
			playerPrefsModule.SaveBoolIfChanged( TutorialConstants.SHOP_COMPLETE_PREF, false );
		}

		[Handler]
		void OnHandle( WaitMailRewardCall msg)
		{
			waitMailReward = true;
		}

		[Handler]
		void OnHandle( MailRewardOpenCall msg )
		{
			while( true )
			{
				if( false == waitMailReward )
					break;

				waitMailReward = false;

				ProgressStep();
				break;
			}			
		}

		/// <summary>
		/// Null or empty funnel strings are dropped.
		/// </summary>
		void SendFunnel( string funnelInfo)
		{
			while( true )
			{
				ReportFunnelMessage message;

				if( funnelInfo.IsNullOrEmpty() )
					break;

				message = new ReportFunnelMessage();
				message.FunnelInfo = funnelInfo;
				message.Dispatch();
				break;
			}
		}

		void OpenRatingPopup()
		{
			new ModalModule.OpenRatingMessage().Dispatch();
		}

		void Migration_PatchDate()
		{
			PlayerPrefs.DeleteKey( LOCAL_KEY );
		}

		/// <summary>
		/// Replaces clearedList with every repository key and marks each tutorial cleared. It then
		/// adds the attendance key, sets the shop-complete pref and saves.
		/// </summary>
		void SkipAllTutorial()
		{
			while( true)
			{
				clearedList = TutorialDataRepository.GetAllKeys();

				foreach (string key in clearedList)
				{
					while( true)
					{
						TutorialDataRepository.Get(key).SetCleared();
						break;
					}
				}

				AddKey(TutorialConstants.ENABLE_ATTENDANCECHECK);

				PlayerPrefsModule playerPrefsModule;
				playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
				playerPrefsModule.SaveBoolIfChanged( TutorialConstants.SHOP_COMPLETE_PREF, true );

				SaveToServer();

				ResetObjects();

				break;
			}			
		}

		void RemoveKey(String key)
		{
			clearedList.Remove(key);
		}

		void AddKey(String key)
		{
			clearedList.Add(key);
		}

		/// <summary>
		/// Keeps the attendance key and any entry the repository knows, so the PVP marker survives
		/// only if the repository has that key. If the shop lists TutorialRandomBox with
		/// availableCount 0, the hardcoded shop clear key is added. Every kept key that names a
		/// tutorial is then marked cleared.
		/// </summary>
		void LoadClearedList()
		{
			while( true)
			{
				List<string> progresses;
				Protocol.ShopItemRow shopItemRow;

				progresses = Progress;

				foreach (string progress in progresses)
				{
					while(true)
					{
						if(progress.IsNullOrEmpty())
							break;

						if(progress == TutorialConstants.ENABLE_ATTENDANCECHECK)
						{
							clearedList.Add(progress);
							break;
						}

						if(ZenviRen.Data.DB.TutorialDataRepository.Get(progress) != null)
						{
							clearedList.Add(progress);
						}
						break;
					}
				}

				var shop = GameSystem.FindModule<ShopModule>();

				if (shop != null)
				{
					shopItemRow = shop.GetShopItem("TutorialRandomBox");
					while( true)
					{
						if( shopItemRow == null || shopItemRow.availableCount != 0)
							break;

						while( true)
						{
							clearedList.AddIfNotExist(TutorialConstants.CLEAR_SHOPTUTORIAL_HARDCODED);
							break;
						}
						break;
					}
				}

				break;
			}

			Tutorial tutorial;

			foreach (String clearedKey in clearedList)
			{
				while( true)
				{
					tutorial = TutorialDataRepository.Get(clearedKey);
					break;
				}
				
				if(tutorial != null)
					tutorial.SetCleared();
			}
			
			if(clearedList.Contains(TutorialConstants.PVP_TUTORIAL_MARKER))
				IsPvpTutorial = true;
		}

		/// <summary>
		/// Sorts clearedList in place, then writes each key followed by a comma, e.g. ["B","A"]
		/// becomes "A,B,". Success is ignored; failure is only logged.
		/// </summary>
		void SaveToServer()
		{
			while(true)
			{
				string saveString;
				MVTCG.Network.RPCModule network;

				clearedList.Sort();

				saveString = String.Empty;

				foreach (string keyString in clearedList)
				{					
					saveString += keyString + ",";
				}

				network = GameSystem.FindModule<MVTCG.Network.RPCModule>();

				network.Account.SetTutorialProgressAsync(saveString, result =>
				{
				}, LogicError =>
				{
					Trace.Error("ForceSetTutorialAsync is Failed: ", LogicError.msg);
				});
				break;
			}			
		}

		/// <summary>
		/// Waits for the shop's reply to the item query, then advances the tutorial.
		/// </summary>
		IEnumerator WaitShopLoad(string shopType)
		{
			yield return Melvezo.WaitFor.Reply(new UI.Shop.ShopUI.AskShopItemExist{ShopType = shopType});
			ProgressStep();
		}

		/// <summary>
		/// Waits for the home menu map to finish scrolling, then advances the tutorial.
		/// </summary>
		IEnumerator WaitScrollEnd()
		{
			yield return Melvezo.WaitFor.Message<HomeMenuMap.CompletedScroll>();
			ProgressStep();
		}
	}
}
