/*
 * Runs the visual side of tutorial steps. Highlight moves a target UI object into a spotlighted
 * tutorial container and leaves a clone in its old slot. ShowMessage shows an animated guide line,
 * and the Wait methods choose what ends the step. Every ending route calls waitClick, which
 * dispatches a ProgressCall. Update polls the watched objects each frame and keeps the moved
 * original over its clone. ResetObjects undoes the step: it returns originals to their clones'
 * slots, restores raycast and canvas sorting state, and drops listeners and per-step fields, so it
 * must run before the next step reuses them.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Localization;
using ZenviRen.Sound;
using static ZenviRen.TutorialModule;
using ZenviRen.UI;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ZenviRen
{
    internal partial class TutorialBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Holds the exact toggle delegate added in WaitForClick, because ResetObjects can only
        /// remove it by passing this same instance; a freshly built lambda would not match.
        /// </summary>
        private UnityAction<bool> toggleWaitClick;

        private void Awake()
        {
            GameSystem.RegisterObject(this);

            // The tutorial's own canvas, found among the parents; SetSortingOrder changes its
            // order to place the overlay above or below other UI.
            uiTutorialCanvas = gameObject.GetComponentInParent<Canvas>();
            // Records each RaycastTarget's enabled state before WaitForClick(true) turns it off,
            // so ResetObjects can put back the exact previous values.
            raycastTargetOriginalStatus = new Dictionary<RaycastTarget, bool>();
            // Null means no Canvas override was changed; ResetObjects restores overrideSorting
            // only when this holds a value.
            originalOverrideSorting = null;

            // like ResetObjects()
            {
                // Hides the same overlay pieces ResetObjects hides, but skips tween killing and
                // reparenting because nothing is highlighted yet.
                spotlightObj.SetActive(false);
                containerObj.SetActive(false);
            }

            messageBackgroundObj.SetActive(false);
            guideMessageObj.SetActive(false);
            inputBlockObj.SetActive(false);
            upperInputBlockObj.SetActive(false);
            messageSkipObj.SetActive(false);
            // The spotlight is initialized only after its object is deactivated.
            spotlight.Initialize();
            // Every wait condition in this class funnels into this one delegate, so a step always
            // ends by dispatching a ProgressCall.
            waitClick = () => new ProgressCall().Dispatch();

            skipMessage = () =>
            {
                // Kill(true) completes the tween instead of stopping it, so the message snaps to
                // full scale and OnComplete hides the skip button; the spotlight is finished the
                // same way.
                messageTween.Kill(true);
                spotlight.Kill(true);
            };
            messageSkip.onClick.AddListener(skipMessage);
            debugButton.onClick.AddListener(OpenDebugButtonCall);
            FeatureMatrix.SetFeatureButtonState("Debug", debugButton.gameObject);
        }

        private void Update()
        {
            if (originalObject != null)
            {
                if (copiedObject != null)
                {
                    // Moves the highlighted original onto its clone each frame, so it follows the
                    // clone if the layout shifts it, for example when a parent scrolls.
                    updatePosition?.Invoke();
                }
            }

            // Nothing here clears waitActive, so waitClick runs on every frame the object is
            // active until ResetObjects nulls the field.
            if (waitActive != null && waitActive.activeSelf)
            {
                waitClick();
            }

            // A target that Find did not resolve leaves this null, and that means no wait.
            if (waitInactive != null)
            {
                if (!waitInactive.activeSelf)
                {
                    waitClick();
                }
            }

            // wait destroy
            if (isWaitForDelete && waitForDelete == null)
            {
                isWaitForDelete = false;
                waitClick();
            }
        }

        /// <summary>
        /// Highlights the target object by making it visible and disabling interaction with other objects.
        /// </summary>
        /// <param name="targetName">The name of the target object to highlight.</param>
        /// <param name="additionalTargetName">The name of an additional target object to highlight.</param>
        public void Highlight(string targetName, string additionalTargetName, string attentionTarget)
        {
            // Stored in fields because HighlightInternal reads them from there; attentionTarget is
            // passed straight through.
            targetObject = targetName;
            additionalTargetObject = additionalTargetName;
            HighlightInternal(attentionTarget);
        }

        /// <summary>
        /// Shows a message on the screen.
        /// </summary>
        /// <param name="message">The message to be displayed.</param>
        /// <param name="yPosition">The y-position of the message on the screen.</param>
        /// <param name="showBackground">Determines whether to show a background behind the message. Default is false.</param>
        /// <param name="additionalDelay">Additional delay in seconds before showing the message. Default is 0.</param>
        public void ShowMessage(string message, float yPosition, bool showBackground = false, float additionalDelay = 0f)
        {
            // The input block stops clicks reaching the UI behind the message.
            inputBlockObj.SetActive(true);
            guideMessageObj.SetActive(true);
            messageBackgroundObj.SetActive(showBackground);
            messageSkipObj.SetActive(true);

            FontManager.CheckDefaultFont(guideMessage).text = message;
            guideMessageRoot.localPosition = guideMessageRoot.localPosition.OverrideY(yPosition);
            // Starts collapsed on Y. The tween then grows it to full height over 0.2 seconds after
            // additionalDelay, for example 0.5 seconds of delay then 0.2 of growth.
            guideMessageRoot.localScale = new Vector3(1f, 0f, 1f);

            messageTween = guideMessageRoot.DOScaleY(1f, 0.2f).SetEase(Ease.OutQuad).SetDelay(additionalDelay);
            // The skip button exists only while the message is animating; finishing naturally or
            // through skipMessage hides it.
            messageTween.OnComplete(() => { messageSkipObj.SetActive(false); });
            SoundModule.PlaySoundGroup("UI_Tutorial_Guide");
        }

        public void WaitForTargetClick(string target)
        {
            var targetObj = GameObjectEx.Find(target);
            if (targetObj == null)
            {
                // When the object or its button is missing, only a log is written and no wait is
                // registered, so this call alone will not advance the step.
                Debug.Log("Object Not Found: " + SceneManager.GetActiveScene().name + " / " + target);
                return;
            }

            var targetButton = targetObj.GetComponentInChildren<Button>();
            if (targetButton == null)
            {
                Debug.Log("Object Does Not Have Button: " + SceneManager.GetActiveScene().name + " / " + target);
                return;
            }

            // Declared as null first so the lambda can refer to itself and unsubscribe, making the
            // wait fire once.
            UnityAction onClick = null;
            onClick = () =>
            {
                waitClick();
                targetButton.onClick.RemoveListener(onClick);
            };
            targetButton.onClick.AddListener(onClick);
        }

        public void WaitForClick(bool isWaitInputBlock)
        {
            // Disables the original's raycast targets so the upper block receives every click; any
            // click on that block advances the step.
            if (isWaitInputBlock)
            {
                if (originalObject != null)
                {
                    var raycastTargets = originalObject.GetComponentsInChildren<RaycastTarget>();
                    foreach (var raycastTarget in raycastTargets)
                    {
                        // Dictionary.Add throws on a repeated key, so this path relies on
                        // ResetObjects replacing the dictionary between steps.
                        raycastTargetOriginalStatus.Add(raycastTarget, raycastTarget.enabled);
                        raycastTarget.enabled = false;
                    }
                }

                upperInputBlockObj.SetActive(true);
                upperInputBlock.onClick.AddListener(waitClick);
                return;
            }

            inputBlockObj.SetActive(true);

            // Clears the clone's copied listeners so a click on the placeholder cannot repeat the
            // original's actions.
            if (copiedObject != null)
            {
                var copiedButtons = copiedObject.GetComponentsInChildren<Button>();
                foreach (var copiedButton in copiedButtons)
                {
                    copiedButton.onClick.RemoveAllListeners();
                }

                var copiedToggles = copiedObject.GetComponentsInChildren<Toggle>();
                foreach (var copiedToggle in copiedToggles)
                {
                    copiedToggle.onValueChanged.RemoveAllListeners();
                }
            }

            if (originalObject != null)
            {
                var originalButtons = originalObject.GetComponentsInChildren<Button>();
                foreach (var originalButton in originalButtons)
                {
                    // waitClick is appended, so a button keeps its normal behaviour and also
                    // advances. Toggles are wired only when the original has no buttons.
                    originalButton.onClick.AddListener(waitClick);
                }

                if (originalButtons.Any())
                {
                    return;
                }

                var originalToggles = originalObject.GetComponentsInChildren<Toggle>();
                var onValueChanged = new UnityAction<bool>(isOn =>
                {
                    // Only switching a toggle on advances; switching it off is ignored.
                    if (isOn) waitClick();
                });
                toggleWaitClick = onValueChanged;
                foreach (var originalToggle in originalToggles)
                {
                    originalToggle.onValueChanged.AddListener(onValueChanged);
                }

                if (originalToggles.Any())
                {
                    return;
                }
            }

            // Reached when nothing is highlighted or the original has neither buttons nor toggles;
            // a click on the input block then advances.
            inputBlock.onClick.AddListener(waitClick);
        }

        public void InputBlock(bool isBlock)
        {
            inputBlockObj.SetActive(isBlock);
        }

        public void WaitActive(string target)
        {
            // Resolves the target with SearchByPath, unlike the other wait methods, which use
            // Find.
            var obj = GameObjectEx.SearchByPath(target);
            waitActive = obj;
        }

        public void WaitInactive(string target, bool block)
        {
            var obj = GameObjectEx.Find(target);
            waitInactive = obj;
            // The block state is set together with the watch, so the player can be kept from
            // interacting while waiting.
            InputBlock(block);
        }

        public void WaitDestroy(string target)
        {
            // The flag is set before the lookup, so a target that is not found still counts as
            // deleted on the next Update.
            isWaitForDelete = true;
            waitForDelete = GameObjectEx.Find(target);
        }

        /// <summary>
        /// Resets the objects and restores the original state.
        /// </summary>
        /// <param name="preserveBlockActive">Flag to indicate whether to preserve the active state of the input block objects.</param>
        /// <returns>void</returns>
        public void ResetObjects(bool preserveBlockActive = false)
        {
            // Completing rather than stopping the tween also runs its OnComplete.
            messageTween.Kill(true);
            spotlight.QuickHide();

            spotlightObj.SetActive(false);
            containerObj.SetActive(false);
            messageBackgroundObj.SetActive(false);
            guideMessageObj.SetActive(false);
            // Never turns the input block on; it keeps it only if the caller asks and it is
            // already active.
            inputBlockObj.SetActive(preserveBlockActive && inputBlockObj.activeSelf);
            inputBlock.onClick.RemoveAllListeners();
            upperInputBlockObj.SetActive(false);
            upperInputBlock.onClick.RemoveAllListeners();

            waitActive = null;
            waitInactive = null;
            if (originalObject != null)
            {
                var stateSelector = originalObject.GetComponentsInChildren<UI.StateSelector.IStateSelector>();
                // Mirrors the AttentionOn set in HighlightInternal, but for every selector under
                // the original.
                foreach (var selector in stateSelector) selector.Set("AttentionOff");
                var buttons = originalObject.GetComponentsInChildren<Button>();
                foreach (var button in buttons)
                {
                    // Removal works because waitClick is the same delegate instance that
                    // WaitForClick added.
                    button.onClick.RemoveListener(waitClick);
                }

                if (toggleWaitClick != null)
                {
                    foreach (var toggle in originalObject.GetComponentsInChildren<Toggle>())
                    {
                        toggle.onValueChanged.RemoveListener(toggleWaitClick);
                    }

                    toggleWaitClick = null;
                }

                if (copiedObject != null)
                {
                    // Read before the clone is reparented below; the original takes back the
                    // clone's slot, keeping its world position.
                    var targetSiblingIndex = copiedObject.transform.GetSiblingIndex();
                    originalObject.transform.SetParent(copiedObject.transform.parent, true);
                    originalObject.transform.SetSiblingIndex(targetSiblingIndex);
                }

                foreach (var raycastStatus in raycastTargetOriginalStatus)
                {
                    raycastStatus.Key.enabled = raycastStatus.Value;
                }

                // A fresh dictionary lets the next WaitForClick(true) add the same targets again
                // without a duplicate-key error.
                raycastTargetOriginalStatus = new Dictionary<RaycastTarget, bool>();

                if (originalOverrideSorting != null)
                {
                    var canvas = originalObject.GetComponent<Canvas>();
                    if (canvas != null)
                    {
                        canvas.overrideSorting = originalOverrideSorting.Value;
                    }
                }

                originalOverrideSorting = null;
            }

            if (copiedObject != null)
            {
                // The clone leaves the scene layout and is disabled; the ClearChildren call below
                // then acts on the container's children.
                copiedObject.transform.SetParent(containerRoot);
                copiedObject.SetActive(false);
            }

            if (additionalOriginalObject != null && additionalCopiedObject != null)
            {
                var additionalTargetSiblingIndex = additionalCopiedObject.transform.GetSiblingIndex();

                // Same swap-back as for the main target; the additional clone is destroyed instead
                // of disabled.
                additionalOriginalObject.transform.SetParent(additionalCopiedObject.transform.parent, true);
                additionalOriginalObject.transform.SetSiblingIndex(additionalTargetSiblingIndex);
            }

            if (additionalCopiedObject != null)
            {
                additionalCopiedObject.transform.SetParent(containerRoot);
                Destroy(additionalCopiedObject);
            }

            containerRoot.ClearChildren();

            copiedObject = null;
            updatePosition = null;
            originalObject = null;
            additionalCopiedObject = null;
            additionalOriginalObject = null;
        }

        public bool IsPlaying()
        {
            // Counts as playing while any overlay piece is active; an input block kept by
            // WaitInactive or preserveBlockActive alone keeps this true.
            return messageBackgroundObj.activeSelf
                   || containerObj.activeSelf
                   || spotlightObj.activeSelf
                   || guideMessageObj.activeSelf
                   || upperInputBlockObj.activeSelf
                   || inputBlockObj.activeSelf;
        }

        public void SetSortingOrder(int order)
        {
            uiTutorialCanvas.sortingOrder = order;
        }

        public void HideDebugButton()
        {
            debugButton.SetActive(false);
        }

        /// <summary>
        /// Highlights a UI element for tutorial.
        /// If the target object is found, a copy of it is left in its original place and the original object is moved into the tutorial container,
        /// where the spotlight focuses on it.
        /// </summary>
        /// <param name="attentionTarget">Game Object on copied UI Object path.</param>
        private void HighlightInternal(string attentionTarget)
        {
            // With no target name nothing is highlighted and no wait is set.
            if (targetObject.IsNullOrEmpty())
            {
                return;
            }

            // Tries GameObjectEx.Find, then Unity's GameObject.Find, which searches only active
            // objects.
            var search = GameObjectEx.Find(targetObject);
            if (search == null)
            {
                search = GameObject.Find(targetObject);
                if (search == null)
                {
                    Debug.LogWarning("Object Not Found: " + SceneManager.GetActiveScene().name + " / " + targetObject);
                    // When the target is missing, a click anywhere on the upper block advances so
                    // the tutorial does not stall.
                    CannotFindObjectFallback();
                    return;
                }
            }

            if (!additionalTargetObject.IsNullOrEmpty())
            {
                var another = GameObjectEx.Find(additionalTargetObject);
                if (another != null)
                {
                    additionalOriginalObject = another;
                    var anotherTargetSiblingIndex = additionalOriginalObject.transform.GetSiblingIndex();
                    // The clone is built in the original's parent and placed at its sibling index,
                    // while the original moves into the container. The additional object gets no
                    // per-frame position updates.
                    var anotherObj = Instantiate(additionalOriginalObject,
                        additionalOriginalObject.transform.parent, true);
                    additionalOriginalObject.transform.SetParent(containerRoot);
                    anotherObj.transform.SetSiblingIndex(anotherTargetSiblingIndex);
                    additionalCopiedObject = anotherObj;
                }
            }

            originalObject = search;

            var canvas = originalObject.GetComponent<Canvas>();
            if (canvas != null)
            {
                // Turning off the override lets the moved object sort inside the tutorial canvas;
                // the old value is saved for ResetObjects.
                originalOverrideSorting = canvas.overrideSorting;
                canvas.overrideSorting = false;
            }

            spotlightObj.SetActive(true);
            // Blocks input while the spotlight moves in; the Focus callback turns it off again.
            inputBlockObj.SetActive(true);

            containerObj.SetActive(true);

            // Read before the original moves, so the clone fills the same slot in the layout.
            var targetSiblingIndex = originalObject.transform.GetSiblingIndex();
            var obj = Instantiate(originalObject, originalObject.transform.parent, true);
            originalObject.transform.SetParent(containerRoot);
            obj.transform.SetSiblingIndex(targetSiblingIndex);
            // Instantiate appends a clone suffix to the name; resetting it gives the placeholder
            // the original's name.
            obj.name = originalObject.name;

            UI.StateSelector.IStateSelector statusSelector;
            if (attentionTarget.IsNullOrEmpty())
            {
                // Passing false skips selectors on inactive children.
                statusSelector = originalObject.GetComponentInChildren<UI.StateSelector.IStateSelector>(false);
            }
            else
            {
                var attentionTransform = originalObject.transform.FindChildByPath(attentionTarget);
                statusSelector = attentionTransform.GetComponent<UI.StateSelector.IStateSelector>();
            }

            copiedObject = obj;
            // Once the spotlight reaches the target, the attention state is turned on and input is
            // unblocked so the player can use the object.
            spotlight.Focus(originalObject, 0.01f, () =>
            {
                if (statusSelector != null)
                {
                    statusSelector.Set("AttentionOn");
                }
                else
                {
                    Debug.Log("NO SELECTOR");
                }

                inputBlockObj.SetActive(false);
            });

            // Read by Update every frame while both the original and the clone are set.
            updatePosition = () =>
            {
                if (originalObject == null) return;
                originalObject.transform.position = copiedObject.transform.position;
            };
        }

        private void CannotFindObjectFallback()
        {
            WaitForClick(true);
        }

        private static void OpenDebugButtonCall()
        {
            // Opens the test menu modal, then dispatches a DebugButtonCall with IsOpen set.
            GameSystem.Dispatch(new UI.Modal.ModalModule.OpenTestMenu());
            var call = new DebugButtonCall();
            call.IsOpen = true;
            call.Dispatch();
        }
    }
}
