/*
 * Drives the profile header of the UI: player name, level, an experience bar or an activity point
 * bar, gold and gem counters, and the back, menu, shop and claim buttons. Bus messages drive it.
 * Login and the four server table updates call UpdateProfile, which reads current values from the
 * data modules and pushes them into the value updaters, either at once or animated. History and
 * state messages switch the header layout through the status selector by enum name. Awake wires
 * the buttons, resets the display through Init, then hides the object until a Show message turns
 * it on.
 */
namespace ZenviRen.UI
{
	using ZenviRen.Data;
	using ZenviRen.Localization;
	using static ZenviRen.Message;
	using ZenviRen.Protocol;
	using ZenviRen.Sound;
	using ZenviRen.UI.Modal;
	using ZenviRen.UI.StateSelector;
	using Melvezo;
	using DG.Tweening;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using EvtaRel;

	public partial class UserProfile : MVUIPartBehaviour
	{
		/// <summary>
		/// Turned on or off by SetMenuButtonVisible.
		/// </summary>
		[SerializeField] private GameObject button;
		/// <summary>
		/// Shown by UpdateExp only while the current level has a row in the level table; the
		/// activity point group is shown otherwise.
		/// </summary>
		[SerializeField] private GameObject expBarGroup;
		[SerializeField] private GameObject resourcesGroup;
		/// <summary>
		/// Each name is passed as a string to statusSelector.Set, so the names must match the state
		/// names the selector knows.
		/// </summary>
		public enum InfoState
		{
			Top,
			Sub,
			Sub_TitleOnly,
		}

		/// <summary>
		/// Also applied by name through statusSelector.Set, which shares the same selector with
		/// InfoState.
		/// </summary>
		public enum PanelState
		{
			DefaultFrame,
			NoShadow,
			NoFrame,
		}
		public class Show : Melvezo.MessageBase
		{
			public bool IsShow;
		}

		public class ShowResourcesGroup : Melvezo.MessageBase
		{
			public bool IsShow;
		}

		public class ChangePanelState : Melvezo.MessageBase
		{
			public UserProfile.PanelState State;
		}

		public class ChangeInfoState : Melvezo.MessageBase
		{
			public UserProfile.InfoState State;
		}

		public class SetMenuButtonVisible : Melvezo.MessageBase
		{
			public bool IsVisible;
		}

		public class ResetUserProfileMessage : Melvezo.MessageBase
		{
		}

        /// <summary>
        /// Bound to the root object; SetPanelState and SetInfoState both drive it.
        /// </summary>
        [Melvezo.SceneObject("./")]
        StatusSelector statusSelector;

		[Melvezo.SceneObject("./ExpBarGroup/BarFill")]
		MVProgressBar expBar;

		[Melvezo.SceneObject("./ExpText")]
		Text expText;

		[Melvezo.SceneObject("./ExpValueUpdater")]
		ValueTextUpdater expUpdater;

		[Melvezo.SceneObject("./ActivityPointBarGroup")]
		StateSelector.StateSelector_V3 activityPointBarGroup;

		[Melvezo.SceneObject("./ActivityPointBarGroup/ReceiveGroup/Button")]
		Button activityPointButton;

		[Melvezo.SceneObject("./ActivityPointBarGroup/BarFill")]
		MVProgressBar avtivityPointBar;

		[Melvezo.SceneObject("./ActivityPointText")]
		Text activityPointText;

		[Melvezo.SceneObject("./ActivityPointValueUpdater")]
		ValueTextUpdater activityUpdater;

		[Melvezo.SceneObject("./GuildEmblem")]
		Image guildEmblem;

		[Melvezo.SceneObject("./GuildText")]
		Text guildNameText;

		[Melvezo.SceneObject("./CharNameText")]
		Text userNameText;

		[Melvezo.SceneObject("./CharLevelText")]
		Text levelText;

		[Melvezo.SceneObject("./MenuText")]
		Text menuNameText;

		[Melvezo.SceneObject("./Button_Back")]
		Button backButton;

		/// <summary>
		/// The same GemGroup object also supplies gemButton, and GoldGroup supplies both
		/// goldUpdater and goldButton.
		/// </summary>
		[Melvezo.SceneObject("./GemGroup")]
		ValueTextUpdater gemUpdater;

		[Melvezo.SceneObject("./GoldGroup")]
		ValueTextUpdater goldUpdater;

		[Melvezo.SceneObject("./GemGroup")]
		Button gemButton;

		[Melvezo.SceneObject("./GoldGroup")]
		Button goldButton;

