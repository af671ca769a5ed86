/*
 * A popup for picking the stage difficulty of special missions. A Show message opens it and loads
 * the current difficulty and unlock mode, and a Hide message closes it. Awake wires each
 * difficulty toggle the same way. Switching on a toggle other than the current difficulty
 * dispatches ChangeDifficulty, records that same action in history under "SelectMode", plays a
 * click and closes. Switching off the current one only plays a click and closes. The `difficulty`
 * field, set in Initialize, is what every toggle handler compares against.
 */
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.ReddotIndicator;
using ZenviRen.Sound;
using ZenviRen.UI;
using Melvezo;
using System;
using UnityEngine;
using UnityEngine.UI;

public class StageDifficultyPopup : BasePopup
{
	/// <summary>
	/// Difficulty is the mode currently selected; UnlockMode is formatted into the state name that
	/// DifficultySelect shows.
	/// </summary>
	public class Show : MessageBase
	{
		public StageDifficulty Difficulty;

		public StageDifficulty UnlockMode;
	}

	public class Hide : MessageBase
	{
	}

	[SceneObject("./Background")]
	private BackgroundTrigger bgTrigger;

	[SceneObject("./DifficultySelect")]
	private StatusSelector DifficultySelect;

	[SceneObject("./DifficultyNormal")]
	private Toggle NormalButton;

	/// <summary>
	/// Bound to the same object as NormalButton: the Toggle handles selection and the
	/// StatusSelector shows the new-mark state set in UpdateReddot.
	/// </summary>
	[SceneObject("./DifficultyNormal")]
	private StatusSelector NormalSelector;

	[SceneObject("./DifficultyHard")]
	private Toggle HardButton;

	[SceneObject("./DifficultyHard")]
	private StatusSelector HardSelector;

	/// <summary>
	/// The disabled variants dispatch the same difficulty as their enabled twins and are kept in
	/// step with them in Initialize.
	/// </summary>
	[SceneObject("./DifficultyHard_Disabled")]
	private Toggle HardButton_Disabled;

	[SceneObject("./DifficultyVeryHard")]
	private Toggle VeryHardButton;

	[SceneObject("./DifficultyVeryHard")]
	private StatusSelector VeryHardSelector;

	[SceneObject("./DifficultyVeryHard_Disabled")]
	private Toggle VeryHardButton_Disabled;

	/// <summary>
	/// Difficulty selected when the popup opened; the toggle handlers use it to tell a real change
	/// from reselecting the current mode.
	/// </summary>
	private StageDifficulty difficulty;

