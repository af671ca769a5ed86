/*
 * Builds a labelled, coloured button from the "Prefabs/UI/TestMenuButton" prefab, whose handler is
 * either a plain Action or a function returning a coroutine. The static CreateButtonObject methods
 * construct an item and return only its GameObject. A click passes OnButtonClicked to
 * Chore.Execute, and the button stays disabled from the start of the handler until it finishes.
 */
using System;
using System.Collections;
using ZenviRen.Sound;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal.TestMenu
{
    public partial class TestMenuItem
    {
        public GameObject GameObject { get; private set; }
        private Color ButtonColor;
        protected string Name;
        protected Action OnClicked;
        protected Func<IEnumerator> OnClickedAsync;
        
        /// <summary>
        /// Leaves GameObject null; a caller must set Name, ButtonColor and a handler and then call
        /// Initialize.
        /// </summary>
        protected TestMenuItem() {}

        protected TestMenuItem(string name, Color buttonColor, Action onClicked)
        {
            Name = name;
            ButtonColor = buttonColor;
            OnClicked = onClicked;

            Initialize();
        }

        protected TestMenuItem(string name, Color buttonColor, Func<IEnumerator> onClickedAsync)
        {
            Name = name;
            ButtonColor = buttonColor;
            OnClickedAsync = onClickedAsync;

            Initialize();
        }

        /// <summary>
        /// Reads Name and ButtonColor, so they must be set first; the prefab needs an Image and a
        /// Button on its root and a Text below it.
        /// </summary>
        protected void Initialize()
        {
            var prefab = BundleResources.Load<GameObject>("Prefabs/UI/TestMenuButton");
            
            GameObject = UnityEngine.Object.Instantiate(prefab);
            var buttonBackImage = GameObject.GetComponent<Image>();
            var buttonComponent = GameObject.GetComponent<Button>();
            var buttonText = GameObject.GetComponentInChildren<Text>();
            
            buttonBackImage.color = ButtonColor;
            buttonComponent.onClick.AddListener(() => { Chore.Execute(OnButtonClicked); });
            buttonText.text = Name;
        }

        public static GameObject CreateButtonObject(string name, Color buttonColor, Action onClicked) 
            => new TestMenuItem(name, buttonColor, onClicked).GameObject;

        public static GameObject CreateButtonObject(string name, Color buttonColor, Func<IEnumerator> onClickedAsync)
            => new TestMenuItem(name, buttonColor, onClickedAsync).GameObject;

        private IEnumerator OnButtonClicked()
        {
            SoundModule.PlayUISound(UISound.Click);

            // Disabling stops repeated clicks from starting the handler again while it runs.
            GameObject.GetComponent<Button>().enabled = false;

            // When both handlers are set, the Action runs first.
            if(OnClicked != null)
                OnClicked();

            // Invokes the delegate and yields the routine it returns.
            if (OnClickedAsync != null)
                yield return OnClickedAsync();

            // With an async handler, this runs only after its routine has finished.
            GameObject.GetComponent<Button>().enabled = true;
        }
    }
}
