/*
 * Shows a modal popup comparing the local leader and the opponent leader, each with portrait, name
 * and description. Show fills both sides from the leader, card and localization repositories,
 * switches the state selector to "Show" and pushes the popup onto the modal stack. Closing runs
 * through Close, which waits out a short tween before hiding the root, popping the popup and
 * answering any close request it was holding. The handler stores that request so its sender gets
 * no reply until the close animation has finished.
 */
using ZenviRen.Data;
using DG.Tweening;
using System;
using ZenviRen.AssetBundle;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;


namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    /// <summary>
    /// Popup module; Init must run at registration so both portrait images get their own masked
    /// materials before Show is ever called.
    /// </summary>
    internal class LeaderInfoPopupModule : Module, IPopup
    {
        [SceneObject("LeaderInfoPopup")]
        private GameObject contentRoot;

        [SceneObject("LeaderInfoPopup/LeaderInfo")]
        private ZenviRen.UI.StateSelector.StateSelector_V3 contentStatus;

        [SceneObject("LeaderInfoPopup/MyLeaderImage")]
        private Image myLeaderImage;

        [SceneObject("LeaderInfoPopup/MyLeaderName")]
        private Text myLeaderNameText;

        [SceneObject("LeaderInfoPopup/MyLeaderDescription")]
        private Text myLeaderDescriptionText;

        [SceneObject("LeaderInfoPopup/OppoLeaderImage")]
        private Image oppoLeaderImage;

        [SceneObject("LeaderInfoPopup/OppoLeaderName")]
        private Text oppoLeaderNameText;

        [SceneObject("LeaderInfoPopup/OppoLeaderDescription")]
        private Text oppoLeaderDescriptionText;

        /// <summary>
        /// The modal stack works with this root object, the same one Show activates and Close
        /// deactivates.
        /// </summary>
        public GameObject GameObject => contentRoot;

        public bool UseBackButton => true;

        /// <summary>
        /// Starts false and is only changed through the setter.
        /// </summary>
        public bool IsSytemPopup { get; set; } = false;

        public override void OnRegistered()
        {
            Init();
        }

        /// <summary>
        /// Answers close requests aimed at any popup; requests for other popups are replied to at
        /// once so their senders are never left waiting.
        /// </summary>
        [RequestHandler]
        void IPopup.OnHandler(ZenviRen.UI.ClosePopupRequest msg)
        {
            if (msg.Popup != this)
            {
                msg.Reply();
                return;
            }

            // A request arriving while one is already stored, or while the popup is hidden, skips
            // this branch and is answered right away.
            if (closePopupRequest == null)
            {
                if (contentRoot.activeSelf)
                {
                    SoundModule.PlayUISound(UISound.Cancel);

                    // 팝업이 닫힐때 대기를 시켜줘야 작동되는 SceneScript를 위해 아래와 같이 처리
                    closePopupRequest = msg;
                    
                    Close();

                    return;
                }
            }
            msg.Reply();
        }

        public void Show(string myLeaderName, string myUserName, string myLeaderDesc, string oppoLeaderName, string oppoUserName, string oppoLeaderDesc,
            bool oppoLeaderSkillUse)
        {
            #region MY
            // An unknown local leader ends Show before anything is shown or pushed.
            var leaderData = LeaderDataRepository.Find(myLeaderName);
            if (leaderData == null)
                return;

            Sprite mySprite = AssetBundleManager.LoadCardAsset<Sprite>(myLeaderName, "character");
            var myCardKey = CardDataRepository.GetCardData(myLeaderName).currentAliasKey;
            string myTranslatedName = LocalizationDataRepository.TranslateText(myCardKey);
            contentRoot.SetActive(true);
            myLeaderImage.sprite = mySprite;
            
            myLeaderImage.ResizeImageWithHeight(1024.0f);

            // A player character with a non-empty user name shows that user name; otherwise the
            // localized alias name of the card is used.
            if (LeaderDataRepository.IsPlayerCharacterName(myLeaderName) && !myUserName.IsNullOrEmpty())
            {
                myLeaderNameText.CheckDefaultFont().text = myUserName;
            }
            else
            {
                myLeaderNameText.CheckDefaultFont().text = myTranslatedName; 
            }

            // A description passed by the caller is shown verbatim; an empty one falls back to the
            // localized text, with the leader's trigger values filled into its placeholders, e.g.
            // "Deal {0} damage" with ["3"] becomes "Deal 3 damage".
            if (!myLeaderDesc.IsNullOrEmpty())
            {
                myLeaderDescriptionText.CheckDefaultFont().text = myLeaderDesc;
            }
            else
            {
                var myTranslatedDescriptionText = LocalizationDataRepository.TranslateText(leaderData.DescKey) ?? string.Empty;
                string[] myTextArgs = LeaderDataRepository.GetLeaderTriggerValue(leaderData.Name).ToArray();
                myLeaderDescriptionText.CheckDefaultFont().text = string.Format(myTranslatedDescriptionText, myTextArgs);
            }
            #endregion

            #region OPPO
            var oppoLeaderData = LeaderDataRepository.Find(oppoLeaderName);
            // An unknown opponent leader returns here, after the local side is filled and the root
            // is active, but before the state switches to "Show" and before the popup is pushed.
            if (oppoLeaderData == null)
                return;

            Sprite oppoSprite = AssetBundleManager.LoadCardAsset<Sprite>(oppoLeaderName, "character");
            var oppoCardKey = CardDataRepository.GetCardData(oppoLeaderName).currentAliasKey;
            string oppoTranslatedName = LocalizationDataRepository.TranslateText(oppoCardKey);
            contentRoot.SetActive(true);
            oppoLeaderImage.sprite = oppoSprite;
            
            oppoLeaderImage.ResizeImageWithHeight(1024.0f);

            if (LeaderDataRepository.IsPlayerCharacterName(oppoLeaderName) && !oppoUserName.IsNullOrEmpty())
            {
                oppoLeaderNameText.CheckDefaultFont().text = oppoUserName;
            }
            else
            {
                oppoLeaderNameText.CheckDefaultFont().text = oppoTranslatedName;
            }

            if (!oppoLeaderDesc.IsNullOrEmpty())
            {
                oppoLeaderDescriptionText.CheckDefaultFont().text = oppoLeaderDesc;
            }
            else
            {
                // When no description is passed and the opponent's leader skill is not in use, the
                // description is left blank.
                if (oppoLeaderSkillUse)
                {
                    var oppoDescriptionText = LocalizationDataRepository.TranslateText(oppoLeaderData.DescKey) ?? string.Empty;
                    string[] oppoTextArgs = LeaderDataRepository.GetLeaderTriggerValue(oppoLeaderData.Name).ToArray();

                    oppoLeaderDescriptionText.CheckDefaultFont().text = string.Format(oppoDescriptionText, oppoTextArgs);
                }
                else
                {
                    oppoLeaderDescriptionText.CheckDefaultFont().text = string.Empty;
                }
            }
            #endregion

            contentStatus.Set("Show");
            
            new ModalModule.PushPopup()
            {
                Popup = this
            }.Dispatch();
        }

        /// <summary>
        /// Both the back-button path and QuickClose end up here, so every close is animated.
        /// </summary>
        public void Close()
        {
            contentStatus.Set("Hide");

            Sequence seq = DOTween.Sequence();
            // The tween lasts 0.15 seconds and works as the delay before the popup is hidden,
            // popped and the stored request is answered.
            Tweener destoryTween = contentRoot.transform.DOScaleX(1f, 0.15f);
            destoryTween.OnComplete(() =>
                {
                    // Guards against the root having been destroyed while the tween was running.
                    if (contentRoot != null)
                    {
                        contentRoot.SetActive(false);
                    }

                    new ModalModule.PopPopup()
                    {
                        Popup = this
                    }.Dispatch();

                    if (closePopupRequest != null)
                    {
                        closePopupRequest.Reply();
                        closePopupRequest = null;
                    }
                });
            seq.Join(destoryTween);

            seq.Play();
            // The sequence is registered under this module's hash code.
            ActiveTweenPool.Instance.Add(GetHashCode(), seq);
        }

        public void QuickClose()
        {
            Close();
        }

        /// <summary>
        /// Each portrait material is copied before its mask texture is set, so the change does not
        /// reach the shared material that other images use. Both copies get the same mask sprite's
        /// texture.
        /// </summary>
        private void Init()
        {
            Sprite maskTexture = BundleResources.Load<Sprite>("Images/Battlefield/LeaderAlpha");

            myLeaderImage.material = UnityEngine.Object.Instantiate(myLeaderImage.material);
            myLeaderImage.material.SetTexture("_MaskTex", maskTexture.texture);

            oppoLeaderImage.material = UnityEngine.Object.Instantiate(oppoLeaderImage.material);
            oppoLeaderImage.material.SetTexture("_MaskTex", maskTexture.texture);
        }

        /// <summary>
        /// Close request held back until the close tween completes; null means no close is pending.
        /// </summary>
        private ClosePopupRequest closePopupRequest = null;
    }
}