	protected override void Awake()
	{
		base.Awake();
		// Tapping the background closes the popup and plays the cancel sound, with no difficulty
		// change.
		bgTrigger.AddListener(Close);
		bgTrigger.AddListener(delegate
		{
			SoundModule.PlayUISound(UISound.Cancel, null);
		});
		NormalButton.onValueChanged.AddListener(delegate(bool isOn)
		{
			if (isOn)
			{
				if (difficulty != StageDifficulty.Normal)
				{
					// The change is wrapped in a delegate so it can run now and also be handed to
					// the history entry below as its Action.
					Action action = delegate
					{
						SpecialMissionMessage.ChangeDifficulty changeDifficulty = new SpecialMissionMessage.ChangeDifficulty();
						changeDifficulty.Difficulty = StageDifficulty.Normal;
						changeDifficulty.Dispatch(null);
					};
					action();
					// Stores the same delegate so the history step can run this difficulty change
					// again.
					MVStateModule.AddHistory addHistory = new MVStateModule.AddHistory();
					addHistory.Name = "SelectMode";
					addHistory.Action = action;
					addHistory.Dispatch(null);
					SoundModule.PlayUISound(UISound.Click, NormalButton);
					Close();
				}
			}
			else if (difficulty == StageDifficulty.Normal)
			{
				// Reached when the toggle that matches the current difficulty is switched off;
				// nothing is dispatched and the popup just closes.
				SoundModule.PlayUISound(UISound.Click, HardButton);
				Close();
			}
		});
		HardButton.onValueChanged.AddListener(delegate(bool isOn)
		{
			if (isOn)
			{
				if (difficulty != StageDifficulty.Hard)
				{
					Action action = delegate
					{
						SpecialMissionMessage.ChangeDifficulty changeDifficulty = new SpecialMissionMessage.ChangeDifficulty();
						changeDifficulty.Difficulty = StageDifficulty.Hard;
						changeDifficulty.Dispatch(null);
					};
					action();
					MVStateModule.AddHistory addHistory = new MVStateModule.AddHistory();
					addHistory.Name = "SelectMode";
					addHistory.Action = action;
					addHistory.Dispatch(null);
					SoundModule.PlayUISound(UISound.Click, HardButton);
					Close();
				}
			}
			else if (difficulty == StageDifficulty.Hard)
			{
				SoundModule.PlayUISound(UISound.Click, HardButton);
				Close();
			}
		});
		HardButton_Disabled.onValueChanged.AddListener(delegate(bool isOn)
		{
			if (isOn)
			{
				if (difficulty != StageDifficulty.Hard)
				{
					Action action = delegate
					{
						SpecialMissionMessage.ChangeDifficulty changeDifficulty = new SpecialMissionMessage.ChangeDifficulty();
						changeDifficulty.Difficulty = StageDifficulty.Hard;
						changeDifficulty.Dispatch(null);
					};
					action();
					MVStateModule.AddHistory addHistory = new MVStateModule.AddHistory();
					addHistory.Name = "SelectMode";
					addHistory.Action = action;
					addHistory.Dispatch(null);
					SoundModule.PlayUISound(UISound.Click, HardButton);
					Close();
				}
			}
			else if (difficulty == StageDifficulty.Hard)
			{
				SoundModule.PlayUISound(UISound.Click, HardButton);
				Close();
			}
		});
		VeryHardButton.onValueChanged.AddListener(delegate(bool isOn)
		{
			if (isOn)
			{
				if (difficulty != StageDifficulty.VeryHard)
				{
					Action action = delegate
					{
						SpecialMissionMessage.ChangeDifficulty changeDifficulty = new SpecialMissionMessage.ChangeDifficulty();
						changeDifficulty.Difficulty = StageDifficulty.VeryHard;
						changeDifficulty.Dispatch(null);
					};
					action();
					MVStateModule.AddHistory addHistory = new MVStateModule.AddHistory();
					addHistory.Name = "SelectMode";
					addHistory.Action = action;
					addHistory.Dispatch(null);
					SoundModule.PlayUISound(UISound.Click, VeryHardButton);
					Close();
				}
			}
			else if (difficulty == StageDifficulty.VeryHard)
			{
				SoundModule.PlayUISound(UISound.Click, VeryHardButton);
				Close();
			}
		});
		VeryHardButton_Disabled.onValueChanged.AddListener(delegate(bool isOn)
		{
			if (isOn)
			{
				if (difficulty != StageDifficulty.VeryHard)
				{
					Action action = delegate
					{
						SpecialMissionMessage.ChangeDifficulty changeDifficulty = new SpecialMissionMessage.ChangeDifficulty();
						changeDifficulty.Difficulty = StageDifficulty.VeryHard;
						changeDifficulty.Dispatch(null);
					};
					action();
					MVStateModule.AddHistory addHistory = new MVStateModule.AddHistory();
					addHistory.Name = "SelectMode";
					addHistory.Action = action;
					addHistory.Dispatch(null);
					SoundModule.PlayUISound(UISound.Click, VeryHardButton);
					Close();
				}
			}
			else if (difficulty == StageDifficulty.VeryHard)
			{
				SoundModule.PlayUISound(UISound.Click, VeryHardButton);
				Close();
			}
		});
		// The popup starts hidden and only appears through the Show handler.
		gameObject.SetActive(false);
	}

	[Handler]
	private void OnHandler(Show msg)
	{
		Open();
		Initialize(msg);
	}

	[Handler]
	private void OnHandler(Hide msg)
	{
		Close();
	}

	private void Initialize(Show msg)
	{
		difficulty = msg.Difficulty;
		// The enum name is put into the state name, so an UnlockMode of Hard selects the state
		// "UnlockHardMode".
		DifficultySelect.Set(string.Format("Unlock{0}Mode", msg.UnlockMode));
		// Unless the feature flag is On, both VeryHard toggles are hidden; this method only hides
		// them and does not show them again.
		if (FeatureMatrix.Get("SpecialMissionVeryHard") != FeatureOption.On)
		{
			VeryHardButton.SetActive(false);
			VeryHardButton_Disabled.SetActive(false);
		}
		// `difficulty` is assigned above before these lines. Changing isOn fires onValueChanged,
		// and the handlers then see the new value. The matching toggle takes the "already current"
		// path and the others fail their checks, so nothing is dispatched.
		NormalButton.isOn = difficulty == StageDifficulty.Normal;
		HardButton.isOn = difficulty == StageDifficulty.Hard;
		HardButton_Disabled.isOn = difficulty == StageDifficulty.Hard;
		VeryHardButton.isOn = difficulty == StageDifficulty.VeryHard;
		VeryHardButton_Disabled.isOn = difficulty == StageDifficulty.VeryHard;
		UpdateReddot();
	}

	private void UpdateReddot()
	{
		CollectionModule collectionModule = GameSystem.FindModule<CollectionModule>();
		// Each difficulty shows the new mark when it still has a special mission reward that has
		// not been received.
		bool hasUnclaimedNormalReward = collectionModule.HasNotReceivedSpecialMissionReward(StageDifficulty.Normal);
		bool hasUnclaimedHardReward = collectionModule.HasNotReceivedSpecialMissionReward(StageDifficulty.Hard);
		bool hasUnclaimedVeryHardReward = collectionModule.HasNotReceivedSpecialMissionReward(StageDifficulty.VeryHard);
		NormalSelector.Set(hasUnclaimedNormalReward ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
		HardSelector.Set(hasUnclaimedHardReward ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
		VeryHardSelector.Set(hasUnclaimedVeryHardReward ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
	}
}
