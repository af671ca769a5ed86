/*
 * Value describing one card click gesture. Click records the card, its index and the start time;
 * Pick and Release return copies with one more flag set and leave the passed instance unchanged.
 * NonClick gives a new empty instance on each call, with every flag false and no card.
 */
using EvtaRel.Data;
using Melvezo;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    internal partial class ClickInfo
    {
        private bool isClicked;
        private Transform selectedCard;
        private bool isPicked;
        private bool isReleased;
        private float clickTime;
        private int index;

        public bool IsClicked { get { return isClicked; } }
        public Transform SelectedCard { get { return selectedCard; } }
        public bool IsPicked { get { return isPicked; } }
        public bool IsReleased { get { return isReleased; } }
        public float ClickTime { get { return clickTime; } }
        public int Index { get { return index; } }

        public static ClickInfo NonClick { get { return new ClickInfo(); } }

        private ClickInfo() {}

        /// <summary>A click on a card: the time is taken now, so the hold time can be measured from it.</summary>
        private ClickInfo(Transform selectedCard, int index)
        {
            isClicked = true;
            this.selectedCard = selectedCard;
            this.index = index;
            // realtimeSinceStartup ignores Time.timeScale, so the measured hold time is not
            // affected by pausing or slowing the game.
            clickTime = Time.realtimeSinceStartup;
        }

        private ClickInfo(ClickInfo info)
        {
            isClicked = info.isClicked;
            selectedCard = info.selectedCard;
            isPicked = info.isPicked;
            isReleased = info.isReleased;
            clickTime = info.clickTime;
            index = info.index;
        }

        public static ClickInfo Click(Transform selectedCard, int index)
        {
            return new ClickInfo(selectedCard, index);
        }
        public static ClickInfo Pick(ClickInfo info)
        {
            // Copying keeps earlier flags, so Release on a picked info yields one that is both
            // picked and released.
            ClickInfo newInfo = new ClickInfo(info);
            newInfo.isPicked = true;
            return newInfo;
        }
        public static ClickInfo Release(ClickInfo info)
        {
            ClickInfo newInfo = new ClickInfo(info);
            newInfo.isReleased = true;
            return newInfo;
        }
    }
}