		[Melvezo.SceneObject("./Button_Menu")]
		Button menuButton;

		[Melvezo.Injection]
		MVTCG.Network.ServerDataModule serverDataModule;

		[Melvezo.Injection]
		UserLevelDataModule levelDataModule;

		bool isSkip;

		bool isShow;

		/// <summary>
		/// True from the moment a claim request is sent until the success or failure callback
		/// returns.
		/// </summary>
		bool isReceiveExtraExp;

		/// <summary>
		/// Caches the last applied states. They start at DefaultFrame and Top, so a first request
		/// for either of those values is ignored as unchanged.
		/// </summary>
		PanelState panelState;

		InfoState infoState;

		public bool IsSkip
		{
			get
			{
				return this.isSkip;
			}

			set
			{
				// Acts only on a change. Turning skip on finishes the exp, gem and gold counters
				// at once; the activity counter is not touched, and turning skip off does nothing
				// more.
				if (this.isSkip != value)
				{
					this.isSkip = value;

					if (this.isSkip)
					{
						this.expUpdater.Skip();
						this.gemUpdater.Skip();
						this.goldUpdater.Skip();
					}
				}
			}
		}

		protected override void Awake()
		{
			base.Awake();

			// The back button gets two listeners, popping the UI history and playing the cancel
			// sound; the menu button below likewise pairs opening the options menu with a click
			// sound.
			this.backButton.onClick.AddListener(() =>
			{
				new UIHistoryModule.PopHistory().Dispatch();
			});

			this.backButton.onClick.AddListener(() =>
			{
				SoundModule.PlayUISound(UISound.Cancel, this.backButton.gameObject);
			});

			this.menuButton.onClick.AddListener(() =>
			{
				new ModalModule.OpenOptionMenu().Dispatch();
			});

			this.menuButton.onClick.AddListener(() =>
			{
				SoundModule.PlayUISound(UISound.Click, this.menuButton.gameObject);
			});

			this.gemButton.onClick.AddListener(() =>
			{
				var state = Melvezo.GameSystem.FindModule<MVStateModule>();

				// While the shop state is already active, pressing a currency button does nothing,
				// not even play a sound.
				if (state.CurrentState == MVStateModule.State.Shop)
				{
					return;
				}

				SoundModule.PlayUISound(UISound.Click, this.menuButton.gameObject);

				var dispatch = new MVStateModule.SwitchToShop();
				dispatch.ShopType = ShopType.GemRecharge;
				dispatch.Dispatch();
			});

			this.goldButton.onClick.AddListener(() =>
			{
				var state = Melvezo.GameSystem.FindModule<MVStateModule>();

				if (state.CurrentState == MVStateModule.State.Shop)
				{
					return;
				}

				SoundModule.PlayUISound(UISound.Click, this.menuButton.gameObject);

				var dispatch = new MVStateModule.SwitchToShop();
				dispatch.ShopType = ShopType.GoldRecharge;
				dispatch.Dispatch();
			});

			this.activityPointButton.onClick.AddListener(() =>
			{
				// Blocks repeat claims while a request is pending. The success and failure
				// callbacks clear the flag.
				if (this.isReceiveExtraExp !=false)
				{
					return;
				}

				this.isReceiveExtraExp = true;
				var rpc = Melvezo.GameSystem.FindModule<MVTCG.Network.RPCModule>();
				// The first callback handles success and clears the flag itself; the failure
				// lambda clears it before logging.
				rpc.Account.ReceiveExtraExpRewardAsync(ReceiveExtraExpReward, (error) =>
				{
					this.isReceiveExtraExp = false;
					ReceiveExtraExpRewardFail(error);
				});
			});

			// Init runs after the listeners are wired, and the object is then deactivated, so
			// nothing shows until a Show message arrives.
			this.Init();

			this.gameObject.SetActive(false);
		}

		private void Update()
		{
		}

		[Melvezo.Handler]
		void Handler(ResetUserProfileMessage msg)
		{
			this.Init();
		}

		[Melvezo.Handler]
		void Handler(LoginModule.LoginSuccessMessage msg)
		{
			// Login refreshes with skip on, so values appear without counting animations.
			this.UpdateProfile(true);
		}
		
		[Melvezo.Handler]
		void Handler(Show msg)
		{
			this.isShow = msg.IsShow;
			this.gameObject.SetActive(msg.IsShow);
		}

		[Melvezo.Handler]
		void Handler(SetMenuButtonVisible msg)
		{
			this.button.SetActive(msg.IsVisible);
		}

