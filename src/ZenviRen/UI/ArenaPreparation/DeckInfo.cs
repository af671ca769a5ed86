/*
 * Shows the deck cost as "cost/limit" and enables or disables the detail button from InitDeckCost.
 * Pressing that button dispatches ShowDeckDetailCall and plays a click sound.
 */
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.ArenaPreparation
{
    public partial class DeckInfo : MVUIPartBehaviour
    {
        [SerializeField] private Color costOverColor;
        public class InitDeckCost : MessageBase
        {
            public int DeckCost;
            public int ValidDeckCost;
            public bool EnabledDetailViewButton;
        }

        public class ShowDeckDetailCall : MessageBase
        {
        }

        [SceneObject("./Text_AverageNunber")]
        Text costText;

        [SceneObject("./Button_DeckDetailView")]
        Button deckDetailViewButton;

        protected override void Awake()
        {
            base.Awake();

            deckDetailViewButton.onClick.AddListener(ShowDeckDetail);
        }

        [Handler]
        void Handler(InitDeckCost msg)
        {
            string costColor;

            // Only a cost above the limit gets costOverColor. For example, 32 against 30 is
            // tinted, while 30 against 30 keeps the text's own color, so the tag then changes
            // nothing visible.
            if (msg.DeckCost > msg.ValidDeckCost)
                costColor = '#' + ColorUtility.ToHtmlStringRGBA(costOverColor);
            else
                costColor = '#' + ColorUtility.ToHtmlStringRGBA(costText.color);

            // Produces rich text such as "<color=#RRGGBBAA>32</color>/30", which colors just the
            // cost.
            FontManager.CheckDefaultFont(costText).text = string.Format("<color={0}>{1}</color>/{2}", costColor, msg.DeckCost, msg.ValidDeckCost);
            deckDetailViewButton.enabled = msg.EnabledDetailViewButton;
        }

        void ShowDeckDetail()
        {
            new ShowDeckDetailCall().Dispatch();
            SoundModule.PlayUISound(UISound.Click, deckDetailViewButton.gameObject);
        }
    }
}
