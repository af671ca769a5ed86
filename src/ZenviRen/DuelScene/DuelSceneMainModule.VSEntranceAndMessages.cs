/*
 * Builds and plays the pre-duel versus cutscene, the slot entrance timeline and a card pop-up for
 * ExlieAfterKnockOutMessage, and declares slot reset helpers plus nested message and query types.
 * InitVSEntrance creates a tinted overlay and the versus timeline, fills the timeline's named
 * children with each side's leader sprites, tier, names and description, then leaves it paused and
 * hidden. PlayVSEntrance runs InitVSEntrance lazily, shows and plays the timeline, then destroys
 * the overlay. The slot effect uses the same lazy init-then-play pattern, binding each child of
 * slotLayer to a timeline track and dispatching SlotEffectEnd when it completes. The debug menu
 * button is hidden during InitVSEntrance and turned back on when the versus timeline completes.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using UnityEngine.EventSystems;
using Melvezo;
using EvtaRel;
using EvtaRel.Duel.Action;
using ZenviRen.Data;
using ZenviRen.Localization;
using EvtaRel.Data;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;
using System.Runtime.CompilerServices;
using ZenviRen.UI;
using ZenviRen.PVPEntranceScene;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public partial class DuelSceneMainModule: Module
    {
        #region vs entrance
        /// <summary>
        /// Each child of this layer is bound to its own slot timeline track; the layer stays hidden
        /// from InitSlotEnterEffects until PlaySlotEnterEffects shows it.
        /// </summary>
        [SceneObject("Battlefield/SlotLayer")]
        Transform slotLayer;
        /// <summary>
        /// Created in InitVSEntrance and destroyed by the first PlayVSEntrance; after Destroy,
        /// Unity's overloaded null check makes later plays skip it.
        /// </summary>
        GameObject overlayGo;
        /// <summary>
        /// Non-null once InitVSEntrance has run, which PlayVSEntrance checks so the timeline is
        /// built only once.
        /// </summary>
        PlayableDirectorHelper vsEntranceDirectorHelper;
        /// <summary>
        /// Non-null once InitSlotEnterEffects has run; PlaySlotEnterEffects checks it to build the
        /// slot timeline only once.
        /// </summary>
        PlayableDirectorHelper slotEffectDirectorHelper;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitVSEntrance()
        {
            var debugMenu = GameSystem.FindModule<ZenviRen.DebugMenu.DebugMenuController>();
            // The button stays hidden for the whole cutscene; the completion callback added in
            // PlayVSEntrance turns it back on.
            debugMenu.SetButtonActive(false);

            GameObject overlayResource = IxmeZa.BundleResources.Load<GameObject>("Prefabs/Cutscene/CanvasOverlay");
            overlayGo = UnityEngine.Object.Instantiate(overlayResource, frontLayersTransform);
            var overlayImage = overlayGo.GetComponent<Image>();
            Color overlayColor;
            ColorUtility.TryParseHtmlString("#16252D", out overlayColor);
            // The overlay is tinted with a fixed colour and drawn with a multiply material loaded
            // from the bundle.
            overlayImage.color = overlayColor;
            overlayImage.material = IxmeZa.BundleResources.Load<Material>("Materials/UI_Multiply");
            // The timeline is paused and hidden at the end of this method, so nothing shows until
            // PlayVSEntrance.
            vsEntranceDirectorHelper = DirectorTool.PlayOnce("Prefabs/Cutscene/PVPEntrance/Fx_VSEntrance", frontLayersTransform, null, null, true);

            //데이터 채워넣기
            //my
            GameObject vsEntranceDirectorObject = vsEntranceDirectorHelper.gameObject;
            // Both text roots contain children named TitleText and TitleBG, so each side is
            // searched under its own root rather than the whole timeline object.
            GameObject vsMyTextGo = vsEntranceDirectorObject.FindChildByName("MyText");
            var vsMyLeaderName = (Text)vsMyTextGo.FindChildByName(typeof(Text), "MyLeaderName");
            var vsMyLeaderDescription = (Text)vsMyTextGo.FindChildByName(typeof(Text), "MyLeaderDescription");
            var vsMyTier =
                (Tier)vsMyTextGo.FindChildByName(typeof(Tier), "VS_MyTier");
            var vsMyTitleText = (Text)vsMyTextGo.FindChildByName(typeof(Text), "TitleText");
            var vsMyTitleBgGo = vsMyTextGo.FindChildByName("TitleBG");

            var vsMyLeaderImage_Back = (Image)vsEntranceDirectorObject.FindChildByName(typeof(Image), "MyLeaderImage_Back");
            var vsMyLeaderImage_1st = (Image)vsEntranceDirectorObject.FindChildByName(typeof(Image), "MyLeaderImage_1st");
            var vsMyLeaderImage_2nd = (Image)vsEntranceDirectorObject.FindChildByName(typeof(Image), "MyLeaderImage_2nd");
            Image vsMyLeaderImage_Scale_A = (Image)vsEntranceDirectorObject.FindChildByName(typeof(Image), "MyLeaderImage_Scale_A");


            //opponent
            GameObject vsOppTextGo = vsEntranceDirectorObject.FindChildByName("OppText");
            var vsOppoLeaderName = (Text)vsOppTextGo.FindChildByName(typeof(Text), "OppoLeaderName");
            var vsOppoLeaderDescription = (Text)vsOppTextGo.FindChildByName(typeof(Text), "OppoLeaderDescription");
            var vsOppTier =
                (Tier)vsOppTextGo.FindChildByName(typeof(Tier), "VS_OpponentTier");
            var vsOppoTitleText = (Text)vsOppTextGo.FindChildByName(typeof(Text), "TitleText");
            var vsOppoTitleBgGo = vsOppTextGo.FindChildByName("TitleBG");

            var vsOppLeaderImageBack = (Image)vsEntranceDirectorObject.FindChildByName(typeof(Image), "OppoLeaderImage_Back");
            var vsOppLeaderImage1st = (Image)vsEntranceDirectorObject.FindChildByName(typeof(Image), "OppoLeaderImage_1st");
            var vsOppLeaderImage2nd = (Image)vsEntranceDirectorObject.FindChildByName(typeof(Image), "OppoLeaderImage_2nd");
            var vsOppLeaderImageScaleA = (Image)vsEntranceDirectorObject.FindChildByName(typeof(Image), "OppoLeaderImage_Scale_A");




            // All four layered leader images on a side get the same sprite, the leader figure
            // already shown on the battlefield.
            var vsMyFigureImage = Battlefield.MyLeader.FigureImage.sprite;
            vsMyLeaderImage_Back.sprite = vsMyFigureImage;
            vsMyLeaderImage_1st.sprite = vsMyFigureImage;
            vsMyLeaderImage_2nd.sprite = vsMyFigureImage;
            vsMyLeaderImage_Scale_A.sprite = vsMyFigureImage;

            var vsOppFigureImage = Battlefield.OpponentLeader.FigureImage.sprite;
            vsOppLeaderImageBack.sprite = vsOppFigureImage;
            vsOppLeaderImage1st.sprite = vsOppFigureImage;
            vsOppLeaderImage2nd.sprite = vsOppFigureImage;
            vsOppLeaderImageScaleA.sprite = vsOppFigureImage;

            //rank part
            if (DuelSceneParameter is ChallengeDuelSceneParameter _parameter)
            {
                // Only challenge duels carry tier and score data; for every other parameter type
                // both tier widgets are hidden.
                vsMyTier.InitializeChallenge(_parameter.MyTierInfo.Tier, _parameter.MyTierInfo.Score);
                vsOppTier.InitializeChallenge(_parameter.OppTierInfo.Tier, _parameter.OppTierInfo.Score);
            }
            else
            {
                vsMyTier.SetActive(false);
                vsOppTier.SetActive(false);
            }

            //initialize details
            //my leader part
            MatchDescription(vsMyLeaderDescription, Battlefield.MyLeader.Name, Battlefield.MyLeader.Desc);

            // Here the glow texture is set on the particles' existing material, while the opponent
            // side below first makes its own copy.
            var vsParticles = (UiParticles.UiParticles)vsMyLeaderImage_1st.gameObject.FindChildByName(typeof(UiParticles.UiParticles), "My_BodyGlow");
            vsParticles.material.SetTexture("_MainTex", Battlefield.MyLeader.FigureImage.mainTexture);
            //상단 텍스트
            MatchNames(vsMyLeaderName, vsMyTitleText, Battlefield.MyLeader.Name,
                DuelSceneParameter.MyName);
            // MatchNames may hide the title text, and the title background follows its active
            // state.
            vsMyTitleBgGo.SetActive(vsMyTitleText.gameObject.activeSelf);

            //opponent leader part
            MatchDescription(vsOppoLeaderDescription, Battlefield.OpponentLeader.Name, Battlefield.OpponentLeader.Desc);
            UiParticles.UiParticles newVsParticles = (UiParticles.UiParticles)vsOppLeaderImage1st.gameObject.FindChildByName(typeof(UiParticles.UiParticles), "Opp_BodyGlow");
            // Copying first means the opponent texture goes onto a new Material owned by these
            // particles, not onto the one they started with.
            var oppParticleMaterial = new Material(newVsParticles.material);
            oppParticleMaterial.SetTexture("_MainTex", Battlefield.OpponentLeader.FigureImage.mainTexture);
            newVsParticles.material = oppParticleMaterial;
            //상단 텍스트
            MatchNames(vsOppoLeaderName, vsOppoTitleText, Battlefield.OpponentLeader.Name,
                DuelSceneParameter.OpponentName);
            vsOppoTitleBgGo.SetActive(vsOppoTitleText.gameObject.activeSelf);

            // Paused and deactivated right after set-up, so the timeline stays off screen until
            // PlayVSEntrance reactivates it.
            vsEntranceDirectorHelper.Pause();
            vsEntranceDirectorHelper.gameObject.SetActive(false);

            // The timeline calls this action by name. The voice's delayed resume is kept in
            // voiceTracker so that the later "Pause" action can act on the same voice.
            vsEntranceDirectorHelper.ActionPool["StartLeaderVoice"] = time => PlayEntranceVoice(time);
            // This does nothing if "StartLeaderVoice" has not fired yet (voiceTracker is null).
            vsEntranceDirectorHelper.ActionPool["Pause"] = time => PauseEntranceVoice(time);

            var todayWin =
                (Text) vsEntranceDirectorObject.FindChildByName(typeof(Text), "TodayWin");
            // The TodayWin text is always hidden in this cutscene.
            todayWin.SetActive(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void PlayVSEntrance()
        {
            // First call builds everything; later calls reuse the same timeline.
            if (vsEntranceDirectorHelper == null)
            {
                InitVSEntrance();
            }
            vsEntranceDirectorHelper.gameObject.SetActive(true);
            vsEntranceDirectorHelper.Reset();
            vsEntranceDirectorHelper.Play();
            vsEntranceDirectorHelper.AddOnComplete(
                () =>
                {
                    var debug = GameSystem.FindModule<ZenviRen.DebugMenu.DebugMenuController>();
                    debug.SetButtonActive(true);
                });

            // The overlay goes away as soon as the timeline starts, not when it completes.
            if (overlayGo != null)
            {
                overlayGo.SetActive(false);
                UnityEngine.Object.Destroy(overlayGo);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void MatchNames(Text leaderText, Text titleText, string leaderName, string userName)
        {
            // A player-character leader with a non-empty user name shows the user name as the
            // leader label and hides the title. Every other case, including a player-character
            // leader with an empty user name, shows the localized alias of the leader's card and
            // puts the user name in the title, or hides the title if the name is empty.
            if (LeaderDataRepository.IsPlayerCharacterName(leaderName))
            {
                if (!userName.IsNullOrEmpty())
                {
                    // CheckDefaultFont returns the Text, so the assignment goes to the label it
                    // was given.
                    FontManager.CheckDefaultFont(leaderText).text = userName;
                    titleText.gameObject.SetActive(false);
                    return;
                }
            }

            // Alias key를 Text Localization 에서 찾아서 가져와서 입힘
            string key = CardDataRepository.GetCardData(leaderName).currentAliasKey;
            // The alias key comes from the card data looked up by the leader name.
            string text = LocalizationDataRepository.TranslateText(key);
            FontManager.CheckDefaultFont(leaderText).text = text;

            if (userName.IsNullOrEmpty())
            {
                titleText.gameObject.SetActive(false);
                return;
            }

            FontManager.CheckDefaultFont(titleText).text = userName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void MatchDescription(Text descriptionText, string leaderName, string leaderDesc)
        {
            // A description supplied with the leader wins; only when it is null or empty is one
            // built from leader data.
            if (!leaderDesc.IsNullOrEmpty())
            {
                FontManager.CheckDefaultFont(descriptionText).text = leaderDesc;
                return;
            }
            
            // An unknown leader leaves the description text as it was.
            var leader = LeaderDataRepository.Find(leaderName);
            if (leader == null)
                return;

            // A missing translation becomes an empty template, which formats to an empty string.
            string descTemplate = LocalizationDataRepository.TranslateText(leader.DescKey) ?? string.Empty;
            string[] triggerValues = LeaderDataRepository.GetLeaderTriggerValue(leader.Name).ToArray();
            // The string[] is passed as the params object[], so each trigger value fills a
            // placeholder in order: template "Deal {0} to {1}" with ["2","3"] gives "Deal 2 to 3".
            // A placeholder index past the array's end throws FormatException.
            string text = string.Format(descTemplate, triggerValues);

            FontManager.CheckDefaultFont(descriptionText).text = text;
        }
        #endregion

        #region slot enter effects
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitSlotEnterEffects()
        {
            {
                GameObject effectGo = IxmeZa.BundleResources.Load<GameObject>("Prefabs/Cutscene/PVPEntrance/Fx_Duel_Slot");
                // Instantiated with no parent, so it sits at the scene root rather than under the
                // front layers.
                GameObject instance = UnityEngine.Object.Instantiate(effectGo);
                slotEffectDirectorHelper = instance.GetOrAddComponent<PlayableDirectorHelper>();

                int slotCountPerPlayer = slotLayer.transform.childCount;
                for (int i = 0; i<slotCountPerPlayer; i++)
                {
                    {
                        Transform objTransform = slotLayer.transform.GetChild(i);
                        // Bindings start at index 1: child i goes to binding i+1, so three slots
                        // use bindings 1, 2 and 3 and binding 0 is left as it is.
                        slotEffectDirectorHelper.SetGenericBinding(i + 1, objTransform.gameObject);
                    }
                }

                // Hidden until PlaySlotEnterEffects shows the layer just before the timeline
                // plays.
                slotLayer.SetActive(false);
                slotEffectDirectorHelper.SetOnComplete(
                    () =>
                    {
                        // Completion is reported only through this message; nothing else here
                        // marks the slot effect as done.
                        new ZenviRen.PVPEntranceScene.EntranceMessage.SlotEffectEnd().Dispatch();
                    }
                    );
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void PlaySlotEnterEffects()
        {
            if (slotEffectDirectorHelper == null)
            {
                this.InitSlotEnterEffects();
            }
            // The layer is shown before Play so the bound slot objects are active while the
            // timeline animates them.
            slotLayer.SetActive(true);
            slotEffectDirectorHelper.Play();
        }
        #endregion

        #region exlie effect

        /// <summary>
        /// Spawns a detail card view for msg.CardDesc in front of the camera, fades it in, holds it
        /// and destroys it, all as one sequence handed to Presentation.Holder.
        /// </summary>
        [Melvezo.Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnHandle(ExlieAfterKnockOutMessage msg)
        {
            //effect start
            {
                CardView newsCard = IxmeZa.BundleResources.Load<CardView>("Prefabs/UI/Card/CARD_Detail");
                var cardView = UnityEngine.Object.Instantiate(newsCard, FrontLayersTransform);
                var cardDesc = msg.CardDesc;
                var cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(cardDesc);
                cardView.Set(cardData, cardDesc.Level);
                var mvUI = cardView.transform.FindChildByPath<MVUIAssistant>("HitBox");
                UnityEngine.Object.Destroy(mvUI);
                RectTransform cardViewRect = cardView.GetComponent<RectTransform>();
                // The card's world height drives both its distance from the camera and its upward
                // offset.
                float targetHeight = cardViewRect.GetWorldSize().y;

                //calc distance from camera & place at correct position
                float angle = gameCamera.fieldOfView * 0.5f;
                // At distance = h / tan(FOV/2), half the visible height equals h, so the card
                // fills about half the view vertically. With h = 2 and FOV 60, tan 30° is about
                // 0.577 and distance is about 3.46.
                float distance = (targetHeight / Mathf.Tan(Mathf.Deg2Rad * angle));
                // The card is pushed up by an eighth of its height; with h = 2 that is 0.25 along
                // the camera's up vector.
                cardViewRect.position = gameCamera.transform.position + gameCamera.transform.forward * distance
                    + gameCamera.transform.up * targetHeight / 8.0f;

                //play animation
                CanvasGroup canvGroup = cardViewRect.GetOrAddComponent<CanvasGroup>();
                // Starting at zero keeps the card invisible until the fade-in tween runs.
                canvGroup.alpha = 0.0f;

                // Fades alpha from 0 to 1 over CardAppearDuration, then the sequence holds for
                // CardHoldDuration.
                Tweener alphaTween = DOTweenEx.ToFloat(0.0f, 1.0f, msg.CardAppearDuration, x => canvGroup.alpha = x);

                Sequence effectSq = DOTween.Sequence();
                effectSq.Append(alphaTween);
                effectSq.AppendIntervalFix(msg.CardHoldDuration);
                // Destroying inside the sequence ties the card's lifetime to the end of the hold.
                effectSq.AppendCallbackFix(() =>
                {
                    //destroy
                    UnityEngine.Object.Destroy(cardView.gameObject);
                });

                // The sequence is handed to the presentation holder instead of being played
                // directly here.
                Presentation.Holder.Add(effectSq);
            }
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ResetMoveRecommendationState(Slot slot)
        {
            // Only empty slots lose the MoveTarget glow; occupied slots keep theirs.
            if (slot.Character == null)
                slot.SetGlowState(Slot.GlowState.MoveTarget, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ResetAttackRecommendationState(Slot slot)
        {
            // Only occupied slots lose the AttackTarget glow; empty slots keep theirs.
            if (slot.Character != null)
                slot.SetGlowState(Slot.GlowState.AttackTarget, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void TurnOffOutline()
        {
            PlayOutlineGlow playOutlineMsg = new PlayOutlineGlow();
            playOutlineMsg.Dispatch(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ResetCharacter(int index, Character character)
        {
            character.TurnOffSelectedGlow();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void InitializeSlotRecommendationState(Slot slot)
        {
            // Clears the glow, the recommendation state and the recommended damage, which is set
            // to zero.
            slot.SetGlowState(Slot.GlowState.NoGlow, false);
            slot.SetRecommendationState(Slot.RecommendationState.NoRecommendation);
            slot.SetRecomendDamage(0);
        }

        public class GetEffectRangeQuery : Melvezo.QueryBase
        {
            /// <summary>
            /// MainTarget and CardDesc have no QueryReply tag; the two lists below are tagged
            /// QueryReply.
            /// </summary>
            public EvtaRel.SlotEnum MainTarget;
            public EvtaRel.CardDesc CardDesc;
            [Melvezo.QueryReply] public System.Collections.Generic.List<Slot> EffectRange;
            [Melvezo.QueryReply] public System.Collections.Generic.List<Slot> NoEffectRange;
        }

        public class GetValidSlotQuery : Melvezo.QueryBase
        {
            /// <summary>
            /// CardID has no QueryReply tag; ValidSlots and InvalidSlots below are tagged
            /// QueryReply.
            /// </summary>
            public int CardID;
            [Melvezo.QueryReply] public System.Collections.Generic.List<Slot> ValidSlots;
            [Melvezo.QueryReply] public System.Collections.Generic.List<Slot> InvalidSlots;
        }

        public class SweepDoneMessage : ZenviRen.Presentation.PresentationMessageBase
        {
            public PlayerNo PlayerNo;
        }

        public class SetInputBlockMessage : ZenviRen.Presentation.PresentationMessageBase
        {
            /// <summary>
            /// Defaults to true, so a new message carries true unless the sender sets it to false.
            /// </summary>
            public bool InputBlock = true;
        }

        public class AddActionMessage : Melvezo.MessageBase
        {
            public EvtaRel.Duel.Action.DuelActionBase Action;
        }

        public class UpdateAfterUseCardMessage : ZenviRen.Presentation.PresentationMessageBase
        {
            public PlayerNo PlayerNo;
        }

        public class UpdateMoveRecommendationMessage : Melvezo.MessageBase
        {
            /// <summary>
            /// Defaults to 0 when the sender does not set a card id.
            /// </summary>
            public int CardId = 0;
        }
    }
}