		/// <summary>
		/// Each of the four table update handlers refreshes with skip off, so changed values
		/// animate.
		/// </summary>
		[Melvezo.Handler("update_account")]
		void OnUpdateAccount(MVTCG.Network.ServerDataModule.TableUpdated msg)
		{
			this.UpdateProfile(false);
		}

		[Melvezo.Handler("update_levelAndExp")]
		void OnUpdateLevelAndExp(MVTCG.Network.ServerDataModule.TableUpdated msg)
		{
			this.UpdateProfile(false);
		}

		[Melvezo.Handler("update_money")]
		void OnUpdateMoney(MVTCG.Network.ServerDataModule.TableUpdated msg)
		{
			this.UpdateProfile(false);
		}

		[Melvezo.Handler("update_progressReward")]
		void OnUpdateProgressReward(MVTCG.Network.ServerDataModule.TableUpdated msg)
		{
			this.UpdateProfile(false);
		}

		[Melvezo.Handler]
		void Handler(UI.DeckEditor.DeckEditorMessage.InitializeDeck msg)
		{
			this.UpdateLeader(msg.Index);
		}

		[Melvezo.Handler]
		void Handler(UI.DeckEditor.DeckEditorMessage.SaveDeck msg)
		{
			this.UpdateLeader();
		}

		[Melvezo.Handler]
		void Handler(UIHistoryModule.ClearHistory msg)
		{
			this.SetInfoState(InfoState.Top);
		}

		[Melvezo.Handler]
		void Handler(UIHistoryModule.UpdateHistory msg)
		{
			// A null name key leaves both the title and the layout state unchanged.
			if (msg.NameKey == null)
			{
				return;
			}

			menuNameText.SetTextTranslator(msg.NameKey);

			if (msg.IsHideBackButton == true)
			{
				this.SetInfoState(InfoState.Sub_TitleOnly);
			}
			else
			{
				this.SetInfoState(InfoState.Sub);
			}
		}

		[Melvezo.Handler]
		void Handler(ShowResourcesGroup msg)
		{
			this.resourcesGroup.SetActive(msg.IsShow);
		}

		[Melvezo.Handler]
		void Handler(ChangePanelState msg)
		{
			this.SetPanelState(msg.State);
		}

		[Melvezo.Handler]
		void Handler(ChangeInfoState msg)
		{
			this.SetInfoState(msg.State);
		}

		/// <summary>
		/// Shows the current totals minus the given reward amounts, all set at once. For experience
		/// it steps back at most one level. Example: level 5 with 30 exp and addedExp 50 gives -20,
		/// so the level becomes 4 and exp becomes level 4's requiredExp plus -20, i.e. 80 when that
		/// is 100. At level 1 the level stays 1.
		/// </summary>
		public void InitProductReward(int addedExp, int addedGold, int addedGem)
		{
			int level = this.levelDataModule.Level;
			int exp = this.levelDataModule.Exp - addedExp;

			if (exp < 0)
			{
				if ((--level) == 0)
				{
					level = 1;
				}

				LevelTableData levelTableData = LevelTableData.GetLevelTableData();
				LevelData data = levelTableData.levelTable[level];

				exp = data.requiredExp + exp;
			}

			this.UpdateExp(level, exp, immediatly: true);

			// Gold is read from TestingModule, while gem comes from a money query that falls back
			// to 0.
			this.UpdateGold(Melvezo.GameSystem.FindModule<TestingModule>().Gold - addedGold, immediatly: true);

			var query = new MoneyModule.GetMoneyQuery(MoneyType.Gem.RawValue);

			var gem = query.Query() ? query.Money : 0;
			this.UpdateGem(gem - addedGem, immediately: true);
		}

		/// <summary>
		/// Finishes any running exp, gold and gem count animations.
		/// </summary>
		public void SkipProduct()
		{
			this.expUpdater.Skip();
			this.goldUpdater.Skip();
			this.gemUpdater.Skip();
		}

