/*
 * Detailed leader card view. After the base card fill it looks up the leader record by card name
 * and shows the translated alias name. It builds the description from the leader's description
 * key, with the trigger values as format parameters, or clears it when the key has no translation.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using EvtaRel.Data;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public class CardViewLeaderDetailLayout : CardViewLayout
    {
        [SceneObject("./NameText")] private Text characterNameText = null;
        [SceneObject("./DescriptionText")] private Text descriptionText = null;

        public override CardViewType ViewType
        {
            get { return CardViewType.Leader; }
        }

        protected override void OnInitialize()
        {
            this.SceneObject("Character", out CharacterImage);
            this.SceneObject("Character", out CharacterResize);
            this.SceneObject("Background", out BackgroundImage);
            this.SceneObject("Background", out BackgroundResize);
            this.SceneObject("Glow", out GlowImage);
        }

        public override void Set(CardData data,
            int level = 1,
            int aIPenaltyAddStatRatioAIPenalty = 0)
        {
            base.Set(data, level);

            LeaderData leaderData = LeaderDataRepository.Find(data.name);
            SetTranslate(characterNameText, data.currentAliasKey);
            // The text stays disabled while it is rebuilt and is re-enabled at the end of both
            // branches.
            descriptionText.enabled = false;
            if (LocalizationDataRepository.Contains(leaderData.DescKey))
            {
                string[] para = LeaderDataRepository.
                                GetLeaderTriggerValue(data.name).ToArray();
                SetTranslate(descriptionText, leaderData.DescKey, para);

                // Cards whose trigger is not implemented get a marker appended after translation.
                if (!TriggerDataRepository.IsImplemented(data.name))
                {
                    descriptionText.text += " (미구현)";
                }
            }
            else
            {
                // Any previous description is cleared before translating with an empty key, so
                // text from an earlier card does not remain.
                FontManager.CheckDefaultFont(descriptionText).text
                    = string.Empty;
                SetTranslate(descriptionText, string.Empty, null);
            }
            descriptionText.enabled = true;
        }
    }
}
