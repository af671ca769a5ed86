/*
 * Saves the current duel when the application pauses or starts to quit. The first quit request is
 * cancelled so the save can run, and then quit is requested again. The isQuit flag lets a later
 * Quitting message skip the cancel and save and quit straight away.
 */
using Melvezo;
using ZenviRen.Data;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	class QuitApplicationOnDuelModule : Module
	{
		/// <summary>
		/// Set just before the second Application.Quit, so any later Quitting message skips the
		/// cancel and save.
		/// </summary>
		private bool isQuit = false;

		[Melvezo.Handler]
		private void HandlerOnQuit(Melvezo.InitialExecution.Quitting msg)
		{
			if (isQuit)
			{
				Application.Quit();
				return;
			}

			Application.CancelQuit();
			SaveDuel();

			Debug.Log("Quit");

			isQuit = true;
			Application.Quit();
		}

		[Melvezo.Handler]
		private void HandlerOnPause(Melvezo.InitialExecution.Paused msg)
		{
			// Only the pausing transition saves; a Paused message with Pause false does nothing.
			if (!msg.Pause)
			{
				return;
			}
			Debug.Log("Pause");
			SaveDuel();
		}

		private void SaveDuel()
		{
			// Returns without saving if either module, the duel or the scene parameter is missing,
			// so nothing is written outside a set-up duel scene.
			DuelSceneMainModule duelCommonSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();
			if (duelCommonSceneMainModule == null)
			{
				return;
			}

			DuelModule duelModule = GameSystem.FindModule<DuelModule>();
			if (duelModule  == null || duelCommonSceneMainModule == null)
			{
				return;
			}

			var duel = duelModule.Duel;

			var duelSceneParameter = duelCommonSceneMainModule.DuelSceneParameter;
			if (duel == null)
			{
				return;
			}

			if (duelSceneParameter == null)
			{
				return;
			}

			DuelSnapshot.SaveCurrentDuel(duel, duelSceneParameter);
		}
	}
}