		/// <summary>
		/// Null arguments fall back to the level data module's values. With immediatly set, the bar
		/// and counter jump to the new value; otherwise the bar tweens and the counter counts up.
		/// </summary>
		public void UpdateExp(int? level = null, int? exp = null, bool immediatly = false)
		{
			if (this.IsDestroyed())
			{
				return;
			}

			if (!level.HasValue)
			{
				level = this.levelDataModule.Level;
			}

			if (!exp.HasValue)
			{
				exp = this.levelDataModule.Exp;
			}

			var levelTableData = LevelTableData.GetLevelTableData();

			if (levelTableData.levelTable.ContainsKey(level.Value))
			{
				this.expBarGroup.SetActive(true);
				this.activityPointBarGroup.SetActive(false);

				var data = levelTableData.levelTable[level.Value];
				var requiredExp = (float)data.requiredExp;
				this.levelText.CheckDefaultFont().text = string.Format("LV.{0}", level.Value);
				// The percentage is truncated, for example exp 47 of 60 gives 78.33, shown as 78%.
				this.expText.CheckDefaultFont().text = string.Format("{0}%", (int)((float)exp.Value / requiredExp * 100f));

				if (immediatly)
				{
					this.expBar.Value = (float)exp.Value / requiredExp;
					this.expUpdater.InitValue(exp.Value);
				}
				else
				{
					// Kills any tween still running on this bar so that two updates don't fight
					// over its value. The new tween is registered under the same hash key below.
					ActiveTweenPool.Instance.Kill(this.expBar.GetHashCode(), false);

					// Tweens linearly over 0.3 seconds from the bar's current value to exp divided
					// by requiredExp.
					var tween = DOTween.Sequence()
					.Append(
						DOTween.To(
							() =>
							{
                                return this.expBar.Value;
                            },
							(v) =>
							{
                                this.expBar.Value = v;
                            },
							(float)exp.Value / requiredExp, 0.3f)
						.SetEase(Ease.Linear)
					);

					tween.Play();
					ActiveTweenPool.Instance.Add(this.expBar.GetHashCode(), tween);
					this.expUpdater.UpdateValue(exp.Value, UISound.MoneyCount);
				}
			}
			else
			{
				// A level with no table row is shown as full: the bar is at 1 and the text reads
				// 100%, and the activity point group is shown instead.
				this.expBarGroup.SetActive(false);
				this.activityPointBarGroup.SetActive(true);

				this.levelText.CheckDefaultFont().text = string.Format("LV.{0}", level.Value);
				this.expText.CheckDefaultFont().text = string.Format("100%");
				this.expBar.Value = 1f;
				this.expUpdater.InitValue(exp.Value);
			}
		}

		/// <summary>
		/// A null gold reads the "Gold" money entry, or 0 if the query fails; immediatly sets the
		/// counter outright, and otherwise it counts with the money sound.
		/// </summary>
		public void UpdateGold(int? gold = null, bool immediatly = false)
		{
			if (this.IsDestroyed())
			{
				return;
			}

			if (!gold.HasValue)
			{
				var query = new MoneyModule.GetMoneyQuery("Gold");

				if (query.Query())
				{
					gold = query.Money;
				}
				else
				{
					gold = 0;
				}
			}

			if (immediatly)
			{
				this.goldUpdater.InitValue(gold.Value);
			}
			else
			{
				this.goldUpdater.UpdateValue(gold.Value, UISound.MoneyCount);
			}
		}

		/// <summary>
		/// Same flow as UpdateGold, using the "Gem" money entry.
		/// </summary>
		public void UpdateGem(int? gem = null, bool immediately = false)
		{
			if (this.IsDestroyed())
			{
				return;
			}

			if (!gem.HasValue)
			{
				var query = new MoneyModule.GetMoneyQuery("Gem");

				if (query.Query())
				{
					gem = query.Money;
				}
				else
				{
					gem = 0;
				}
			}

			if (immediately)
			{
				this.gemUpdater.InitValue(gem.Value);
			}
			else
			{
				this.gemUpdater.UpdateValue(gem.Value, UISound.MoneyCount);
			}
		}

		public void UpdateActivityPoint(int? activityPoint = null, bool immediately = false)
		{
			if (this.IsDestroyed())
			{
				return;
			}

			// A null value reads the progress of the "ExtraExp" progress reward row, or 0 when
			// there is no such row.
			if (!activityPoint.HasValue)
			{
				string key = "ExtraExp";
				var progressReward = serverDataModule.User.ProgressRewardRow.ReadByKey(key);

				if (progressReward != null)
				{
					activityPoint = progressReward.progress;
				}
				else
				{
					activityPoint = 0;
				}
			}

			int progress = DB.CommonConstants["ExtraExp"];

			// The fraction is taken against the common "ExtraExp" constant. Example: 150 of 200
			// gives a bar value of 0.75 and the text 75%, and the group stays in the Default
			// state. Reaching 200 or more switches it to FullLevel.
			float value = (float)activityPoint.Value;
			this.avtivityPointBar.Value = value / (float)progress;
			this.activityPointText.CheckDefaultFont().text = $"{Mathf.Floor((value / progress) * 100)}%";

			this.activityPointBarGroup.Set(!(this.avtivityPointBar.Value >= 1f) ? "Default" : "FullLevel");
			
			if (immediately)
			{
				this.activityUpdater.InitValue(activityPoint.Value);
			}
			else
			{
				this.activityUpdater.UpdateValue(activityPoint.Value, UISound.MoneyCount);
			}
		}

