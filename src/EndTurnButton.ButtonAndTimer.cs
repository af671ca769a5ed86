using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;

public partial class EndTurnButton
{
    [SerializeField] private Button button;
    /// <summary>
    /// Plays "Show"/"Hide" when the button turns on or off.
    /// </summary>
    [SerializeField] private Animator controllerAniamtor;
    /// <summary>
    /// The countdown shown near the end of the turn.
    /// </summary>
    [SerializeField] private Animator timerAnimator;
    [SerializeField] private Text timerText;

    private StatusSelector buttonStatusSelector;
    private bool interactable = true;
}
