/*
 * Binds two player HUD objects to a timeline and plays it to animate them in. Initialize runs
 * once: the first timeline output gets the local player's HUD, every later output gets the
 * opponent's, and then both are hidden. Play shows both HUDs and starts the director.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Melvezo;

namespace ZenviRen.PVPEntranceScene
{
	[Obsolete]
	public partial class HUD : Module
	{
		[Melvezo.SceneObject("EntranceRoot/HUDMover")]
		private PlayableDirector director;

		private bool isInitialized;

		public void Initialize()
		{
			if (isInitialized)
			{
				return;
			}
			myPlayerHUD = GameObjectEx.Find("HUD_MyPlayer");
			opponentPlayerHUD = GameObjectEx.Find("HUD_OpponentPlayer");
			int outputIndex = 0;
			// Animation tracks in a timeline drive an Animator, so each HUD gets one before it is
			// bound.
			myPlayerHUD.AddComponent<Animator>();
			opponentPlayerHUD.AddComponent<Animator>();
			TimelineAsset timeline = director.playableAsset as TimelineAsset;
			foreach (PlayableBinding item in timeline.outputs)
			{
				director.SetGenericBinding(item.sourceObject, (outputIndex++ != 0) ? opponentPlayerHUD : myPlayerHUD);
			}
			myPlayerHUD.SetActive(false);
			opponentPlayerHUD.SetActive(false);
			isInitialized = true;
		}

		public void Play()
		{
			if (!isInitialized)
			{
				Debug.LogError("HUD 초기화 이전에 Play를 호출합니다");
				isInitialized = true;
				return;
			}
			myPlayerHUD.SetActive(true);
			opponentPlayerHUD.SetActive(true);
			director.Play();
		}
	}
}
