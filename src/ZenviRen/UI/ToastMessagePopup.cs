/*
 * Shows a toast text with a ribbon tween, waits a configurable delay, then tweens it out and
 * destroys itself. Show and Hide set the tween selector to a State name, and the completion
 * listener from Awake matches those same names. Finishing Show starts the wait; finishing Hide
 * deactivates and destroys the object and raises OnComplete.
 */
using System.Collections;
using ZenviRen.UI.StateSelector;
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class ToastMessagePopup : MVUIPartBehaviour
    {
        [SceneObject("./Ribbon")] private TweenSelector_V3 tweenSelector;

        [SceneObject("./Text_1")] private Text             text;
        
        /// <summary>
        /// Seconds the toast stays visible after the show tween completes, before Hide is called.
        /// </summary>
        [LabelText("등장하고 대기시간(초)")]
        [SerializeField] private float delay;

        private UnityEvent onComplete = new UnityEvent();
        public UnityEvent OnComplete => onComplete;

        protected override void Awake()
        {
            base.Awake();
            tweenSelector.OnComplete.AddListener(result =>
            {
                switch (result)
                {
                    case "Show" : Chore.Create(WaitForDelay).Execute(); break;

                    case "Hide":
                        gameObject.SetActive(false);
                        Destroy(gameObject);
                        // Unity destroys the object at the end of the frame, so these listeners
                        // still run after Destroy is called.
                        onComplete.Invoke();
                        break;
                }
            });
        }

        private IEnumerator WaitForDelay()
        {
            yield return WaitFor.Seconds(delay);
            Hide();
        }

        public void Show(string value)
        {
            tweenSelector.Set(State.Show.ToString());
            gameObject.SetActive(true);
            text.text = value;
        }

        public void Hide() { tweenSelector.Set(State.Hide.ToString()); }
        
        
        
        /// <summary>
        /// The names of these values must match the result strings compared in Awake.
        /// </summary>
        public enum State
        {
            Ready,
            Show,
            Hide,
        }
    }
}
