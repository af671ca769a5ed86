/*
 * Plays a timeline cutscene for obtaining a new character and reports how it ended through
 * dispatched messages. Awake caches the child camera and director helper, hooks the timeline's
 * "StartEnd" action and hides the object. Setup must come before StartPresentation: it resets the
 * director and fills the icon slots with random sprites, and StartPresentation then plays the
 * timeline. Reaching "StartEnd" dispatches ChangeToEndSequence, while destruction during setup or
 * playback dispatches PresentationInterrupted.
 */
using Melvezo;
using ZenviRen.Presentation;
using UnityEngine;
using IxmeZa;
using ZenviRen.AssetBundle;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// 새로운 캐릭 획득 딴!
/// </summary>
public partial class LeaderGetStartPresentation : MonoBehaviour
{
	public bool IsPlaying { get; private set; }

	void Awake()
	{
		Init();
	}

	void OnDestroy()
	{
		SafeEnd(false);
	}

	public void Setup()
	{
		isSetup = true;
		Reset();
		ScrambleCharacters();
	}

	public void StartPresentation()
	{
		isSetup = false;
		IsPlaying = true;
		directorHelper.Play();
	}

	public void SetCamera(bool isOn)
	{
		cam.gameObject.SetActive(isOn);
        this.gameObject.gameObject.SetActive(isOn);
	}

	void Init()
	{
		cam = gameObject.GetComponentInChildren<Camera>();
		var helper = gameObject.GetComponentInChildren<PlayableDirectorHelper>();
		directorHelper = helper.GetOrAddComponent<PlayableDirectorHelper>();

		// The timeline fires this named action at its end; without it IsPlaying would stay true
		// and no end message would be sent.
		directorHelper.ActionPool.Add("StartEnd", (f) => { EndPresentation(); });
        gameObject.SetActive(false);
	}

	void Reset()
	{
		directorHelper.Reset();

	}

	void EndPresentation()
	{
		SafeEnd(true);
		this.gameObject.SetActive(false);
	}

	void SafeEnd(bool success)
	{
		// Setup without playback still counts as interrupted, because IsPlaying is false here and
		// the next check would return silently.
		if (isSetup && !success)
		{
			new LeaderGetPresentationHelper.PresentationInterrupted().Dispatch(null);
			return;
		}
		if (false == IsPlaying)
		{
			return;
		}
		IsPlaying = false;
		if (!success)
		{
			new LeaderGetPresentationHelper.PresentationInterrupted().Dispatch(null);
		}
		else
		{
			new LeaderGetPresentationHelper.ChangeToEndSequence().Dispatch(null);
		}
		
    }

    void ScrambleCharacters()
    {
        var BundleModule = GameSystem.FindModule<AssetBundleModule>();
        var CharacterNames = BundleModule.GetAllAssetNames( "images/cutscene/leaderget" + AssetBundleModule.PATCH_BUNDLE_SUFFIX, true);
        List<Sprite> characterIcon = new List<Sprite>();
        
        GameObject iconImages = this.gameObject.FindChild("512_LEADER");

        foreach(string characterName in CharacterNames)
        {
            var sprite = BundleResources.Load<Sprite>("images/cutscene/leaderget/" + characterName);
            if(sprite != null)
                characterIcon.Add(sprite);
        }  
        
        for(int i=0; i<iconImages.transform.childCount;i++)
        {
            Transform showObject = iconImages.transform.GetChild(i);;
            // Each slot's Image sits two levels below the slot.
            Transform showImage = showObject.GetChild(0).GetChild(0);
            Image image = showImage.GetComponent<Image>();
            if(characterIcon.Count < 1)
                continue;

            // Drawing and then removing gives each slot a different sprite; with 3 sprites and 5
            // slots, the last 2 slots keep their current sprite.
            int idx = UnityEngine.Random.Range(0,characterIcon.Count);            
            image.sprite = characterIcon[idx];
            characterIcon.RemoveAt(idx);            
        }
        
    }
}
