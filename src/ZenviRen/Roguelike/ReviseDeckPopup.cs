/*
 * Popup that lets the player swap cards in their deck for offered candidate cards. Awake registers
 * the object with GameSystem, wires the three candidate buttons, the deck card buttons and the
 * skip button, then hides the popup. An OpenMessage or a direct Open call fills the labels, resets
 * the selection and shows the popup. The player picks a candidate, then a deck slot to overwrite;
 * each swap goes through module.UserStatus.ReplaceCard. Once the allowed number of swaps is used,
 * the popup closes through the skip button.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Localization;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace ZenviRen.Roguelike
{
    public partial class ReviseDeckPopup : MonoBehaviour
    {
        public partial class OpenMessage : MessageBase
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Awake()
        {
            GameSystem.RegisterObject(this);

            candidateTransforms = new Transform[] { transform.FindChildByPath("Window/Candidate0"), transform.FindChildByPath("Window/Candidate1"), transform.FindChildByPath("Window/Candidate2") };
            for (int i = 0; i < candidateTransforms.Length; i++)
            {
                Transform candidateTransform = candidateTransforms[i];
                Button candidateButton = candidateTransform.GetComponent<Button>();
                // Each lambda needs its own copy of the index. A for loop shares one variable
                // across iterations, so capturing i directly would give every button the final
                // value.
                int capturedIndex = i;
                candidateButton.onClick.AddListener(() =>
                {
                    selectionIndicatorTransform.SetParent(candidateTransform);
                    selectionIndicatorTransform.localPosition = Vector3.zero;
                    selectionIndicatorTransform.SetActive(true);
                    selectedCandidateIndex = capturedIndex;
                });
            }

            for(int i = 0; i <Deck.MaxCardCount; i++)
            {
                int capturedIndex = i;
                Transform cardTransform = myDeckTransform.GetChild(i);
                Button cardButton = cardTransform.GetComponent<Button>();
                cardButton.onClick.AddListener(() =>
                {
                    // A deck card clicked before any candidate is selected does nothing.
                    if (selectedCandidateIndex < 0)
                        return;

                    Text cardText = cardTransform.GetComponentInChildren<Text>();
                    Transform candidateTransform = candidateTransforms[selectedCandidateIndex];
                    Text candidateText = candidateTransform.GetComponentInChildren<Text>();
                    Button candidateButton = candidateTransform.GetComponent<Button>();
                    // Disabling both buttons means each candidate and each deck slot can be used
                    // at most once per opening.
                    candidateButton.interactable = false;
                    cardText.CheckDefaultFont().text = candidateText.text;
                    cardButton.interactable = false;

                    // The candidate's label text is passed as the card name, so the label must
                    // hold the exact name InitializeCandidates wrote.
                    module.UserStatus.ReplaceCard(capturedIndex, candidateText.text);
                    revisableCount--;

                    // Closing goes through the skip button's listener, so the last swap hides the
                    // popup the same way skipping does.
                    if (revisableCount <= 0)
                        skipButton.onClick.Invoke();

                    selectedCandidateIndex = -1;
                    selectionIndicatorTransform.SetActive(false);
                });
            }

            skipButton.onClick.AddListener(() =>
            {
                gameObject.SetActive(false);
            });

            gameObject.SetActive(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnDestroy()
        {
            if (GameSystem.IsInitialized)
                GameSystem.UnregisterObject(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        void OnHandle(OpenMessage msg)
        {
            Open(msg.IsDuelReward, module.GetRevisableCardNames());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Open(bool isDuelReward_, string[] candidateCardNames)
        {
            InitializeCandidates(candidateCardNames);
            InitializeMyDeck(module.UserStatus.DeckInfo.Cards);
            selectionIndicatorTransform.SetActive(false);
            selectedCandidateIndex = -1;
            for (int i = 0; i < candidateTransforms.Length; i++)
            {
                Button candidateButton = candidateTransforms[i].GetComponent<Button>();
                // Candidate slots beyond the supplied names are disabled. With two names, slot 2
                // cannot be chosen and keeps its old label.
                candidateButton.interactable = i < candidateCardNames.Length;
            }
                
            for (int i = 0; i < Deck.MaxCardCount; i++)
            {
                Transform cardTransform = myDeckTransform.GetChild(i);
                Button cardButton = cardTransform.GetComponent<Button>();
                cardButton.interactable = true;
            }
            
            isDuelReward = isDuelReward_;
            // A duel reward allows one swap; any other opening allows three.
            if (isDuelReward)
                revisableCount = 1;
            else
                revisableCount = 3;
            gameObject.SetActive(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitializeCandidates(string[] candidateCardNames)
        {
            for (int i = 0; i < candidateCardNames.Length; i++)
            {
                Text text = candidateTransforms[i].GetComponentInChildren<Text>();
                text.CheckDefaultFont().text = candidateCardNames[i];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitializeMyDeck(List<CardInfo> cardInfoList)
        {
            for (int i = 0; i < Deck.MaxCardCount; i++)
            {
                Transform cardTransform = myDeckTransform.GetChild(i);
                Text cardText = cardTransform.GetComponentInChildren<Text>();
                // Reads the first Deck.MaxCardCount entries, so the list must hold at least that
                // many cards.
                cardText.CheckDefaultFont().text = cardInfoList[i].CardName;
            }
        }
    }
}
