/*
 * Drives a PVP entrance cutscene that hands off to the duel scene. OnRegistered instantiates the
 * entrance prefab, pauses its VS timeline, hides the root, and wires cameras, player HUDs, tier
 * badges and board slots into their timelines. StartPresentation shows the root and plays the VS
 * timeline. That timeline's completion, or a SequenceEnd event, runs StartDuelSequence once: it
 * invokes the caller's callback, switches to the duel camera and, 0.1 seconds later, plays the HUD
 * and slot timelines. When the slot timeline completes, EndPresentation destroys the root and
 * unregisters the module, while the Handler methods react to named events raised from timeline
 * clips.
 */
using Melvezo;
using ZenviRen.DuelScene;
using UnityEngine;
using DG.Tweening;
using ZenviRen;
using IxmeZa;
using EvtaRel.Duel;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using ZenviRen.Presentation;
using ZenviRen.PVPEntranceScene;
using ZenviRen.Sound;
using Debug = UnityEngine.Debug;
using System;

public partial class NewEntranceModule : Module
{
    /// <summary>
    /// Caller's callback, stored by StartPresentation and invoked once from StartDuelSequence.
    /// </summary>
    private System.Action startDuel;
    /// <summary>
    /// Set on the first StartDuelSequence call so the timeline's completion and the SequenceEnd
    /// event cannot both start the duel.
    /// </summary>
    private bool passedDuelSeq;
    private Tier myTier;
    private Tier oppTier;
    private Canvas vsCanvas;
    private Canvas curtainCanvas;
    private PlayableDirector hudDirector;

    #region Presentation

    /// <summary>
    /// Expects OnRegistered to have run, since it uses the root, cameras and director helper set up
    /// there.
    /// </summary>
    public void StartPresentation(System.Action startDuel)
    {
        root.SetActive(true);
        entranceCamera.SetActive(false);
        // The duel camera is turned off and the entrance camera re-enabled, so only the cutscene
        // camera renders while the VS timeline plays.
        duelSceneCamera.SetActive(false);
        entranceCamera.SetActive(true);
        directorHelper.SetOnComplete(StartDuelSequence);
        directorHelper.Play();
        this.startDuel = startDuel;
    }
    #endregion
    

    #region Module

    public override void OnRegistered()
    {
        var entrancePrefab = BundleResources.Load<GameObject>("Prefabs/Cutscene/PVPEntrance/PVP_EntranceRoot");
        root = UnityEngine.Object.Instantiate(entrancePrefab);
        root.name = "EntranceRoot";
        root.transform.SetAsLastSibling();

        // The VS timeline helper and the VS canvas are both looked up by the same child name.
        directorHelper = root.FindChildByName<PlayableDirectorHelper>("VS");
        vsCanvas = root.FindChildByName<Canvas>("VS");

        vsCanvas.renderMode = RenderMode.WorldSpace;
        // Paused so the VS timeline does not advance until StartPresentation calls Play.
        directorHelper.Pause();

        root.SetActive(false);

        InitCurtain();
        InitHUD();
        InitTier();
        InitSlotEffect();

        SoundModule.StopAllAmbience();
    }

    #endregion
    #region Privates


    private void StartDuelSequence()
    {
        if (passedDuelSeq) return;

        passedDuelSeq = true;
        startDuel?.Invoke();

        entranceCamera.SetActive(false);
        duelSceneCamera.SetActive(true);

        DOVirtualEx.DelayedCallFix(0.1f, () =>
        {
            PlayHUD();
            PlaySlotEffect();
        });
    }

    private void EndPresentation()
    {
        if (root != null)
        {
            UnityEngine.Object.Destroy(root);
        }

        GameSystem.UnregisterModule(this);
    }


    private void InitCurtain()
    {
        entranceCamera = root.FindChildByName("EntranceCamera");
        // Unlike the entrance camera, the duel camera is looked up in the scene rather than under
        // the entrance root.
        duelSceneCamera = GameObjectEx.Find("GameCamera");
        curtainCanvas = root.FindChildByName<Canvas>("Curtain");
    }

    private void InitHUD()
    {
        hudDirector = root.FindChildByName<PlayableDirector>("HUDMover");

        // Output tracks are bound in order: the first to the local player's HUD and every later
        // one to the opponent's, so with three outputs, indices 0, 1 and 2 go to mine, opponent,
        // opponent.
        var timelineAsset = hudDirector.playableAsset as TimelineAsset;
        var outputs = timelineAsset.outputs.GetEnumerator();

        int playerNumber = 0;

        myPlayerHUD = GameObjectEx.Find("HUD_MyPlayer");
        oppPlayerHUD = GameObjectEx.Find("HUD_OpponentPlayer");
       
        // Animators are added so the HUD timeline's tracks have something to drive on these
        // objects.
        myPlayerHUD.AddComponent<Animator>();
        oppPlayerHUD.AddComponent<Animator>();
        
        while (outputs.MoveNext())
        {
            var output = outputs.Current;

            hudDirector.SetGenericBinding(output.sourceObject, (playerNumber++ != 0) ? oppPlayerHUD : myPlayerHUD);
        }

        // Both HUDs stay hidden until PlayHUD shows them.
        myPlayerHUD.SetActive(false);
        oppPlayerHUD.SetActive(false);
    }

