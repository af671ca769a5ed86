/*
 * Groups the records that describe one card: its game data, presentation data, five view layouts
 * (detail, hand, compact, illust, leader), a face record and two offset records. The constructor
 * takes all ten and stores each one through a private setter, so outside code can only read them.
 * GetCardViewData chooses one of the view layouts by CardViewType. The face and offset records are
 * read only through their own properties.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using ZenviRen.Data;
using EvtaRel.Data;

namespace EvtaRel
{
    public class Card
    {
        /// <summary>
        /// DebuggerBrowsableState.Never hides each backing field from debugger windows, so the
        /// matching public property is the only entry shown for it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CardData carddata;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CardPresentationData cardpresentationdata;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CardViewData cardDetailView;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CardViewData cardHandView;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CardViewData cardCompactView;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CardViewData cardIllustView;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CardViewFaceData cardViewFaceData;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CardViewData cardILeaderView;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CharacterBoxOffsetData characterBoxOffsetData;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BattleLineAttackOffsetData battleLineAttackOffsetData;

        /// <summary>
        /// No argument is checked for null, so a null passed here is returned as null by its
        /// property and by GetCardViewData. Five parameters share the type CardViewData, so
        /// swapping two of them, such as hand and compact, still compiles and quietly gives the
        /// wrong layout to that view type.
        /// </summary>
        public Card(CardData cardData, CardPresentationData cardPresentationData, CardViewData detailViewData,
            CardViewData handViewData, CardViewData compactViewData, CardViewData illustViewData,
            CardViewFaceData viewFaceData, CardViewData leaderViewData, CharacterBoxOffsetData characterBoxOffsetData,
            BattleLineAttackOffsetData battleLineAttackOffsetData)
        {
            CardData = cardData;
            CardPresentationData = cardPresentationData;
            CardDetailViewData = detailViewData;
            CardHandViewData = handViewData;
            CardCompactViewData = compactViewData;
            CardIllustViewData = illustViewData;
            CardViewFaceData = viewFaceData;
            // The eighth parameter, leaderViewData, fills the leader view, although it comes after
            // viewFaceData in the parameter list.
            CardILeaderViewData = leaderViewData;
            CharacterBoxOffsetData = characterBoxOffsetData;
            BattleLineAttackOffsetData = battleLineAttackOffsetData;
        }

        /// <summary>
        /// Every setter in this class is private, and the constructor is the only code here that
        /// calls them, so each value stays as it was passed in.
        /// </summary>
        public CardData CardData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => carddata;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => carddata = value;
        }

        public CardPresentationData CardPresentationData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => cardpresentationdata;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => cardpresentationdata = value;
        }

        public CardViewData CardDetailViewData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => cardDetailView;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => cardDetailView = value;
        }

        public CardViewData CardHandViewData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => cardHandView;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => cardHandView = value;
        }

        public CardViewData CardCompactViewData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => cardCompactView;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => cardCompactView = value;
        }

        public CardViewData CardIllustViewData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => cardIllustView;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => cardIllustView = value;
        }

        public CardViewFaceData CardViewFaceData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => cardViewFaceData;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => cardViewFaceData = value;
        }

        public CardViewData CardILeaderViewData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => cardILeaderView;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => cardILeaderView = value;
        }

        /// <summary>
        /// Both offset records are reachable only through their properties; GetCardViewData does
        /// not return them.
        /// </summary>
        public CharacterBoxOffsetData CharacterBoxOffsetData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => characterBoxOffsetData;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => characterBoxOffsetData = value;
        }

        public BattleLineAttackOffsetData BattleLineAttackOffsetData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => battleLineAttackOffsetData;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => battleLineAttackOffsetData = value;
        }


        /// <summary>
        /// Maps a view type to a stored layout without copying it, so callers get the same instance
        /// the constructor received. For example, CardViewType.Hand returns CardHandViewData and
        /// CardViewType.Leader returns CardILeaderViewData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardViewData GetCardViewData(CardViewType viewType) =>
            viewType switch
            {
                CardViewType.Detail => CardDetailViewData,
                CardViewType.Hand => CardHandViewData,
                CardViewType.Compact => CardCompactViewData,
                CardViewType.Illust => CardIllustViewData,
                CardViewType.Leader => CardILeaderViewData,
                CardViewType.BattleLineAttack => CardIllustViewData,
                _ => throw new ArgumentOutOfRangeException(nameof(viewType), viewType, null)
            };
    }
}