		/// <summary>
		/// Resets the display to an empty profile: blank names, hidden emblem, level 1 with 0 exp,
		/// and every counter set to 0 at once. It runs from Awake and on ResetUserProfileMessage.
		/// </summary>
		void Init()
		{
			this.userNameText.CheckDefaultFont().text = string.Empty;
			this.guildNameText.CheckDefaultFont().text = string.Empty;
			this.guildEmblem.SetActive(false);
			this.UpdateExp(1, 0, true);
			this.UpdateGold(0, true);
			this.UpdateGem(0, true);
			this.UpdateActivityPoint(0, true);
		}

		void UpdateLeader(int deckIndex = -1)
		{
            if (!LoginModule.IsLoggedIn)
            {
				return;
            }
		}

		void UpdateProfile(bool skip = false)
		{
			// IsSkip is set before the updates so that, when skipping, running count animations
			// finish before the new values are set directly.
			this.IsSkip = skip;

			var userName = this.serverDataModule.UserName;

			// A "UserNameOverride" config entry replaces the server's user name in the display.
			if (Melvezo.GameSystem.Config.Contain("UserNameOverride"))
			{
				userName = Melvezo.GameSystem.Config.Get("UserNameOverride");
			}

			this.userNameText.CheckDefaultFont().text = userName;

			this.UpdateExp(null, null, this.IsSkip);
			this.UpdateGold(null, this.IsSkip);
			this.UpdateGem(null, this.IsSkip);
			this.UpdateActivityPoint(null, this.isSkip);
			this.UpdateLeader();
		}

		void SetPanelState(PanelState state)
		{
			// Repeat requests for the current state return early, which also avoids the log line
			// and the selector call.
			if (this.panelState == state)
			{
				return;
			}

			// Values outside the three named members match no case and are ignored, leaving the
			// cached state as it was.
			switch (state)
			{
				case PanelState.DefaultFrame:
				case PanelState.NoShadow:
				case PanelState.NoFrame:
					Debug.Log($"<UI> {this.GetType().Name} {this.name} : SetPanelState {state}");
					this.statusSelector.Set(state.ToString());
					this.panelState = state;
					break;
			}
		}

		/// <summary>
		/// Same rules as SetPanelState, applied to the info layout through the same selector.
		/// </summary>
		void SetInfoState(InfoState state)
		{
			if (this.infoState == state)
			{
				return;
			}

			switch (state)
			{
				case InfoState.Top:
				case InfoState.Sub:
				case InfoState.Sub_TitleOnly:
					Debug.Log($"<UI> {this.GetType().Name} {this.name} : SetInfoState {state}");
					this.statusSelector.Set(state.ToString());
					this.infoState = state;
					break;
			}
		}

		void ReceiveExtraExpReward(Protocol.Account_ReceiveExtraExpReward.Ret result)
		{
			var playerPrefs = Melvezo.GameSystem.FindModule<PlayerPrefsModule>();

			// Clears every stored preference whose key contains "ActivityPointMaxAt" before
			// showing the reward.
			playerPrefs.DeleteAll(x => x.Contains("ActivityPointMaxAt"));

			isReceiveExtraExp = false;

			List<MailRewardData> rewardList = new List<MailRewardData>();
			// A null parcel still opens the reward modal, with an empty list.
			if (result.parcel != null)
			{
				rewardList.AddRange(MailParser.Parse(result.parcel.Data));
			}

			new ModalModule.OpenMailRewardCall()
			{
				RewardKey = "EXTRA_EXP_REWARD",
				RewardDataList = rewardList,
			}.Dispatch();
		}

		/// <summary>
		/// Only logs the server's error message; the flag is cleared by the failure lambda in Awake
		/// before this runs.
		/// </summary>
		private static void ReceiveExtraExpRewardFail(Protocol.LogicError result)
		{
			Melvezo.Trace.Error("ReceiveExtraExpRewardAsync is Failed: " + result.msg);
		}
	}
}