    private void InitTier()
    {
        myLeaderContainer = root.FindChildByName<LeaderContainer>("MyLeader");
        oppLeaderContainer = root.FindChildByName<LeaderContainer>("OpponentLeader");

        myTier = root.FindChildByName<Tier>("VS_MyTier");
        oppTier = root.FindChildByName<Tier>("VS_OpponentTier");

        var mainModule = GameSystem.FindModule<DuelSceneMainModule>();
        // Without the main duel module, the leaders are left uninitialized and the tier badges
        // keep their prefab state.
        if (mainModule == null) return;

        var duelSceneParameter = mainModule.DuelSceneParameter;

        var duelType = mainModule.Duel.DuelType;

        myLeaderContainer.Initialize(duelSceneParameter.MyName, mainModule.Battlefield.MyLeader.Name, true);
        oppLeaderContainer.Initialize(duelSceneParameter.OpponentName, mainModule.Battlefield.OpponentLeader.Name,
            false);

        // Duels whose parameter is not a PVP parameter have no room info, so both tier badges are
        // hidden.
        var parameter = duelSceneParameter as PVPDuelSceneParameter;
        if (parameter == null)
        {
            myTier.SetActive(false);
            oppTier.SetActive(false);
            return;
        }

        ZenviRen.Protocol.PVPUserInfo mine, opp;

        // RoomInfo stores players as A and B; the local player number decides which one is mine
        // and which is the opponent.
        if (mainModule.MyPlayerNo == PlayerType.A)
        {
            mine = parameter.RoomInfo.playerA;
            opp = parameter.RoomInfo.playerB;
        }
        else
        {
            mine = parameter.RoomInfo.playerB;
            opp = parameter.RoomInfo.playerA;
        }

        // A player without a record gets an empty tier name and a score of 0.
        var my = new ChallengeDuelSceneParameter.TierInfo()
        {
            Tier = (mine.record == null) ? string.Empty : mine.record.tier,
            Score = (mine.record == null) ? 0 : mine.record.tierScore,
        };
        var opponent = new ChallengeDuelSceneParameter.TierInfo()
        {
            Tier = (opp.record == null) ? string.Empty : opp.record.tier,
            Score = (opp.record == null) ? 0 : opp.record.tierScore,
        };

        // Badges are shown only for ranking duel types; other PVP duels hide them.
        if (duelType == DuelParameter.DuelType.RankingPVP || duelType == DuelParameter.DuelType.RankingPVE)
        {
            myTier.InitializeRankPVP(my.Tier, my.Score);
            oppTier.InitializeRankPVP(opponent.Tier, opponent.Score);
        }
        else
        {
            myTier.SetActive(false);
            oppTier.SetActive(false);
        }

        
    }
    
    private void InitSlotEffect()
    {
        slotLayer = GameObjectEx.Find("SlotLayer/Slots");

        slotEffectDirectorHelper = root.FindChildByName<PlayableDirectorHelper>("Fx_Duel_Slot");

        int childCount = 0;
        childCount = slotLayer.transform.childCount;

        // Slot child i is bound to track binding i + 1, so three slots fill bindings 1, 2 and 3,
        // and binding 0 is not set here.
        for (int i = 0; i < childCount; i++)
        {
            var slot = slotLayer.transform.GetChild(i);
            slotEffectDirectorHelper.SetGenericBinding(i + 1, slot.gameObject);
        }

        // The slot layer stays hidden until PlaySlotEffect runs, and the completion of the slot
        // timeline ends the whole presentation.
        slotLayer.SetActive(false);
        slotEffectDirectorHelper.SetOnComplete(EndPresentation);
    }

    private void PlayHUD()
    {
        do
        {
            myPlayerHUD.SetActive(true);
            oppPlayerHUD.SetActive(true);
            hudDirector.Play();
        } while (false);
    }

    private void PlaySlotEffect()
    {
        slotLayer.SetActive(true);
        slotEffectDirectorHelper.Play();
    }

    #endregion
    #region Handler

    /// <summary>
    /// Lets a timeline clip end the entrance early; the passedDuelSeq flag keeps StartDuelSequence
    /// from running twice.
    /// </summary>
    [Handler("SequenceEnd")]
    void OnTimelineEnd(OnGraphStartMessage msg)
    {
        StartDuelSequence();
    }

    [Handler("PlaySound")]
    void OnPlaySound(OnGraphStartMessage msg)
    {
        // The opponent's speech follows the local leader's after the returned delay, raised to at
        // least 1.5 seconds, plus 0.3. A 0.8-second delay yields 1.8 seconds, and a 2.0-second
        // delay yields 2.3.
        float delay = myLeaderContainer.PlayLeaderEnterSpeech();

        delay = Mathf.Max(delay, 1.5f);

        var sequence = DOTween.Sequence();

        sequence.AppendIntervalFix(delay + 0.3f);
        sequence.AppendCallbackFix(() => { oppLeaderContainer.PlayLeaderEnterSpeech(); });
    }

    [Handler("SwitchCamera")]
    void SwitchCamera(OnGraphStartMessage msg)
    {
        entranceCamera.SetActive(false);
        // After the switch, the curtain canvas renders through the duel camera.
        curtainCanvas.worldCamera = duelSceneCamera.GetComponent<Camera>();

        // Turning the duel camera off and then on makes its components run their disable and
        // enable steps again, even if it was already active.
        duelSceneCamera.SetActive(false);
        duelSceneCamera.SetActive(true);
    }

    [Handler("PlayEffect")]
    void PlayEffect(OnGraphStartMessage msg)
    {
        // The particle to play is named by the ParticleName entry of the clip's dictionary and
        // looked up in the scene; if it is missing, this is only logged.
        var particleName = msg.Dictionary["ParticleName"];
        var particle = GameObjectEx.Find<ParticleSystem>(particleName);

        if (particle != null)
        {
            particle.Play();
        }
        else
        {
            Debug.Log(particleName + "를 찾을 수 없습니다.");
        }
    }
    #endregion
}
