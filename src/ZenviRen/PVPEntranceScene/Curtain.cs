/*
 * Moves rendering from the entrance scene's camera to the duel scene's camera and plays named
 * particle effects when graph messages ask for them. Initialize must run before SwitchCamera,
 * because it looks up the duel camera that SwitchCamera later reuses.
 */
using System;
using UnityEngine;
using Melvezo;

namespace ZenviRen.PVPEntranceScene
{
	[Obsolete]
	public partial class Curtain : Module
	{
		[Melvezo.SceneObject("EntranceRoot/Curtain")]
		private Canvas CurtainCanvas;

		public override void OnRegistered()
		{
			base.OnRegistered();
			entranceSceneCamera.SetActive(false);
		}

		public void Initialize()
		{
			duelSceneCamera = GameObjectEx.Find("GameCamera");
			duelSceneCamera.SetActive(false);
			// Turning the camera off and then on again puts it through a fresh disable and enable
			// cycle, even if it was already active.
			entranceSceneCamera.SetActive(false);
			entranceSceneCamera.SetActive(true);
		}

		[Melvezo.Handler("SwitchCamera")]
		private void SwitchCamera(OnGraphStartMessage msg)
		{
			CurtainCanvas.worldCamera = duelSceneCamera.GetComponent<Camera>();
			entranceSceneCamera.SetActive(false);
			duelSceneCamera.SetActive(false);
			duelSceneCamera.SetActive(true);
		}

		[Melvezo.Handler("PlayEffect")]
		private void PlayEffect(OnGraphStartMessage msg)
		{
			string particleName = msg.Dictionary["ParticleName"];
			ParticleSystem particle = GameObjectEx.Find<ParticleSystem>(particleName);
			if (particle == null)
			{
				Debug.Log(particleName + "를 찾을 수 없습니다.");
				return;
			}
			particle.Play();
		}
	}
}
