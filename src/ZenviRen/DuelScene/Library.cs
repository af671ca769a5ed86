/*
 * Shows a player's library as a stack of card-back images under this transform, one child per
 * card, capped at maxCard. Initialize must run first: it clears any existing children, builds a
 * full stack of maxCard cards and registers the component with Presentation.Handlers. After that,
 * library messages for this player, or direct calls, grow or shrink the stack. New cards drop into
 * place with a tween, and removed cards are destroyed from the top of the stack.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class Library : MonoBehaviour
    {
        /// <summary>
        /// Template for every card back. Each card is a clone of this object, parented under this
        /// transform.
        /// </summary>
        [SerializeField] private UnityEngine.UI.Image cardBackImage;
        [SerializeField] private int maxCard = 30;
        /// <summary>
        /// Z spacing between stacked cards. Card i sits at z = offset * i, so the last list entry
        /// is the top of the pile.
        /// </summary>
        [SerializeField] private float offset = 0.01f;
        [SerializeField] private float startHeight = 1f;
        [SerializeField] private float dropTweenDuration = 0.3f;
        private List<GameObject> libraryCards;
        private PlayerNo player;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(PlayerNo playerNo)
        {
            player = playerNo;
            // GetComponentsInChildren also returns this transform itself, so the check below keeps
            // the root and destroys only the old cards.
            Transform[] children = base.transform.GetComponentsInChildren<Transform>();
            foreach (Transform child in children)
            {
                if (child != base.transform)
                {
                    UnityEngine.Object.Destroy(child.gameObject);
                }
            }
            libraryCards = new List<GameObject>();
            // The stack always starts full at maxCard cards, whatever the real library size is.
            // Later messages correct the count.
            for (int i = 0; i < maxCard; i++)
            {
                GameObject item = CreateNewCard();
                item.transform.localPosition = new Vector3(0f, 0f, offset * libraryCards.Count);
                libraryCards.Add(item);
            }
            Presentation.Handlers.Add(this, null);
        }

        /// <summary>
        /// Reads the last list entry, which is the highest in z. It needs at least one card in the
        /// list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transform GetTopTransform()
        {
            return libraryCards[libraryCards.Count - 1].transform;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transform GetBottomTransform()
        {
            return libraryCards[0].transform;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHandlePresentation(AddCardsToLibraryMessage msg)
        {
            // Each library receives messages for both players, so it acts only on its own player's
            // messages.
            if (player == msg.Player)
            {
                AddLibraryCards(msg.Count);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHandlePresentation(UpdateLibraryMessage msg)
        {
            if (player == msg.Player)
            {
                UpdateCount(msg.Count);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetLibraryCount()
        {
            return libraryCards.Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCount(int count)
        {
            // The count is clamped to maxCard before it is compared. For example, with maxCard 30
            // and 10 cards shown, a count of 25 gives target 25, so 15 cards are added. A count of
            // 40 also gives target 30.
            int target = (count <= maxCard) ? count : maxCard;
            int current = libraryCards.Count;
            if (target >= current)
            {
                if (target > current)
                {
                    // AddLibraryCards takes the desired total, not the number to add, so the
                    // target is passed unchanged.
                    AddLibraryCards(target);
                }
                return;
            }
            for (int i = 0; i < current - target; i++)
            {
                RemoveLibraryCard();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddLibraryCards(int count)
        {
            // Works out how many cards are missing from the clamped total. With 20 cards shown and
            // count 24, four new cards are created.
            int addCount = (count <= maxCard) ? count : maxCard;
            addCount -= libraryCards.Count;
            Sequence sequence = DOTween.Sequence();
            for (int i = 0; i < addCount; i++)
            {
                // Read before the card is added, so each new card goes one slot above the current
                // top.
                float height = offset * libraryCards.Count;
                GameObject cardBack = CreateNewCard();
                cardBack.transform.localPosition = new Vector3(0f, 0f, startHeight + height);
                // The tweens are joined, so all cards fall at once. Each tween lasts
                // dropTweenDuration / addCount, which is 0.3 / 4 = 0.075 s in the example above.
                sequence.Join(cardBack.transform.DOLocalMoveZ(height, dropTweenDuration / addCount, false));
                libraryCards.Add(cardBack);
            }
            Holder.Add(sequence);
            SoundModule.PlaySoundGroup("Card_Gotolibrary");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveLibraryCard()
        {
            // Takes the card off the end of the list, which is the top of the pile.
            UnityEngine.Object.Destroy(libraryCards.RemoveLast());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private GameObject CreateNewCard()
        {
            return UnityEngine.Object.Instantiate(cardBackImage.gameObject, base.gameObject.transform);
        }
    }
}
