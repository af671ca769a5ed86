/*
 * Builds and drives an in-duel debug overlay: it instantiates the DuelDebug prefab under the UI
 * layers, caches its sub-panels, and answers debug messages that open, close or switch those
 * panels. RegisterButton fills the scroll list with buttons whose callbacks queue debug duel
 * actions on DuelModule, skip or rescale scheduler time, save, load or replay snapshots, and flip
 * battle-line presentation options. Character recruiting takes two steps: SetCharacterName stores
 * a pending player and name, and the next slot click turns them into a RecruitCharacterDebug
 * action. The file also holds StartDuel, which wires asset bundles, sound, leaders and sample
 * decks into a PVE duel, and LoadSoundScene, which loads the sound scene once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using DarkTonic.MasterAudio;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Slot = ZenviRen.DuelScene.Slot;
using Character = ZenviRen.DuelScene.Character;
using Leader = EvtaRel.Duel.Leader;
namespace ZenviRen.DebugMenu
{
    public partial class DebugMenuController : Module
    {
        /// <summary>
        /// Parent transform for the DuelDebug prefab instance created in OnRegistered.
        /// </summary>
        [SceneObject("Root/UILayers")] private Transform root;
        [Injection] private GameDevAssistsModule devModule;

        [Injection] private DuelSceneMainModule duelSceneMain;

        /// <summary>
        /// Starts true, so the LastPanelOn button is first drawn red, and the first press outside
        /// an open snapshot switches UseLastCharacterPanel off.
        /// </summary>
        private bool useFinalCharacterPanel = true;
        private Button open;
        /// <summary>
        /// The target player and character name below form a pending recruit: SetCharacterName
        /// fills both, and OnSlotClick uses and clears them, so a null name means nothing is
        /// pending.
        /// </summary>
        private PlayerNo debugTargetPlayerNo;
        private string debugCharacterName;
        /// <summary>
        /// These three flags start false, so their buttons first appear gray, and each press
        /// outside an open snapshot flips one of them before it is pushed into
        /// AllOutAttackOptionModule.
        /// </summary>
        bool leaderPopupOff = false;
        bool allCharacterCutInOff = false;
        bool eachCharacterCutInOff = false;

        /// <summary>
        /// Static, so it is shared by every instance and survives unregistering; RegisterDevKey
        /// therefore runs at most once for the whole process, however often the module is
        /// registered again.
        /// </summary>
        private static bool isDevkeyRegistered;

        public override void OnRegistered()
        {
            // Stays enabled while the overlay exists; only the search panels turn it off, and
            // CloseDebugMenu turns it back on.
            devModule.IsEnabled = true;
            duelDebugPrefab = BundleResources.Load<GameObject>("Prefabs/UI/DuelDebug");
            duelDebug = GameObject.Instantiate(duelDebugPrefab, root);
            duelDebug.name = "DuelDebug";
            debugMenu = duelDebug.FindChildByName("DebugMain");
            open      = duelDebug.FindChildByName<Button>("OpenDebugPanel");
            // The corner button does not toggle debugMenu directly; it dispatches an option-menu
            // request flagged as a duel and plays the click sound on the button itself.
            open.onClick.AddListener(() =>
            {
                var openOptionMenu = new ModalModule.OpenOptionMenu();
                openOptionMenu.IsDuel = true;
                openOptionMenu.Dispatch();
                ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, open.gameObject);
            });
            // Every panel is looked up by its exact child name in the prefab, and a renamed child
            // leaves its field null, so later SetActive calls would throw.
            debugPanel       = debugMenu.FindChildByName("DebugMenuPanel");
            scrollView       = debugMenu.FindChildByName("Scroll View");
            characterSearch  = debugMenu.FindChildByName("CharaceterSearch");
            changeAIMode     = debugMenu.FindChildByName("ChangeAIMode");
            changeIngameState = debugMenu.FindChildByName("ChangeIngameState");
            changeFieldState = debugMenu.FindChildByName("ChangeFieldState");
            changeIngamePlayerState = debugMenu.FindChildByName("ChangeIngamePlayerState");

            if (!isDevkeyRegistered)
            {
                RegisterDevKey();
                isDevkeyRegistered = true;
            }
        }

        public override void OnUnregistering()
        {
            devModule.IsEnabled = false;
        }

        public void SetButtonActive(bool isActive)
        {
            // duelDebug is null until OnRegistered has instantiated the prefab, and a call before
            // that does nothing.
            if (duelDebug != null)
            {
                duelDebug.SetActive(isActive);
            }
        }

        [Handler("OpenDebugMenu")]
        private void OnOpenDebugButtonClicked(DebugMenuMessage msg)
        {
            // Acts as a toggle. Opening always resets to the scroll list, and closing goes through
            // CloseDebugMenu, which also re-enables devModule.
            if (!debugMenu.activeSelf)
            {
                debugMenu.SetActive(true);
                ResetPanel();
            }
            else
            {
                CloseDebugMenu();
            }
        }

        [Handler("DebugMenu/CloseButton")]
        private void OnClickCloseMenu(MVUIInputModule.MVUIClick msg)
        {
            CloseDebugMenu();
        }

        [Handler("SetCharacterName")]
        private void SetCharacterName(DebugMenuMessage msg)
        {
            // Only records the request. The recruit itself happens on the next Slot click, and the
            // slot glow shows which slots can take the forced character.
            debugTargetPlayerNo = msg.Player;
            debugCharacterName  = msg.InputName;
            duelSceneMain.UpdateSlotGlowForForceCharacter();
            CloseDebugMenu();
        }

        [Handler("Slot")]
        private void OnSlotClick(MVUIInputModule.MVUIClick msg)
        {
            // The clicked object must carry either a Slot or a Character; a click on a character
            // resolves to the slot it stands in.
            Slot slot;
            {
                slot = msg.GameObject.GetComponent<Slot>();
                if (slot == null)
                {
                    slot = msg.GameObject.GetComponent<Character>().Slot;
                }
            }


            var dsm = GameSystem.FindModule<DuelSceneMainModule>();
            
            // Clicks are ignored unless SetCharacterName left a pending name. The name is cleared
            // and the target reset to Neutral right after the action is built, so one selection
            // yields exactly one recruit.
            if (debugCharacterName != null)
            {
                dsm.DisableSlotGlow();
                var recruitCharacterDebug = new RecruitCharacterDebug(debugTargetPlayerNo, slot.SlotEnum, debugCharacterName);
                debugCharacterName = null;
                debugTargetPlayerNo = PlayerNo.Neutral;
                var add = new DuelSceneMainModule.AddActionMessage();
                add.Action = recruitCharacterDebug;
                add.Dispatch();
            }
        }
        
        [Handler("CloseMenu")]
        private void CloseMenu(DebugMenuMessage msg)
        {
            CloseDebugMenu();
        }

        private void CloseDebugMenu()
        {
            // Restores devModule, which ShowCharacterSearchMenu and ShowCardSearchMenu switch off
            // while their search box is open.
            devModule.IsEnabled = true;
            debugMenu.SetActive(false);
            ResetPanel();
        }

        private void ResetPanel()
        {
            // Puts the menu back on the button list with every sub-panel hidden, so the next open
            // never shows a stale sub-panel.
            scrollView.SetActive(true);
            characterSearch.SetActive(false);
            changeAIMode.SetActive(false);
            changeIngameState.SetActive(false);
            changeFieldState.SetActive(false);
            changeIngamePlayerState.SetActive(false);
        }

        IEnumerator PreloadAsync()
        {
            // Both players' retainer icons are preloaded under the cache key of the texture name
            // with an "_icon" suffix.
            var myRetainerImage = MyPlayerHand.GetRetainerTextureName(PlayerNo.Player1);
            var opponentRetainerImage = MyPlayerHand.GetRetainerTextureName(PlayerNo.Player2);

            var myAssetKey = $"{CharacterImageCache.GetAssetKey(myRetainerImage)}_icon";
            GameSystem.FindModule<CharacterImageCache>().Preload(myAssetKey);
            
            var opponentAssetKey = $"{CharacterImageCache.GetAssetKey(opponentRetainerImage)}_icon";
            GameSystem.FindModule<CharacterImageCache>().Preload(opponentAssetKey);

            DeckInfo myDeck = ZenviRen.Data.DB.InitialDeckDataRepository.Get(ZenviRen.Data.InitialDeckDataRepository.SampleDeckName1);
            DeckInfo opponentDeck = ZenviRen.Data.DB.InitialDeckDataRepository.Get(ZenviRen.Data.InitialDeckDataRepository.SampleDeckName2);

            // Then the card art for both sample decks is preloaded, one key per card entry, so a
            // card listed twice is requested twice.
            foreach (var deckData in new[] { myDeck, opponentDeck })
            {
                foreach (var key in deckData.Cards.Select(cardInfo => CharacterImageCache.GetAssetKey(cardInfo.CardName)))
                {
                    GameSystem.FindModule<CharacterImageCache>().Preload(key);
                }
            }

            // All preloading runs during the first step of the enumerator; the coroutine yields
            // nothing and ends at once.
            yield break;
        }
        
        [Handler("RegisterButton")]
        private void OnRegisterButton(DebugMenuMessage msg)
        {
            // The button set depends on whether the current duel allows debug use, which gates the
            // Win, Toggle Trigger, End Battle, Add Resource and Add Card buttons.
            RegisterButton(this.duelSceneMain.Duel.IsDebugUsable);
        }
        private void RegisterDevKey()
        {
            
        }
        public void RegisterButton(bool isDebugUsable)
        {
            //디버그 버튼 등록. OnClick시 CloseDebugMenu(); 로 버튼 창 닫아줘야함.
            DebugPanelScrollView debugScrollView = debugPanel.GetComponent<DebugPanelScrollView>();
            // Computed once here, so the "Change Opponent AI" button keeps this player even if
            // MyPlayerNo changes later. The "Recruit Enemy" button reads OpponentPlayerNo at click
            // time instead.
            PlayerNo opponent = EvtaRel.PlayerNoExtMethod.GetOppositePlayerNo(duelSceneMain.MyPlayerNo);
            // The recruit and search buttons leave the menu open, because they swap in the search
            // panel, and its own flow closes the menu later.
            debugScrollView.RegisterButton("Recruit Character(F5)", () =>
            {
                ShowCharacterSearchMenu(duelSceneMain.MyPlayerNo);
            }, new Color(1f,0.5f,0f));
           
            debugScrollView.RegisterButton("Recruit Enemy Character(Shift + F5)", () =>
            {
                ShowCharacterSearchMenu(duelSceneMain.OpponentPlayerNo);
            }, new Color(1f,0.5f,0f));
            
            // Only arms remove mode and highlights removable slots; the removal itself waits for a
            // later slot interaction handled by DuelSceneMainModule.
            debugScrollView.RegisterButton("Remove Character(F6)", () =>
            {
                 ForceRemove();
                CloseDebugMenu();
            }, new Color(1f,0.5f,0f));
            debugScrollView.RegisterButton("Save Duel(F2)", () =>
            {
                 SaveDuel();
                CloseDebugMenu();
            }, Color.yellow);
            debugScrollView.RegisterButton("Load Duel(F3)", () =>
            {
                 LoadDuel();
                CloseDebugMenu();
            }, Color.yellow);
            debugScrollView.RegisterButton("Save Replay Duel", () =>
            {
                 SaveReplayDuel();
                CloseDebugMenu();
            }, Color.cyan);
            debugScrollView.RegisterButton("ReplayDuel", () =>
            {
                 ReplayDuel();
                CloseDebugMenu();
            }, Color.cyan);
            debugScrollView.RegisterButton("Replay(ShowHand)", () =>
            {
                 ReplayDuel(true);
                CloseDebugMenu();
            }, Color.cyan);
            // The AI, ingame-state, player-state and field-state buttons swap the scroll list for
            // a sub-panel and do not close the menu.
            debugScrollView.RegisterButton("Change My AI", () =>
            {
                ShowChangeAIModeMenu(duelSceneMain.MyPlayerNo);
            }, Color.green);
            debugScrollView.RegisterButton("Change Opponent AI", () =>
            {
                ShowChangeAIModeMenu(opponent);
            }, Color.green);
            debugScrollView.RegisterButton("Change Ingame State", () =>
            {
                ShowChangeIngameStateMenu();
            }, Color.yellow);
            debugScrollView.RegisterButton("Change Player State", () =>
            {
                ShowChangeIngamePlayerStateMenu();
            }, Color.yellow);
            debugScrollView.RegisterButton("Change Field State", () =>
            {
                ShowChangeFieldStateMenu();
            }, Color.yellow);
            debugScrollView.RegisterButton("Turn End", () =>
            {
                EndPhase();
                CloseDebugMenu();
            }, Color.yellow);
            // Time and speed buttons act on Scheduler at once and keep the menu open, so they can
            // be pressed repeatedly.
            debugScrollView.RegisterButton("Skip 5s(F9)", () =>
            {
                Skip5Seconds();
            }, new Color(0.1f,0.5f,1f));
            debugScrollView.RegisterButton("Speed Up(F10)", () =>
            {
                SpeedUp();
            }, new Color(0.1f,0.5f,1f));
            debugScrollView.RegisterButton("Speed Down(F11)", () =>
            {
                SpeedDown();
            }, new Color(0.1f,0.5f,1f));
            debugScrollView.RegisterButton("Speed Reset(F12)", () =>
            {
                SpeedReset();
            }, new Color(0.1f,0.5f,1f));
            // Wave skipping is offered only in SpecialMission duels, and SkipWave acts only when
            // its own turn and phase check passes.
            if (duelSceneMain.Duel.DuelType == DuelParameter.DuelType.SpecialMission)
            {
                debugScrollView.RegisterButton("Wave Skip(M)", () =>
                {
                    SkipWave();
                    CloseDebugMenu();
                }, Color.yellow);
            }

            if (isDebugUsable)
            {
                debugScrollView.RegisterButton("Win(F8)", () =>
                {
                    ForceWin();
                    CloseDebugMenu();
                }, Color.yellow);
                debugScrollView.RegisterButton("Toggle Trigger", () =>
                {
                    // The current state is read through DuelCalculator for my player, not from the
                    // flag itself, and the opposite is written to BattleConfig.EnableTrigger; if
                    // the calculator reports disabled for any reason, a press sets the flag to
                    // true.
                    bool isTriggerEnabled = DuelCalculator.IsTriggerEnabled(duelSceneMain.Duel, duelSceneMain.MyPlayerNo);
                    if (isTriggerEnabled)
                    {
                        duelSceneMain.Duel.BattleConfig.EnableTrigger = false;
                        Debug.Log("트리거 비활성화");
                    }
                    else
                    {
                        duelSceneMain.Duel.BattleConfig.EnableTrigger = true;
                        Debug.Log("트리거 활성화");
                    }
                    CloseDebugMenu();
                }, Color.cyan);
            }

            debugScrollView.RegisterButton("Lose", () =>
            {
                GiveUpDuel();
                CloseDebugMenu();
            }, Color.yellow);

            if (isDebugUsable)
            {
                debugScrollView.RegisterButton("End Battle", () =>
                {
                    EndBattle();
                    CloseDebugMenu();
                }, Color.yellow);

                debugScrollView.RegisterButton("Add Resource 10", () =>
                {
                    AddResource();
                    CloseDebugMenu();
                }, new Color(1f,0.5f,0f));
            
                debugScrollView.RegisterButton("Add Card(F7)", () =>
                {
                    ShowCardSearchMenu(duelSceneMain.MyPlayerNo);
                }, new Color(1f,0.5f,0f));
            }

            // The button color follows IsTutorial after each toggle: red while tutorial mode is
            // on, gray while it is off.
            if (JoinBattleLineModule.IsTutorialEnabled)
            {
                string tutorialModeButtonName = "Tutorial Mode";
                debugScrollView.RegisterButton(tutorialModeButtonName, () =>
                {
                    JoinBattleLineModule.ChangeTutorialMode_DEBUG(); 
                    Image button = debugScrollView.GetButton(tutorialModeButtonName).GetComponent<Image>();
                    button.color = JoinBattleLineModule.IsTutorial? Color.red : Color.gray;
                }, JoinBattleLineModule.IsTutorial? Color.red : Color.gray);
            }

            string leaderPopupOffButtonName = "LeaderPopupOff";
            debugScrollView.RegisterButton(leaderPopupOffButtonName, () =>
            {
                // While a snapshot is open the flag is left unchanged, but the current value is
                // still pushed to the option module and LockOption is set again, so the press only
                // reapplies and redraws.
                if (DuelSnapshot.IsOpened == false)
                {
                    leaderPopupOff = !leaderPopupOff;
                }

                AllOutAttackOptionModule allOutAttackOptionModule = GameSystem.FindModule<AllOutAttackOptionModule>();
                allOutAttackOptionModule.SetOption(BattlelineAttackType.DisableLeaderPopup, leaderPopupOff);

                //Debugmenu에서의 설정은 되돌리기 가능해야함.
                allOutAttackOptionModule.LockOption = true;

                Image button = debugScrollView.GetButton(leaderPopupOffButtonName).GetComponent<Image>();
                button.color = leaderPopupOff ? UnityEngine.Color.red : UnityEngine.Color.gray;

            }, leaderPopupOff ? UnityEngine.Color.red : UnityEngine.Color.gray);

            string AllCharacterOffButtonName = "GroupPanelOff";
            debugScrollView.RegisterButton(AllCharacterOffButtonName, () =>
            {
                if (DuelSnapshot.IsOpened == false)
                {
                    allCharacterCutInOff = !allCharacterCutInOff;
                }

                AllOutAttackOptionModule allOutAttackOptionModule = GameSystem.FindModule<AllOutAttackOptionModule>();
                allOutAttackOptionModule.SetOption(BattlelineAttackType.DisableGroupPanel, allCharacterCutInOff);

                //Debugmenu에서의 설정은 되돌리기 가능해야함.
                allOutAttackOptionModule.LockOption = true;

                Image button = debugScrollView.GetButton(AllCharacterOffButtonName).GetComponent<Image>();
                button.color = allCharacterCutInOff ? UnityEngine.Color.red : UnityEngine.Color.gray;
            }, allCharacterCutInOff ? UnityEngine.Color.red : UnityEngine.Color.gray);

            string eachCharacterCutInOffButtonName = "CharacterPanelOff";
            debugScrollView.RegisterButton(eachCharacterCutInOffButtonName, () =>
            {
                if (DuelSnapshot.IsOpened == false)
                {
                    eachCharacterCutInOff = !eachCharacterCutInOff;
                }

                AllOutAttackOptionModule allOutAttackOptionModule = GameSystem.FindModule<AllOutAttackOptionModule>();
                allOutAttackOptionModule.SetOption(BattlelineAttackType.DisableCharacterPanel, eachCharacterCutInOff);
                allOutAttackOptionModule.LockOption = true;

                Image button = debugScrollView.GetButton(eachCharacterCutInOffButtonName).GetComponent<Image>();
                button.color = eachCharacterCutInOff ? UnityEngine.Color.red : UnityEngine.Color.gray;
            }, eachCharacterCutInOff ? UnityEngine.Color.red : UnityEngine.Color.gray);
            
            // Unlike the three Off toggles, this flag starts true, so red means the last character
            // panel is in use.
            string lastCharacterCutInOffButtonName = "LastPanelOn";
            debugScrollView.RegisterButton(lastCharacterCutInOffButtonName, () =>
            {
                if (DuelSnapshot.IsOpened == false)
                {
                    useFinalCharacterPanel = !useFinalCharacterPanel;
                }

                AllOutAttackOptionModule allOutAttackOptionModule = GameSystem.FindModule<AllOutAttackOptionModule>();
                allOutAttackOptionModule.SetOption(BattlelineAttackType.UseLastCharacterPanel, useFinalCharacterPanel);
                allOutAttackOptionModule.LockOption = true;

                Image button = debugScrollView.GetButton(lastCharacterCutInOffButtonName).GetComponent<Image>();
                button.color = useFinalCharacterPanel ? UnityEngine.Color.red : UnityEngine.Color.gray;
            }, useFinalCharacterPanel ? UnityEngine.Color.red : UnityEngine.Color.gray);
            
            debugScrollView.RegisterButton("Restart Game", () =>
            {
                 RestartManager.Restart();
            }, Color.magenta);
            
            debugScrollView.RegisterButton("Toggle Debug Info", () =>
            {
                DebugInfoCanvasController debugInfoCanvasController = GameSystem.FindModule<DebugInfoCanvasController>();
                    
                debugInfoCanvasController.ToggleDisplay();
            }, Color.cyan);

            debugScrollView.RegisterButton("Toggle Log", () =>
            {
                LogCanvasController.ToggleDisplay();
            }, Color.cyan);
        }

        /// <summary>
        /// Snapshots the live duel from DuelModule together with the current DuelSceneParameter;
        /// LoadDuel restores it later.
        /// </summary>
        void SaveDuel()
        {
            DuelModule du = Melvezo.GameSystem.FindModule<DuelModule>();
            ZenviRen.DuelScene.DuelSceneParameter param = Melvezo.GameSystem.FindModule<ZenviRen.DuelScene.DuelSceneMainModule>().DuelSceneParameter;
            
            
            DuelSnapshot.SaveCurrentDuel(du.Duel, param);
        }

        /// <summary>
        /// Unlike SaveDuel, only the scene parameter is passed, and DuelSnapshot takes the duel
        /// data from its own state.
        /// </summary>
        void SaveReplayDuel()
        {
            ZenviRen.DuelScene.DuelSceneParameter param = Melvezo.GameSystem.FindModule<ZenviRen.DuelScene.DuelSceneMainModule>().DuelSceneParameter;
            DuelSnapshot.SaveReplayDuel(param);
        }
        
        void LoadDuel()
        {
            DuelSnapshot.LoadJsonDuel();
        }

        /// <summary>
        /// Replays from Player1's side; the ShowHand button passes true to reveal hand cards.
        /// </summary>
        void ReplayDuel(bool isShowHandCard = false)
        {
            DuelSnapshot.ReplayJsonDuel(PlayerNo.Player1, isShowHandCard);
        }

        void ForceRemove()
        {
            var gameManager = GameSystem.FindModule<DuelSceneMainModule>();
            gameManager.EnableRemoveMode();
            gameManager.UpdateSlotGlowForForceRemoveCharacter();
        }

        /// <summary>
        /// Queues a forced win for my player, then skips 60 seconds of scheduled time so the result
        /// comes without waiting for the presentation. ForceWinAfterPresentation queues the same
        /// action without the skip.
        /// </summary>
        void ForceWin()
        {
            var dm       = GameSystem.FindModule<DuelModule>();
            var gm       = GameSystem.FindModule<DuelSceneMainModule>();
            var retainer = gm.MyPlayerNo;
            dm.AddDuelAction(new DuelActionForceDuelWinScript(retainer));
            Scheduler.Skip(60.0f);
        }
        void ForceWinAfterPresentation()
        {
            var dm       = GameSystem.FindModule<DuelModule>();
            var gm       = GameSystem.FindModule<DuelSceneMainModule>();
            var retainer = gm.MyPlayerNo;
            dm.AddDuelAction(new DuelActionForceDuelWinScript(retainer));
        }
        
        /// <summary>
        /// The order differs from ForceWin: time is skipped first and the duel is given up
        /// afterwards. GiveUpDuelAfterPresentation gives up without any skip.
        /// </summary>
        void GiveUpDuel()
        {
            Scheduler.Skip(60.0f);
            var dm       = GameSystem.FindModule<DuelModule>();
            dm.GiveUpDuel();
        }
        void GiveUpDuelAfterPresentation()
        {
            var dm       = GameSystem.FindModule<DuelModule>();
            dm.GiveUpDuel();
        
        }
        /// <summary>
        /// Ends the battle by queuing an action that sets the opponent's HP to zero, rather than by
        /// declaring a winner.
        /// </summary>
        void EndBattle()
        {
            var dm = GameSystem.FindModule<DuelModule>();
            var dsm = GameSystem.FindModule<DuelSceneMainModule>();
            dm.AddDuelAction(new SetPlayerHpZeroDebug(dsm.OpponentPlayerNo));
        }
        void Skip5Seconds()
        {
            Scheduler.Skip(5.0f);
        }
        /// <summary>
        /// Each press multiplies the current speed by the factor, so two SpeedUp presses give four
        /// times the speed they started from, and one SpeedDown after one SpeedUp returns to it;
        /// SpeedReset drops all of them at once.
        /// </summary>
        void SpeedUp()
        {
            Scheduler.MultiplySpeed(2.0f);
        }
        void SpeedDown()
        {
            Scheduler.MultiplySpeed(0.5f);
        }
        void SpeedReset()
        {
            Scheduler.ResetSpeed();
        }
        void SkipWave()
        {
            DuelModule dm = GameSystem.FindModule<DuelModule>();
            DuelSceneMainModule dsm = GameSystem.FindModule<DuelSceneMainModule>();

            // Acts only during my own main phase and does nothing otherwise. The next phase is
            // computed now from the current one, so the SetPhase action carries a fixed target.
            if (dm.Duel.TurnSide == dsm.MyPlayerNo && dm.Duel.Phase == Phase.MainPhase)
            {
                PlayerNo setter = dsm.MyPlayerNo;
                // Both executions are queued in this order, skip first and phase change second,
                // and a 10 second skip then plays through their presentation.
                dm.AddDuelAction(new AddExecutionScript(dsm.MyPlayerNo, new SkipWave()));
                dm.AddDuelAction(new AddExecutionScript(dsm.MyPlayerNo, new SetPhase(setter, dm.Duel.Phase.GetNextPhase())));
                Scheduler.Skip(10.0f);
            }
        }
        /// <summary>
        /// Works on the module instance found through GameSystem rather than on this. It hides the
        /// scroll list, shows the shared search box and sets it up for character search;
        /// ShowCardSearchMenu uses the same box for card search.
        /// </summary>
        void ShowCharacterSearchMenu(PlayerNo playerNo)
        {
            DebugMenuController dmc = GameSystem.FindModule<DebugMenuController>();
            // Stays off until CloseDebugMenu re-enables it.
            dmc.devModule.IsEnabled = false;
            dmc.debugMenu.SetActive(true);
            dmc.scrollView.SetActive(false);
            dmc.characterSearch.SetActive(true);
            dmc.changeAIMode.SetActive(false);
            dmc.changeIngameState.SetActive(false);
            dmc.characterSearch.GetComponent<ZenviRen.DebugMenu.SearchBox>().InitCharacterSearch(playerNo);
        }

        void ShowCardSearchMenu(PlayerNo playerNo)
        {
            DebugMenuController dmc = GameSystem.FindModule<DebugMenuController>();
            dmc.devModule.IsEnabled = false;
            dmc.debugMenu.SetActive(true);
            dmc.scrollView.SetActive(false);
            dmc.characterSearch.SetActive(true);
            dmc.changeAIMode.SetActive(false);
            dmc.changeIngameState.SetActive(false);
            dmc.characterSearch.GetComponent<ZenviRen.DebugMenu.SearchBox>().InitCardSearch(playerNo);
        }

        /// <summary>
        /// The player's current AI mode is passed in so the panel can show it; GetAIPlayer must
        /// return a player for playerNo.
        /// </summary>
        void ShowChangeAIModeMenu(PlayerNo playerNo)
        {
            DuelModule dm = GameSystem.FindModule<DuelModule>();
            AIPlayer player = dm.Duel.GetAIPlayer(playerNo);

            scrollView.SetActive(false);
            changeAIMode.SetActive(true);
            changeAIMode.transform.GetComponent<ZenviRen.DebugMenu.ChangeAIMode>().UpdateAIModeMenu(playerNo, player.AIMode);
        }

        /// <summary>
        /// The three state menus follow the same pattern: hide the list, show their panel, and let
        /// it refresh from the live duel.
        /// </summary>
        void ShowChangeIngameStateMenu()
        {
            scrollView.SetActive(false);
            changeIngameState.SetActive(true);
            changeIngameState.transform.GetComponent<ZenviRen.DebugMenu.ChangeIngameState>().UpdateIngameStateMenu();
        }
        
        void ShowChangeIngamePlayerStateMenu()
        {
            scrollView.SetActive(false);
            changeIngamePlayerState.SetActive(true);
            changeIngamePlayerState.transform.GetComponent<ZenviRen.DebugMenu.ChangeIngamePlayerState>().UpdateChangeIngamePlayerStateMenu();
        }

        void ShowChangeFieldStateMenu()
        {
            scrollView.SetActive(false);
            changeFieldState.SetActive(true);
            changeFieldState.transform.GetComponent<ZenviRen.DebugMenu.ChangeFieldState>().UpdateFieldStateMenu();
        }

        void SkipCutscene()
        {
            ZenviRen.Cutscene.CutsceneController cc = GameSystem.FindModule<ZenviRen.Cutscene.CutsceneController>();
            cc.SkipAll();
        }

        /// <summary>
        /// The action is built by the duel from DuelSceneMainModule and queued through DuelModule.
        /// </summary>
        void EndPhase()
        {
            ZenviRen.DuelScene.DuelSceneMainModule dsm = GameSystem.FindModule<ZenviRen.DuelScene.DuelSceneMainModule>();
            Duel du = dsm.Duel;

            DuelModule dm = GameSystem.FindModule<DuelModule>();
            dm.AddDuelAction(du.CreateEndPhaseAction(false));
        }

        /// <summary>
        /// Sets an absolute count rather than adding: with 3 resources and the default delta of 10,
        /// the action sets 13. Hand card availability is refreshed right after the action is
        /// queued.
        /// </summary>
        void AddResource(int delta = 10)
        {
            DuelModule dm = GameSystem.FindModule<DuelModule>();
            int resourceCount = dm.Duel.UserPlayer.ResourceCount;
            DuelActionSetResourceDebug dsr = new DuelActionSetResourceDebug(dm.Duel.MyPlayerNo, resourceCount + delta);
            ZenviRen.DuelScene.MyPlayerHandModule myPlayerHandModule = GameSystem.FindModule<ZenviRen.DuelScene.MyPlayerHandModule>();
            dm.AddDuelAction(dsr);
            myPlayerHandModule.UpdateDisable();
        }

        void StartDuel(PlayerNo myPlayerNo)
        {
            #region AssetBundle 의존 데이터
            
            // Order matters: the related modules are settled after the other bundles, then the
            // data DB is set up, then the app-bundle dependents are initialized.
            GameSystem.FindModule<ZenviRen.AssetBundle.AssetBundleModule>().InitRelatedModulesAfterSettleOtherBundles();
            
            Data.DB.PreAssetBundleInit();
            
            GameSystem.FindModule<ZenviRen.AssetBundle.AssetBundleModule>().InitRelatedModulesAfterSettleAppBundles();

            #endregion
            
            var root = GameObject.Find("Front Layers");
            var modules = DuelFactory.CreateDuelModules(DuelParameter.DuelType.PVE);
            foreach (var m in modules)
            {
                GameSystem.RegisterModule(m);
            }

            // The opponent AI mode comes from config and is used only when my side is not Player1.
            AIMode oppoAIMode = GameSystem.Config.Get("OpponentAIMode").ConvertConfigModeString();
            // A missing or zero LeaderHpDefault falls back to 1000. For example, a lookup that
            // fails leaves 0, which becomes 1000; a stored 800 stays 800.
            int leaderHp; Data.DB.CommonConstants.TryGetValue("LeaderHpDefault", out leaderHp); leaderHp = leaderHp == 0 ? 1000 : leaderHp;


            // This check comes after the duel modules are registered, so a false setting returns
            // with the modules in place but no duel started.
            if (!GameSystem.Config.GetBool("AssetBundleSimulator", true))
            {
                Debug.LogError("Config의 AssetBundleSimulator가 true여야 듀얼씬에서 바로 듀얼을 시작할 수 있습니다.");
                return;
            }

            //사운드 추가
            GameSystem.FindModule<SoundModule>().LoadByBundleName("UsedInDuel", "sounds/prefabs/dynamic/battlecommon");
            SoundModule.PlayMainDuelPlaylist(SoundModule.ConvertPlaylistEnum(Playlist.CombatDefault));
            
            //보이스 추가
            ZenviRen.Sound.SoundModule sound = GameSystem.FindModule<ZenviRen.Sound.SoundModule>();
            List<string> characterNames = new List<string>();
            characterNames.Add("SpiderManPeterParker");
            characterNames.Add("BlackPantherTChalla");
            // Voices are preloaded for the same two leaders created below.
            sound.PreloadVoices(characterNames);

            var spiderMan = Data.DB.LeaderDataRepository.CreateLogicLeader("SpiderManPeterParker", Data.DB.LeaderDataRepository.Find("SpiderManPeterParker").DefaultHp, true);
            var blackPanther = Data.DB.LeaderDataRepository.CreateLogicLeader("BlackPantherTChalla", Data.DB.LeaderDataRepository.Find("BlackPantherTChalla").DefaultHp, true);
            // On Player1 my side runs the GamerCheckingBithmush AI and the opponent is idle; on
            // any other side my AI is off and the opponent uses the config mode.
            var myAIMode = myPlayerNo == PlayerNo.Player1? AIMode.GamerCheckingBithmush : AIMode.Disable;
            var opponentAIMode = myPlayerNo == PlayerNo.Player1 ? AIMode.Disable : oppoAIMode;
            var initParameter = new DuelSceneParameter();
            
            var param = DuelParameterFactory.Create(
                DuelParameter.DuelType.PVE,
                myPlayerNo,
                new Leader[] { spiderMan, blackPanther },
                new int[] { leaderHp, leaderHp },
                new DeckInfo[] { Data.DB.InitialDeckDataRepository.Get(ZenviRen.Data.InitialDeckDataRepository.SampleDeckName1),
                 Data.DB.InitialDeckDataRepository.Get(ZenviRen.Data.InitialDeckDataRepository.SampleDeckName2) },
                new AIMode[] { myAIMode, opponentAIMode },
                new AIScore[] { Data.DB.AIDataRepository.GetAIScore(myAIMode), Data.DB.AIDataRepository.GetAIScore(opponentAIMode) },
                0, new[] { 1, 1 }, 2 // no AI penalty; 1 resource each and 2 on the field, as DuelFactory starts its PVE duels
            );
            // The duel is initialized and started before the image preload coroutine is launched,
            // so preloading runs alongside the start of the duel.
            DuelFactory.InitDuel(param, initParameter);
            DuelFactory.StartDuel();
            
            Chore.Execute(PreloadAsync());

            var mph = GameSystem.FindModule<MyPlayerHandModule>();
            // Hand slots are built only when MyPlayerHandModule is registered, from the (name,
            // level) pairs of every card in my deck, and PreloadEnd closes the preload.
            if(mph != null)
            {
                // 핸드 슬롯을 미리 N개 만들어놓음.
                var cards = param.GetDeckInfo(param.MyPlayerNo).Cards;
                var list = cards.Select(cardInfo => new KeyValuePair<string, int>(cardInfo.CardName, cardInfo.Level)).ToList();
                mph.Preload(list);
                mph.PreloadEnd();
            }
        }

        //2017.02.24 soundscene을 로드함.
        public static IEnumerator LoadSoundScene(Action onLoadComplete)
        {
            // Registers a scene loader first if none exists, because the wait below depends on its
            // LoadCompleted message.
            MVSceneLoadModule loader = GameSystem.FindModule<MVSceneLoadModule>();
            if (loader == null)
            {
                loader = new MVSceneLoadModule();
                GameSystem.RegisterModule(loader);
            }

            // An existing MasterAudio instance counts as the sound scene being loaded already, so
            // the callback runs at once and no modules are added a second time.
            if (MasterAudio.SafeInstance)
            {
                onLoadComplete?.Invoke();
                yield break;
            }

            loader.Load("SoundScene");
            // Resumes only when the loader reports completion for "SoundScene".
            yield return Melvezo.WaitFor.Message<MVSceneLoadModule.LoadCompleted>("SoundScene");

            GameSystem.RegisterModule(new SoundSceneController());
            GameSystem.RegisterModule(new SoundModule(), ModulePriority.Default);
            // The sound modules are registered only after the scene is loaded, and empty scenes
            // are removed before the callback runs.
            SceneManagerEx.RemoveEmptyScenes();

            onLoadComplete?.Invoke();
        }
    }
}
