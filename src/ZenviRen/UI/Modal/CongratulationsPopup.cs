/*
 * Shows a congratulation popup in either the medal layout or the text layout, chosen in
 * Initialize. Awake wires the reward button to play a confirm sound and close quickly. Initialize
 * sets the button label, may add the caller's callback, fills the layout's texts with the tier
 * string and plays a timeline asset. For the medal layout, the tier is looked up in a static table
 * to pick one of the challengeTier assets and a color name, falling back to the first asset. The
 * glow effect then gets a material copy that carries the medal icon's texture.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;

using Melvezo;
using ZenviRen.UI.StateSelector;
using ZenviRen.Presentation;
using ZenviRen.Localization;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;

namespace ZenviRen.UI.Modal
{
    public class CongratulationsPopup : BasePopup
    {
        public enum CongraturationType
        {
            Medal,
            Text,
        }

        /// <summary>
        /// Maps tier names to an index from 0 to 4 into challengeTier. It is built once, on the
        /// first medal call with a non-null tier, and every popup shares it after that.
        /// </summary>
        private static Dictionary<string, int> tierColorDic;

        /// <summary>
        /// Timelines for each tier group, read at indices 0 to 4, so every known tier needs at
        /// least five entries; index 0 is also the fallback.
        /// </summary>
        [SerializeField]
        private List<PlayableAsset> challengeTier = new List<PlayableAsset>();

        [SceneObject("./")]
        private StateSelector_V3 typeSelector;

        [SceneObject("./")]
        private PlayableDirector playableDirector;

        [SceneObject("./Button_GetRewards")]
        private Button rewardButton;

        [SceneObject("./Button_GetRewards/Text")]
        private Text rewardButtonText;

        [SceneObject("./TextTypeGroup/DescriptionText")]
        private Text t_DescText;

        [SceneObject("./TextTypeGroup/ArenaText")]
        private Text t_ArenaText;

        [SceneObject("./MedalTypeGroup/DescriptionText")]
        private Text m_DescText;

        [SceneObject("./MedalTypeGroup/Fx_MedalGlow")]
        private Renderer m_Fx_MedalGlow;

        [SceneObject("./MedalTypeGroup/Medal/Medal_V2")]
        private StateSelector_V3 m_MedalSelector;

        [SceneObject("./MedalTypeGroup/Medal/Medal_V2/Icon")]
        private Image m_Icon;

        /// <summary>
        /// Timeline played for the text layout, whatever the tier.
        /// </summary>
        [SerializeField]
        private PlayableAsset arenaTier;

        protected override void Awake()
        {
            base.Awake();

            // Every click plays the confirm sound and closes the popup, whether or not Initialize
            // supplied a reward callback.
            rewardButton.onClick.AddListener(() =>
            {
                Sound.SoundModule.PlayUISound(Sound.UISound.Confirm, gameObject);
                Debug.Log("click");
                QuickClose();
            });
        }

        public void Initialize(CongraturationType type, string tier, Action onClickReward = null)
        {
            // With a callback, the button reads as a reward receive button, and the callback is
            // added after the close listener from Awake, so it runs on the same click.
            if (onClickReward != null)
            {
                rewardButtonText.SetTextTranslator("Text/Button/RewardReceive");
                rewardButton.onClick.AddListener(() =>
                {
                    onClickReward();
                });
            }
            else
            {
                rewardButtonText.SetTextTranslator("Text/Button/Confirm");
            }

            PlayableAsset asset = null;
            string colorName = null;

            switch (type)
            {
                case CongraturationType.Medal:
                    asset = null;
                    // Example: "Silver2" maps to index 1, giving challengeTier[1] and the color
                    // "Silver"; "Top10" maps to 4, giving challengeTier[4] and "Gold". A null
                    // tier, or a name not in the table such as "Top2", uses challengeTier[0] with
                    // an empty color name.
                    if (tier != null)
                    {
                        if (tierColorDic == null)
                        {
                            // A capacity of 20 matches the twenty names added below: five groups
                            // of four.
                            tierColorDic = new Dictionary<string, int>(20);
                            tierColorDic.Add("Bronze", 0);
                            tierColorDic.Add("Bronze1", 0);
                            tierColorDic.Add("Bronze2", 0);
                            tierColorDic.Add("Bronze3", 0);
                            tierColorDic.Add("Silver", 1);
                            tierColorDic.Add("Silver1", 1);
                            tierColorDic.Add("Silver2", 1);
                            tierColorDic.Add("Silver3", 1);
                            tierColorDic.Add("Gold", 2);
                            tierColorDic.Add("Gold1", 2);
                            tierColorDic.Add("Gold2", 2);
                            tierColorDic.Add("Gold3", 2);
                            tierColorDic.Add("Platinum", 3);
                            tierColorDic.Add("Platinum1", 3);
                            tierColorDic.Add("Platinum2", 3);
                            tierColorDic.Add("Platinum3", 3);
                            tierColorDic.Add("Top", 4);
                            tierColorDic.Add("Top1", 4);
                            tierColorDic.Add("Top3", 4);
                            tierColorDic.Add("Top10", 4);
                        }
                        if (tierColorDic.TryGetValue(tier, out int index))
                        {
                            switch (index)
                            {
                                case 0:
                                    asset = challengeTier[0];
                                    colorName = "Gold";
                                    break;
                                case 1:
                                    asset = challengeTier[1];
                                    colorName = "Silver";
                                    break;
                                case 2:
                                    asset = challengeTier[2];
                                    colorName = "Gold";
                                    break;
                                case 3:
                                    asset = challengeTier[3];
                                    colorName = "Silver";
                                    break;
                                case 4:
                                    asset = challengeTier[4];
                                    colorName = "Gold";
                                    break;
                                default:
                                    asset = challengeTier[0];
                                    colorName = string.Empty;
                                    break;
                            }
                        }
                        else
                        {
                            asset = challengeTier[0];
                            colorName = string.Empty;
                        }
                    }
                    else
                    {
                        asset = challengeTier[0];
                        colorName = string.Empty;
                    }
                    typeSelector.Set("MedalType");
                    // The medal selector receives the raw tier string, even when it is null or not
                    // in the table.
                    m_MedalSelector.Set(tier);
                    // The text's current content acts as the format string, and the tier fills its
                    // {0} placeholder.
                    m_DescText.CheckDefaultFont().text = string.Format(KoreanFormatter.CurrentInfo, m_DescText.text, tier);

                    // A copy of the glow's material takes the texture of whatever sprite the icon
                    // holds after the medal selector was set, and the copy is assigned back to the
                    // renderer.
                    var glowMaterial = new Material(m_Fx_MedalGlow.material);
                    glowMaterial.mainTexture = m_Icon.sprite.texture;
                    m_Fx_MedalGlow.material = glowMaterial;

                    playableDirector.Play(asset);
                    ColorSelector.Set(gameObject, colorName);
                    break;
                case CongraturationType.Text:
                    // The text layout formats both texts the same way, with the tier as argument;
                    // a null tier formats as an empty string.
                    typeSelector.Set("TextType");
                    t_ArenaText.CheckDefaultFont().text = string.Format(KoreanFormatter.CurrentInfo, t_ArenaText.text, tier);
                    t_DescText.CheckDefaultFont().text = string.Format(KoreanFormatter.CurrentInfo, t_DescText.text, tier);
                    playableDirector.Play(arenaTier);
                    // The text layout always plays the arena timeline and uses the Gold color.
                    ColorSelector.Set(gameObject, "Gold");
                    break;
            }
        }
    }
}
