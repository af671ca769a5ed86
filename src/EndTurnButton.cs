/*
 * Drives the end-turn button's visibility and emphasis. Changing Interactable updates the Unity
 * button, clears and hides the timer, plays the controller's Show or Hide animation, and sounds an
 * alarm when the button becomes usable. OnEnable caches the button's StatusSelector, so
 * SetButtonEmphasis works only after the component has been enabled once.
 */
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class EndTurnButton : MonoBehaviour
{
    public Button Button => button;

    public bool Interactable
    {
        get { return interactable; }
        set
        {
            // Repeated sets with the same value do nothing, so the animation and alarm play only
            // on a real change.
            if (value != interactable)
            {
                interactable = value;
                button.interactable = value;
                timerText.CheckDefaultFont().text = string.Empty;
                timerAnimator.enabled = false;
                timerAnimator.SetActive(false);
                controllerAniamtor.Play(value == false ? "Hide" : "Show");
                
                if(interactable == true)
                {
                    SoundModule.PlaySoundGroup("Bf_Stage_AllOutAttack_alarm");
                }
            }
        }
    }

    private void Start()
    {
    }

    void OnEnable()
    {
        timerText.CheckDefaultFont().text = string.Empty;
        timerAnimator.enabled = false;
        timerAnimator.SetActive(false);
        buttonStatusSelector = button.GetComponent<StatusSelector>();
    }

    public void SetButtonEmphasis(bool emphasis)
    {
        // Emphasis turns on only if requested while the button is interactable; for example
        // SetButtonEmphasis(true) on a hidden button still selects "EmphasisEffect_Off".
        string name = emphasis && Interactable ? "EmphasisEffect_On" : "EmphasisEffect_Off";
        buttonStatusSelector.Set(name);
    }

    public void SetInputBlock(bool enable)
    {
        var rayCastTarget = this.gameObject.GetComponent<RaycastTarget>();
        rayCastTarget.enabled = enable;
    }

}
