/*
 * Prepares the duel scene's music, background and board for each player-versus-environment mode:
 * campaign, original story, special mission and AI practice. Each Setup method starts a fresh duel
 * and each Recover method resumes one. The campaign, story and special-mission Recover methods end
 * by calling RecoverMessage on the scene parameter. Modules are looked up through GameSystem on
 * every call and are not null-checked, so these methods need the duel scene modules to exist.
 */
using ZenviRen.Data;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	class StartPVEModule : Module
	{
		public void SetupCampaign(CampaignStageData stageData)
		{
			DuelSceneMainModule dsMainModule = GameSystem.FindModule<DuelSceneMainModule>();
			BattlefieldModule battlefieldModule = GameSystem.FindModule<BattlefieldModule>();

			SoundModule.PlayMainDuelPlaylist(stageData.PlaylistName);
			dsMainModule.Background.ChangeBackground(stageData.BattlefieldImage);
			dsMainModule.Background.RenderNow();

			if (stageData.UseBlackOverlay)
			{
				dsMainModule.Background.CoverOverlay();
			}

			// Both leader objects are hidden for campaign stages.
			battlefieldModule.MyLeader.SetActive(false);
			battlefieldModule.OpponentLeader.SetActive(false);
			// Either branch hides the direct HUD, and the block below shows it again before the
			// board is set up.
			if (stageData.ID == 100000)
			{
				dsMainModule.HideDirectHUD(true);
			}
			else
			{
				dsMainModule.HideDirectHUD(true);
			}

			// 보드 열기
			{
				dsMainModule.HideDirectHUD(false);
				// The board is set up from the stage Number, not its ID.
				dsMainModule.Battlefield.SetupCampaign(stageData.Number);
			}
		}

		public void RecoverCampaign(CampaignStageData stageData, DuelSceneParameter duelSceneParameter)
		{
			DuelSceneMainModule dsMainModule = GameSystem.FindModule<DuelSceneMainModule>();
			SoundModule.PlayMainDuelPlaylist(stageData.PlaylistName);
			dsMainModule.Background.ChangeBackground(stageData.BattlefieldImage);
			dsMainModule.Background.RenderNow();

			// Recovery rebuilds the board from the stage Number but does not touch the leaders or
			// the HUD, unlike SetupCampaign.
			dsMainModule.Battlefield.RecoverCampaign(stageData.Number);

			// RecoverMessage runs last, after the music, background and board are restored.
			duelSceneParameter.RecoverMessage();
		}

		public void SetupOriginalStory(EventModeStageData stageData)
		{
			DuelSceneMainModule dsMainModule = GameSystem.FindModule<DuelSceneMainModule>();
			BattlefieldModule battlefieldModule = GameSystem.FindModule<BattlefieldModule>();

			SoundModule.PlayMainDuelPlaylist(stageData.PlaylistName);
			dsMainModule.Background.ChangeBackground(stageData.BattlefieldImage);
			dsMainModule.Background.RenderNow();

			battlefieldModule.MyLeader.SetActive(false);
			battlefieldModule.OpponentLeader.SetActive(false);

			// The last HideDirectHUD call passes true, so the HUD ends up hidden, and the
			// battlefield is hidden as well.
			dsMainModule.HideDirectHUD(false);
			dsMainModule.HideDirectHUD(true);
			dsMainModule.Battlefield.Hide();
		}

		public void RecoverOriginalStory(EventModeStageData stageData, DuelSceneParameter duelSceneParameter)
		{
			DuelSceneMainModule dsMainModule = GameSystem.FindModule<DuelSceneMainModule>();

			// Shows the HUD but, unlike campaign recovery, does not rebuild the battlefield.
			dsMainModule.HideDirectHUD(false);
			SoundModule.PlayMainDuelPlaylist(stageData.PlaylistName);
			dsMainModule.Background.ChangeBackground(stageData.BattlefieldImage);
			dsMainModule.Background.RenderNow();

			duelSceneParameter.RecoverMessage();
		}

		public void SetupSpecialMission(SpecialMissionData smData)
		{
			DuelSceneMainModule dsMainModule = GameSystem.FindModule<DuelSceneMainModule>();
			BattlefieldModule battlefieldModule = GameSystem.FindModule<BattlefieldModule>();

			SoundModule.PlayMainDuelPlaylist(smData.PlaylistName);
			dsMainModule.Background.ChangeBackground(smData.BattlefieldImage);
			dsMainModule.Background.RenderNow();

			battlefieldModule.MyLeader.SetActive(false);
			battlefieldModule.OpponentLeader.SetActive(false);

			dsMainModule.HideDirectHUD(false);
			dsMainModule.HideDirectHUD(true);
			dsMainModule.Battlefield.Hide();
		}

		public void RecoverSpecialMission(SpecialMissionData smData, EvtaRel.PlayerNo oppoenntPlayerNo, DuelSceneParameter smDuelSceneParameter)
		{
			DuelSceneMainModule dsMainModule = GameSystem.FindModule<DuelSceneMainModule>();
			SoundModule.PlayMainDuelPlaylist(smData.PlaylistName);
			dsMainModule.Background.ChangeBackground(smData.BattlefieldImage);
			dsMainModule.Background.RenderNow();

			smDuelSceneParameter.RecoverMessage();
		}

		public void SetupAiPractice(DuelSceneParameter dsParam)
		{
			DuelSceneMainModule dsMainModule = GameSystem.FindModule<DuelSceneMainModule>();
			// Plays any main duel playlist rather than a named one, and keeps the current
			// background when the parameter gives no image.
			SoundModule.PlayAnyMainDuelPlaylist();

			if (!dsParam.BattlefieldImage.IsNullOrEmpty())
			{
				dsMainModule.Background.ChangeBackground(dsParam.BattlefieldImage);
			}
		}

		public void RecoverAiPractice(DuelSceneParameter dsParam)
		{
			DuelSceneMainModule dsMainModule = GameSystem.FindModule<DuelSceneMainModule>();

			// Matches SetupAiPractice; this mode makes no RecoverMessage call.
			SoundModule.PlayAnyMainDuelPlaylist();

			if (!dsParam.BattlefieldImage.IsNullOrEmpty())
			{
				dsMainModule.Background.ChangeBackground(dsParam.BattlefieldImage);
			}
		}
	}
}
