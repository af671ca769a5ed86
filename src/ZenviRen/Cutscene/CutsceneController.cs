/*
 * Plays a cutscene as a queue of shots, each a Show action and an optional Skip action, stepped
 * through by the Process coroutine. A PlayCutsceneMessage reaches Play, which calls CleanUp and
 * Initialize; Initialize builds a dialogue object and lets each parsed take add shots through
 * AddShot, AddHold, AddYield and AddForceWin, then processChore runs Process. After showing a
 * shot, Process flashes the touch-to-proceed text, starts an auto-continue timer, and waits while
 * any named lock is held; a tap or the timer calls the shown shots' Skip actions, which can free
 * those locks. A yield shot pauses the cutscene until a Continue-type message arrives. Messages
 * that arrive while a cutscene is busy are queued and redispatched after it ends or is skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel;
using IxmeZa;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

using ZenviRen.Presentation;
using ZenviRen.Protocol;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.UI;
using ZenviRen.UI.Modal;

using Object = UnityEngine.Object;


namespace ZenviRen.Cutscene
{
    using static ZenviRen.Data.DB;
    public partial class CutsceneController : Module
    {
        /// <summary>
        /// Flashed by Process after each shown shot; SetTouchToProceedTextTransform moves it onto
        /// one of the two anchor transforms below.
        /// </summary>
        [SceneObject("Front UI Layer/Cutscene Layer/TouchToProceedText")]
        private Text touchToProceedText;
        [SceneObject("Front UI Layer/Cutscene Layer/TouchToProceedTextBottomRightTransform")]
        private RectTransform touchToProceedTextBottomRightTransform;
        [SceneObject("Front UI Layer/Cutscene Layer/TouchToProceedTextBottomCenterTransform")]
        private RectTransform touchToProceedTextBottomCenterTransform;
        /// <summary>
        /// Skip-all button; its click asks for confirmation before ending the whole cutscene.
        /// </summary>
        [SceneObject("Front UI Layer/Cutscene Layer/CommonButton_B2")]
        private Button skipButton;
        
        /// <summary>
        /// Shots waiting to be shown, filled while takes create their shots and consumed front to
        /// back by Process; Continue may replace it with a copy that has no yield shots.
        /// </summary>
        private Queue<CutsceneShot> queue;
        /// <summary>
        /// Shots already shown that the player has not yet advanced past; SkipInternal calls their
        /// Skip actions, and the Play handler treats a non-empty queue or currentShots as a busy
        /// controller.
        /// </summary>
        private Queue<CutsceneShot> currentShots = new Queue<CutsceneShot>();
        
        /// <summary>
        /// Called when the cutscene ends, is skipped, or reaches a yield; a Continue message's
        /// OnComplete can replace it.
        /// </summary>
        private System.Action onEndCutscene;

        private Chore processChore;

        /// <summary>
        /// Looping colour tween on the touch-to-proceed text; each new shot, each yield and the end
        /// of Process rewind and kill it first.
        /// </summary>
        public Tween FlashMessageTween { get; private set; }
        /// <summary>
        /// Set by a yield shot's Show; while true, Play starts no new cutscene and Process waits
        /// for a Continue message.
        /// </summary>
        public bool Yielded { get; private set; }
        /// <summary>
        /// Extra delay before the text starts flashing for the next shown shot; Process resets it
        /// to 0 after using it once.
        /// </summary>
        public float WaitTakeDuration { get; set; }
        /// <summary>
        /// Delayed call to AutoSkip, replaced each time a shot is shown.
        /// </summary>
        public Tween AutoContinueTimer { get; private set; }

        /// <summary>
        /// The YieldType that Continue must match to resume or drop yields.
        /// </summary>
        private YieldType yieldType;

        /// <summary>
        /// Set when a skip fades the dialogue out, so that the next Initialize fades in from black
        /// and clears it.
        /// </summary>
        private bool isPreviousDialogueSkipped;

        /// <summary>
        /// Runs CheckPointer while a press that began on an InfoButton is held.
        /// </summary>
        private Chore checkPointerChore;

        /// <summary>
        /// Tweens registered from outside that CleanUp kills and forgets.
        /// </summary>
        private List<Tween> TweenKeeper = new List<Tween>();

        /// <summary>
        /// True when the last advance came from the auto-continue timer; the next flash then starts
        /// after 0.5 s instead of the configured delay.
        /// </summary>
        private bool isAutoSkip;

        /// <summary>
        /// Count of outstanding holds per key; Process will not move to the next shot while this
        /// has any entries.
        /// </summary>
        private Dictionary<string, int> locks = new Dictionary<string, int>();

        /// <summary>
        /// Play messages that arrived while a cutscene was busy, redispatched by
        /// PlayNextCutsceneMessage.
        /// </summary>
        private Queue<PlayCutsceneMessage> nextPlayCutsceneMessage = new Queue<PlayCutsceneMessage>();

        private string userName;
        
        /// <summary>
        /// Adds one hold under the key, so two calls with "A" leave a count of 2. Holds are only
        /// taken while a dialogue exists.
        /// </summary>
        private void LockScheduling(string key)
        {
            // 대사 컷신 이외에는 아무 동작하지 않습니다.
            if (this.dialogue == null)
                return;

            if (this.locks.ContainsKey(key))
                ++this.locks[key];
            else
                this.locks[key] = 1;
        }

        /// <summary>
        /// Removes one hold and drops the key at zero; once no keys remain, a ContinueMessage lets
        /// Process move on. For example, "A" at 2 goes to 1 with no message, and a second call
        /// removes it and dispatches if no other key is held. An unknown key logs an error and
        /// clears every hold, which also resumes Process.
        /// </summary>
        private void FreeScheduling(string key)
        {
            // 대사 컷신 이외에는 아무 동작하지 않습니다.
            if (this.dialogue == null)
                return;

            if (this.locks.ContainsKey(key))
            {
                --this.locks[key];
                if (this.locks[key] < 1)
                    this.locks.Remove(key);
            }
            else
            {
                Debug.LogError(string.Format("CutsceneController: {0}를 찾을 수 없습니다.", key));
                this.locks.Clear();
            }

            if (this.locks.Count == 0)
                GameSystem.Dispatch(new ContinueMessage());
        }

        /// <summary>
        /// Uses the shared key "Unnamed", so it pairs with the parameterless
        /// DecreasePlayingShotCount.
        /// </summary>
        public static void IncreasePlayingShotCount()
        {
            IncreasePlayingShotCount("Unnamed");
        }
        
        /// <summary>
        /// Static entry point for shot code; does nothing when no CutsceneController module is
        /// found.
        /// </summary>
        public static void IncreasePlayingShotCount(string key)
        {
            var controller = GameSystem.FindModule<CutsceneController>();
            controller?.LockScheduling(key);
        }
        public static void DecreasePlayingShotCount()
        {
            DecreasePlayingShotCount("Unnamed");
        }
        public static void DecreasePlayingShotCount(string key)
        {
            var controller = GameSystem.FindModule<CutsceneController>();
            controller?.FreeScheduling(key);
        }

        /// <summary>
        /// Returns the layer created in OnRegistered, or null when no controller module is found.
        /// </summary>
        public static GameObject GetPersistentLayer()
        {
            var controller = GameSystem.FindModule<CutsceneController>();
            return controller?.persistentLayer;
        }

        public static void EasyAddToTweenKeeper(Tween tween)
        {
            var controller = GameSystem.FindModule<CutsceneController>();
            controller?.AddToTweenKeeper(tween);
        }
        
        /// <summary>
        /// Null tweens are ignored, so callers may pass a result without checking it.
        /// </summary>
        public void AddToTweenKeeper(Tween tween)
        {
            if (tween != null)
                this.TweenKeeper.Add(tween);
        }

        /// <summary>
        /// Fades every Image under the notch cover to alpha 1 or 0 over 0.3 s, activating the cover
        /// before a fade-in and deactivating it when a fade-out completes. The tween is stored in
        /// ActiveTweenPool under the cover's hash code, so a later call replaces an earlier one.
        /// </summary>
        private void SetCutsceneNotchCoverActive(bool active)
        {
            // Without notch support, the cover is never touched.
            if (!NotchSupport.Enabled)
            {
                return;
            }

            cutsceneNotchCover = GameObjectEx.Find("Front UI Layer/CutsceneNotchCover");
            if (cutsceneNotchCover == null)
            {
                return;
            }

            var images = cutsceneNotchCover.GetComponentsInChildren<Image>();
            if (images.IsNullOrEmpty())
            {
                return;
            }

            if (active)
            {
                cutsceneNotchCover.SetActive(true);
            }
            
            var targetFade = active ? 1f : 0f;
            var sequence = (Sequence) ActiveTweenPool.Instance.FindTween(cutsceneNotchCover.GetHashCode());
            float duration = 0.3f;

            // While an earlier fade is still running, only the remaining distance is timed,
            // measured on the first image. Fading to 1 from alpha 0.4 gives 0.3 × 0.6 = 0.18 s.
            if (sequence != null && !sequence.IsComplete())
            {
                duration *= Math.Abs(targetFade - images[0].color.a);
            }
            // A zero duration means the first image is already at the target, so the running tween
            // is only stopped.
            if (duration > 0)
            {
                ActiveTweenPool.Instance.Kill(cutsceneNotchCover.GetHashCode(), false);

                sequence = DOTween.Sequence();
                foreach (var img in images)
                {
                    sequence.Join(img.DOFade(targetFade, duration));
                }

                if (!active)
                {
                    sequence.OnComplete(() => { cutsceneNotchCover.SetActive(false); });
                }

                ActiveTweenPool.Instance.Add(cutsceneNotchCover.GetHashCode(), sequence);
            }
            else
            {
                ActiveTweenPool.Instance.Kill(cutsceneNotchCover.GetHashCode(), false);
            }
        }
        
        /// <summary>
        /// Creates both chores, wires the skip-all button once, hides the cutscene layer, and
        /// builds the persistent layer.
        /// </summary>
        public override void OnRegistered()
        {
            this.processChore = Chore.Create(this.Process);
            this.checkPointerChore = Chore.Create(this.CheckPointer);
            // 갱신시에는 한 번만 AddListener를 해주어야 합니다
            this.skipButton.onClick.AddListener(
                () =>
                {
                    new ModalModule.OpenDialogueMessage()
                    {
                        Description = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Dialogue/Popup/Comment/AskSkip"),
                        ConfirmText = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                        CancelText = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Cancel"),
                        OnConfirmAction =
                            () =>
                            {
                                // The confirmation can arrive after the button has been hidden, in
                                // which case nothing is skipped.
                                if (this.skipButton.IsActive())
                                {
                                    // With a fade-out, the end callback, CleanUp and queued
                                    // cutscenes wait 0.8 s so the fade can play, and the flag
                                    // makes the next cutscene fade in.
                                    if(dialogue.FadeOutWhenSkipped)
                                    {
                                        this.dialogue.FadeOutOnSkip();
                                        this.isPreviousDialogueSkipped = true;
                                        DOVirtualEx.DelayedCallFix(0.8f, () =>
                                        {
                                            if (this.onEndCutscene != null)
                                            {
                                                this.onEndCutscene();
                                            }
                                            this.CleanUp();
                                            this.PlayNextCutsceneMessage();
                                        }, false);
                                        return;
                                    }
                                    
                                    if (this.onEndCutscene != null)
                                    {
                                        this.onEndCutscene();
                                    }
                                    this.CleanUp();
                                    this.PlayNextCutsceneMessage();
                                    
                                }
                            }
                    }.Dispatch();
                });
            this.cutsceneLayer.SetActive(false);

            // A sibling of the cutscene layer, so deactivating the cutscene layer leaves it
            // visible; placed last so it draws above its siblings.
            this.persistentLayer = new GameObject("PersistentLayer");
            var persistentrRect = this.persistentLayer.AddComponent<RectTransform>();
            persistentrRect.SetParent(this.cutsceneLayer.transform.parent);
            persistentrRect.localPosition = Vector3.zero;
            persistentrRect.localScale = Vector3.one;
            this.persistentLayer.transform.localRotation = Quaternion.identity;
            this.persistentLayer.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Drains the queue and redispatches each message after 0.1 s. A message that arrives while
        /// another cutscene is active goes back into the queue, so they play one at a time.
        /// </summary>
        void PlayNextCutsceneMessage()
        {
            while (nextPlayCutsceneMessage.Count > 0)
            {
                var playCutscene = nextPlayCutsceneMessage.Dequeue();
                playCutscene.DelayedDispatch(0.1f);
            }
        }

        /// <summary>
        /// Stops the running Process coroutine if the module is removed mid-cutscene.
        /// </summary>
        public override void OnUnregistering()
        {
            if (this.processChore.IsExecuting)
                this.processChore.Cancel();
        }
        
        /// <summary>
        /// Shows the layer, blocks input and fades in the notch cover, then creates the dialogue
        /// for the type and lets each take add its shots in order.
        /// </summary>
        private void Initialize(EvtaRel.CutsceneType type, string dialogueKey, string jsonString, string[] parameters, Action onEndCutscene_)
        {
            this.cutsceneLayer.SetActive(true);

            this.cutsceneLayer.transform.localScale = Vector3.one;
            this.SetInputBlock(true);
            SetCutsceneNotchCoverActive(true);
            this.dialogue = this.CreateDialogue(type);
            // Takes are parsed from the JSON string and then passed through AdjustTakes before
            // their shots are created.
            var takes = DialougeFactory.AdjustTakes(DialougeFactory.CreateTakesWithJsonString(jsonString));
            if (isPreviousDialogueSkipped)
            {
                var fadeInDuration = ZenviRen.Data.DB.CutsceneDataRepository.PresentationData.FadeInDuration;
                this.dialogue.FadeIn(fadeInDuration, true, false, "#000000");
                isPreviousDialogueSkipped = false;
            }

            foreach (var take in takes)
            {
                take.Initialize(dialogueKey, parameters);
                take.CreateShots(this, this.dialogue);
                // CreateDialogue has just shown the skip-all button, so a single unskippable take
                // hides it for the whole cutscene.
                if (take.IsSkippable() == false)
                    this.SetSkipAllButton(false);
            }

            // Play calls CleanUp first, which nulls the callback, so a null argument leaves no end
            // callback.
            if (onEndCutscene_ != null)
                this.onEndCutscene = onEndCutscene_;
            
            new HideAllPopUpUIMessage().Dispatch();
        }

        /// <summary>
        /// Stops both coroutines before clearing state, so Process cannot resume against a cleared
        /// queue. It does not call onEndCutscene; callers run it first. Messages in
        /// nextPlayCutsceneMessage are kept.
        /// </summary>
        private void CleanUp()
        {
            if (this.processChore.IsExecuting)
                this.processChore.Cancel();

            if (this.checkPointerChore.IsExecuting)
                this.checkPointerChore.Cancel();

            if (this.FlashMessageTween != null)
            {
                this.FlashMessageTween.Rewind();
                this.FlashMessageTween.Kill(false);
                this.FlashMessageTween = null;
            }

            if (this.dialogue != null)
            {
                Object.Destroy(this.dialogue.gameObject);
            }
            this.dialogue = null;

            this.currentShots.Clear();
            this.queue.Clear();

            foreach (var tween in this.TweenKeeper)
            {
                tween.Kill(false);
            }
            this.TweenKeeper.Clear();

            this.locks.Clear();
            this.Yielded = false;
            this.yieldType = YieldType.Action;
            this.onEndCutscene = null;

            this.cutsceneLayer.SetActive(false);
            this.SetCutsceneNotchCoverActive(false);

            this.isAutoSkip = false;
        }

        /// <summary>
        /// The dialogue object becomes the first child of the cutscene layer, so it draws beneath
        /// the layer's other children. Every listed type shows the skip-all button. Worldmap places
        /// the touch text bottom-right; the other two types place it bottom-centre. Any other type,
        /// Continue included, throws.
        /// </summary>
        private DialogueBase CreateDialogue(EvtaRel.CutsceneType type)
        {
            var go = new GameObject("Dialogue");
            go.transform.SetParent(this.cutsceneLayer.transform);
            go.transform.SetAsFirstSibling();

            switch (type)
            {
                case EvtaRel.CutsceneType.WorldmapDialogue:
                {
                    this.SetSkipAllButton(true);
                    this.SetTouchToProceedTextTransform(isBottomCenter:false);
                    var dialogue = go.AddComponent<WorldmapDialogue>();
                    dialogue.Initialize();
                    return dialogue;
                }
                case EvtaRel.CutsceneType.BattlefieldDialogue:
                {
                    this.SetSkipAllButton(true);
                    this.SetTouchToProceedTextTransform(isBottomCenter:true);
                    var dialogue = go.AddComponent<BattlefieldDialogue>();
                    dialogue.Initialize();
                    return dialogue;
                }
                case EvtaRel.CutsceneType.GeneralDialogue:
                {
                    this.SetSkipAllButton(true);
                    this.SetTouchToProceedTextTransform(isBottomCenter: true);
                    var dialogue = go.AddComponent<GeneralDialogue>();
                    dialogue.Initialize();
                    return dialogue;
                }
            }

            throw new Exception(string.Format("{0} - 존재하지 않는 타입의 컷신입니다.", type));
        }

        /// <summary>
        /// While busy, a Continue message is passed straight on and is consumed by Process's wait.
        /// Any other type waits in nextPlayCutsceneMessage until the current cutscene ends.
        /// </summary>
        [Melvezo.Handler]
        void Play(PlayCutsceneMessage msg)
        {
            if (queue.Count > 0 || currentShots.Count > 0)
            {
                if (msg.Type == EvtaRel.CutsceneType.Continue)
                {
                    Play(msg.Type, msg.DialogueKey, msg.JsonString, msg.Parameters, msg.OnComplete);
                    return;
                }

                this.nextPlayCutsceneMessage.Enqueue(msg);
                return;
            }
            
            this.Play(msg.Type, msg.DialogueKey, msg.JsonString, msg.Parameters, msg.OnComplete);
        }

        /// <summary>
        /// When not yielded, any running cutscene is torn down and the new one starts from scratch.
        /// When yielded, a Continue does nothing here because Process's own wait receives it, and
        /// other types are only logged.
        /// </summary>
        public void Play(EvtaRel.CutsceneType type, string dialogueKey, string jsonString, string[] parameters, Action onComplete)
        {
            if (Yielded == false)
            {
                this.CleanUp();
                this.Initialize(type, dialogueKey, jsonString, parameters, onComplete);
                this.processChore.Execute();
            }
            else if (type != EvtaRel.CutsceneType.Continue)
            {
                Debug.LogWarning("Tried to play while yielded : " + type);
            }
        }

        /// <summary>
        /// Each loop shows one shot, moves it to currentShots, waits at yields and while holds
        /// exist, then clears currentShots. A shot whose Show takes no hold passes straight
        /// through. AddHold's shot takes "Unnamed", so Process stops until a tap or the timer runs
        /// its Skip, frees the hold, and dispatches ContinueMessage.
        /// </summary>
        private IEnumerator Process()
        {
            while (this.queue.Count > 0)
            {
                var shot = this.queue.Dequeue();
                if (shot.Show != null)
                {
                    shot.Show();

                    if (this.FlashMessageTween != null)
                    {
                        this.FlashMessageTween.Rewind();
                        this.FlashMessageTween.Kill(false);
                        this.FlashMessageTween = null;
                    }

                    var delay = ZenviRen.Data.DB.CutsceneDataRepository.PresentationData.TouchToProceedFlashDelay;
                    var duration = ZenviRen.Data.DB.CutsceneDataRepository.PresentationData.TouchToProceedFlashDuration;
                    // Each yoyo loop runs one direction, so the text fades in and out
                    // delay/duration times. For example, delay 3 and duration 0.5 give 12 loops;
                    // fractions truncate, so 2.5 loops becomes 2.
                    var loopCount = (delay / duration) * 2f;
                    var firstLoopDelay = 0.5f;

                    // After a manual advance, flashing starts after the configured delay or
                    // WaitTakeDuration, whichever is longer: delay 2 and WaitTakeDuration 3 start
                    // it at 3 s.
                    if (this.isAutoSkip == false)
                        firstLoopDelay = Mathf.Max(delay, this.WaitTakeDuration);

                    this.FlashMessageTween = this.touchToProceedText.DOColor(Color.white, duration);
                    this.FlashMessageTween.SetEase(Ease.InOutQuad);
                    this.FlashMessageTween.SetLoops((int) loopCount, LoopType.Yoyo);
                    this.FlashMessageTween.SetDelay(firstLoopDelay);
                    this.FlashMessageTween.Play();

                    // 자동 컨티뉴 활성화 타임 체크
                    if (this.AutoContinueTimer != null)
                    {
                        this.AutoContinueTimer.Kill(false);
                        this.AutoContinueTimer = null;
                    }

                    var waitTime = ZenviRen.Data.DB.CutsceneDataRepository.PresentationData.AutoContinueWaitTime;
                    // The timer fires waitTime after flashing starts, for example 3 + 5 = 8 s
                    // after the shot, and advances exactly as a tap would.
                    this.AutoContinueTimer = DOVirtualEx.DelayedCallFix(firstLoopDelay + waitTime, AutoSkip, false);

                    this.WaitTakeDuration = 0;
                }

                this.currentShots.Enqueue(shot);

                // Set by a yield shot's Show just above; input is released and the end callback
                // fires as if the cutscene had finished.
                if (this.Yielded)
                {
                    if (this.FlashMessageTween != null)
                    {
                        this.FlashMessageTween.Rewind();
                        this.FlashMessageTween.Kill(false);
                        this.FlashMessageTween = null;
                    }

                    this.SetInputBlock(false);

                    if (this.onEndCutscene != null)
                    {
                        this.onEndCutscene();
                        this.onEndCutscene = null;
                    }

                    PlayCutsceneMessage msg;
                    // Non-Continue messages are skipped by this loop; the Play handler queues them
                    // anyway, because currentShots is non-empty.
                    do
                    {
                        var waitForPlay = Melvezo.WaitFor.Message<PlayCutsceneMessage>();
                        yield return waitForPlay;
                        msg = waitForPlay.Message;
                    } while (msg.Type != EvtaRel.CutsceneType.Continue);

                    this.Yielded = false;
                    // Continue(YieldType) passes Scheduler.EndInterrupt here, so the interrupt
                    // begun there ends when the next yield or the end of the cutscene runs the
                    // callback.
                    if (msg.OnComplete != null)
                        this.onEndCutscene = msg.OnComplete;

                    this.SetInputBlock(true);
                }

                // Waits until FreeScheduling drops the last hold.
                if (this.locks.Count > 0)
                {
                    yield return Melvezo.WaitFor.Message<ContinueMessage>();
                }

                this.currentShots.Clear();
            }

            // Reached only after every shot has been shown; then the flash stops, the layer hides,
            // the callback runs once, and queued cutscenes follow.
            if (this.FlashMessageTween != null)
            {
                this.FlashMessageTween.Rewind();
                this.FlashMessageTween.Kill(false);
                this.FlashMessageTween = null;
            }

            this.cutsceneLayer.SetActive(false);
            this.SetCutsceneNotchCoverActive(false);
            
            if (this.onEndCutscene != null)
            {
                this.onEndCutscene();
                this.onEndCutscene = null;
            }

            if (this.dialogue != null)
            {
                Object.Destroy(this.dialogue.gameObject);
            }

            this.PlayNextCutsceneMessage();
        }

        /// <summary>
        /// A press does not advance the cutscene. It only starts pointer tracking when the raycast
        /// hit below the topmost one has a parent named InfoButton.
        /// </summary>
        [Melvezo.Handler("Front UI Layer/Cutscene Skip")]
        public void Skip(MVUIInputModule.MVUIDown msg)
        {
            var pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = Input.mousePosition;
            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventData, results);

            if (results.Count > 1 && results[1].gameObject.transform.parent.name == "InfoButton")
            {
                this.checkPointerChore.Execute();
            }
        }
        
        
        /// <summary>
        /// Raycasts every frame and forwards pointer events by SendMessage. OnPointerDown is sent
        /// once when the pointer is over an InfoButton, and OnPointerExit when it leaves. It runs
        /// until SkipInternal cancels it on release.
        /// </summary>
        private IEnumerator CheckPointer()
        {
            while (true)
            {
                var pointerEventData = new PointerEventData(EventSystem.current);
                pointerEventData.position = Input.mousePosition;
                var results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerEventData, results);
                
                if (results.Count > 1)
                {
                    var hitObject = results[1];
                    var isAboutCharacterHit = hitObject.gameObject.transform.parent.name == "InfoButton";
                    if (this.clickedAboutCharacterButton == null && isAboutCharacterHit)
                    {
                        this.clickedAboutCharacterButton = results[1].gameObject.transform.parent.gameObject;
                        this.clickedAboutCharacterButton.SendMessage("OnPointerDown", pointerEventData);
                    }
                    else if (this.clickedAboutCharacterButton != null && !isAboutCharacterHit)
                    {
                        this.clickedAboutCharacterButton.SendMessage("OnPointerExit", pointerEventData);
                        this.clickedAboutCharacterButton = null;
                    }
                }
                
                yield return Melvezo.WaitFor.Update();
            }
        }
        
        /// <summary>
        /// A manual release, so the next flash uses the configured delay rather than the auto-skip
        /// delay.
        /// </summary>
        [Melvezo.Handler("Front UI Layer/Cutscene Skip")]
        public void Skip(MVUIInputModule.MVUIUp msg)
        {
            this.isAutoSkip = false;
            this.SkipInternal();
        }

        /// <summary>
        /// Called by AutoContinueTimer.
        /// </summary>
        void AutoSkip()
        {
            this.isAutoSkip = true;
            this.SkipInternal();
        }

        /// <summary>
        /// If pointer tracking is running, the release belongs to the InfoButton: it receives
        /// PointerUp and Click, and no shot is skipped. Otherwise every shown shot's Skip runs,
        /// iterating over a copy so that currentShots can change during a Skip call.
        /// </summary>
        void SkipInternal()
        {
            if (this.checkPointerChore.IsExecuting)
            {
                this.checkPointerChore.Cancel();
                if (this.clickedAboutCharacterButton != null)
                {
                    var pointerEventData = new PointerEventData(EventSystem.current);
                    pointerEventData.position = Input.mousePosition;
                    this.clickedAboutCharacterButton.SendMessage("OnPointerUp", pointerEventData);
                    this.clickedAboutCharacterButton.SendMessage("OnPointerClick", pointerEventData);
                    this.clickedAboutCharacterButton = null;
                }
                return;
            }

            var shots = this.currentShots.ToArray();
            foreach (var shot in shots)
            {
                shot.Skip?.Invoke();
            }
        }
        /// <summary>
        /// Shots run in the order added; a null Skip makes taps ignore the shot.
        /// </summary>
        public void AddShot(Action showAction, Action skipAction = null)
        {
            this.queue.Enqueue(new CutsceneShot()
            {
                Show = showAction,
                Skip = skipAction
            });
        }

        /// <summary>
        /// Holds the cutscene on this shot until a tap or the auto-continue timer runs its Skip and
        /// frees the "Unnamed" hold.
        /// </summary>
        public void AddHold()
        {
            this.queue.Enqueue(new CutsceneShot()
            {
                Show = IncreasePlayingShotCount,
                Skip = DecreasePlayingShotCount
            });
        }

        /// <summary>
        /// yieldType is set when the shot is added, so Continue with the matching type can strip
        /// the yield before it is shown. The shot has no Skip, so taps cannot pass it.
        /// </summary>
        public void AddYield(YieldType YieldType)
        {
            this.yieldType = YieldType;
            this.queue.Enqueue(new CutsceneShot()
            {
                Type = CutsceneShotType.Yield,
                Show = () =>
                {
                    this.Yielded = true;
                    this.yieldType = YieldType;
                }
            });
        }

        public void AddForceWin(bool noRewards = false)
        {
            if (noRewards)
            {
                this.queue.Enqueue(new CutsceneShot()
                {
                    Show = ForceWinWithoutRewards
                });
            }
            else
            {
                this.queue.Enqueue(new CutsceneShot()
                {
                    Show = ForceWin
                });
            }
        }

        /// <summary>
        /// Takes an "Unnamed" hold that no Skip frees, so Process stays on this shot, then
        /// dispatches a won DuelEndMessage built from the current duel.
        /// </summary>
        void ForceWin()
        {
            IncreasePlayingShotCount();
            DuelSceneMainModule module = GameSystem.FindModule<DuelSceneMainModule>();
            DuelSceneEndModule.DuelEndMessage duelEndInfo = new DuelSceneEndModule.DuelEndMessage();
            duelEndInfo.DuelType = module.Duel.DuelType;
            duelEndInfo.MyPlayerNo = module.Duel.MyPlayerNo;
            duelEndInfo.IsWin = true;
            duelEndInfo.DuelTime = module.Duel.DuelTime;
            duelEndInfo.DuelSceneParameter = module.DuelSceneParameter;
            GameSystem.Dispatch(duelEndInfo);
        }
        
        /// <summary>
        /// Also takes a hold that no Skip frees, then finishes the stage through StoryModule with
        /// three false flags; on success it switches to the world map at the duel's stage.
        /// </summary>
        void ForceWinWithoutRewards()
        {
            IncreasePlayingShotCount();
            var duelModule = GameSystem.FindModule<DuelModule>();
            var duel = duelModule.Duel;
            var stageDifficulty = SpecialMissionDataManager.GetStageDifficultyByID(duel.StageID);
            var storyModule = GameSystem.FindModule<StoryModule>();
            storyModule.Finish(
                duel.DuelType,
                stageDifficulty,
                duel.StageID,
                DuelEx.CreateFinishRecord(duel),
                new List<bool>() { false, false, false },
                success: () =>
                {
                    // 성공하면 무조건 세계 지도로 보내준다.
                    var switchTo = new MVStateModule.SwitchToWorldmap();
                    switchTo.InitialStageID = duel.StageID;
                    switchTo.Dispatch();
                },
                fail: () =>
                {
                    Trace.Error("StoryModule.FinishStory() is Failed");
                } 
            );
        }
        
        /// <summary>
        /// Toggles the cutscene layer's child named SkipButton; Process turns it off at a yield and
        /// back on when a Continue arrives.
        /// </summary>
        private void SetInputBlock(bool enable)
        {
            var inputBlocker = this.cutsceneLayer.FindChildByName("SkipButton");
            inputBlocker.SetActive(enable);
        }

        private void SetSkipAllButton(bool enable)
        {
            this.skipButton.SetActive(enable);
        }

        /// <summary>
        /// The pivots (0.5, 0) and (1, 0) pin the text's bottom-centre or bottom-right to the
        /// anchor position.
        /// </summary>
        private void SetTouchToProceedTextTransform(bool isBottomCenter)
        {
            if (isBottomCenter)
            {
                this.touchToProceedText.rectTransform.pivot = new Vector2(0.5f, 0);
                this.touchToProceedText.rectTransform.position = this.touchToProceedTextBottomCenterTransform.position;
                this.touchToProceedText.alignment = TextAnchor.MiddleCenter;
            }
            else
            {
                this.touchToProceedText.rectTransform.pivot = new Vector2(1, 0);
                this.touchToProceedText.rectTransform.position = this.touchToProceedTextBottomRightTransform.position;
                this.touchToProceedText.alignment = TextAnchor.MiddleRight;    
            }
        }

        /// <summary>
        /// Acts only when an end callback exists; it runs the callback, then clears all state and
        /// starts queued cutscenes.
        /// </summary>
        public void SkipAll()
        {
            if (this.onEndCutscene != null)
            {
                this.onEndCutscene();
                this.CleanUp();
                this.PlayNextCutsceneMessage();
            }
        }

        /// <summary>
        /// Ignored unless the type matches. If already yielded, it begins a scheduler interrupt and
        /// sends a Continue message whose OnComplete ends that interrupt. If not yet yielded, it
        /// rebuilds the queue without yield shots in the same order, so the cutscene will not stop
        /// at them.
        /// </summary>
        public void Continue(YieldType type)
        {
            if (this.yieldType == type)
            {
                if (this.Yielded)
                {
                    ZenviRen.Presentation.Scheduler.BeginInterrupt();
                    new PlayCutsceneMessage
                    {
                        Type = EvtaRel.CutsceneType.Continue,
                        JsonString = null,
                        OnComplete = ZenviRen.Presentation.Scheduler.EndInterrupt
                    }.Dispatch();
                }
                else
                {
                    var newQueue = new Queue<CutsceneShot>();

                    while (this.queue.Count > 0)
                    {
                        var shot = this.queue.Dequeue();
                        if (shot.Type != CutsceneShotType.Yield)
                            newQueue.Enqueue(shot);
                        else
                            Debug.Log("Remove Yield Shot");
                    }

                    this.queue = newQueue;
                }
            }
        }

        /// <summary>
        /// Cached after the first non-empty name is read from ServerDataModule; until then every
        /// call looks again and may return null or empty.
        /// </summary>
        public string GetUserName()
        {
            if (this.userName.IsNullOrEmpty())
            {
                var serverDataModule = GameSystem.FindModule<MVTCG.Network.ServerDataModule>();
                if (serverDataModule != null && !serverDataModule.UserName.IsNullOrEmpty())
                {
                    this.userName = serverDataModule.UserName;
                }
            }

            return this.userName;
        }

        /// <summary>
        /// Dispatched when the last hold is freed and awaited by Process.
        /// </summary>
        private class ContinueMessage : MessageBase
        {
        }

        /// <summary>
        /// Show runs when Process dequeues the shot, Skip runs on each tap while it is shown, and
        /// Type marks yield shots for Continue.
        /// </summary>
        private class CutsceneShot
        {
            public CutsceneShotType Type;
            public Action Show;
            public Action Skip;
        }
    }
}
