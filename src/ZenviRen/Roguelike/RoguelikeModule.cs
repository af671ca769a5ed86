/*
 * Keeps the roguelike run state: the player's status, the current event chapter, a card-offer
 * dispensor and a shuffled pool of power-ups. The Initialize helpers build the starting deck, the
 * candidate card names and the power-up objects, and return each one through an out parameter.
 * SetupNextEventPage advances one page at a time and replaces a chapter once its last page is
 * current, reusing the same power-up pool. GetRevisableCardNames asks the card dispensor for
 * offers that avoid cards already in the deck.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

using UnityEngine;

using Melvezo;
using IxmeZa;

using ZenviRen.Data;

using EvtaRel;
using EvtaRel.Data;

namespace ZenviRen.Roguelike
{
    /// <summary>
    /// 로그라이크.
    /// </summary>
    public partial class RoguelikeModule : Module
    {
        public const int DEFAULT_HP = 3000;
        public const int REST_HP_RECOVERY_AMOUNT = 1000;
        /// <summary>
        /// EventChapter hard-codes page indexes 0 to 7, so its layout depends on this staying 8.
        /// </summary>
        public const int CHAPTER_LENGTH = 8;
        public const int MAX_CUT_COUNT = 3;
        public const int MAX_REVISABLE_CARD_COUNT = 3;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] RoguelikeUserStatus userStatus;
        public RoguelikeUserStatus UserStatus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return userStatus; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { userStatus = value; }
        }

        /// <summary>
        /// SetupNextEventPage calls IsCleared on this first, so it must already hold a chapter
        /// before that method runs.
        /// </summary>
        EventChapter eventChapter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitializeDeck(out DeckInfo deckInfo)
        {
            // 단순 임시임.

            List<CardInfo> cardList = new List<CardInfo>();
            #region 로그라이크 임시 덱 초기화 코드
             {
                cardList.Add(new CardInfo("GwenpoolGwenPoole", 1));
                cardList.Add(new CardInfo("Badcop", 1));
                cardList.Add(new CardInfo("Gangster", 1));
                cardList.Add(new CardInfo("ColonyOfAnts", 1));
                cardList.Add(new CardInfo("SHIELDOperationsAgent", 1));
                cardList.Add(new CardInfo("IkariIkari", 1));
                cardList.Add(new CardInfo("PunisherFrankCastle", 1));
                cardList.Add(new CardInfo("MindlessOnesBlaster", 1));
                cardList.Add(new CardInfo("DevilDinosaurDevilDinosaur", 1));
                cardList.Add(new CardInfo("SifSif", 1));
            } 
            #endregion

            {
                // These two use the one-argument CardInfo constructor, so their count is whatever
                // that constructor sets.
                cardList.Add(new CardInfo("SharpshootersArrow"));
                cardList.Add(new CardInfo("CommonEnemy"));
            }
            deckInfo = new DeckInfo("RoguelikeDeck", "GwenpoolGwenPoole", cardList);
        }

        CardDispensor cardDispensor;
        partial class CardDispensor
        {
            /// <summary>
            /// Dispense indexes this with each rolled rarity, so a rarity with no entry throws
            /// KeyNotFoundException.
            /// </summary>
            Dictionary<CardRarity, List<string>> cardDict;
            /// <summary>
            /// Dispense dereferences this, so SetRarityDice must have been called before the first
            /// offer.
            /// </summary>
            NonUniformDice<CardRarity> dice;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetRarityDice(NonUniformDice<CardRarity> dice_)
            {
                dice = dice_;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string[] Dispense(List<CardInfo> exclude)
            {
                var picked = new List<string>();

                for (int i = 0; i < RoguelikeModule.MAX_REVISABLE_CARD_COUNT; ++i)
                {
                    var disp = new ShuffledDispensor<string>(cardDict[dice.Roll()]);
                    string pick;
                    bool isSelected;
                    // Pops until the name is neither already picked nor in the deck. If that
                    // rarity runs out first, the last name popped is kept anyway, so an offer can
                    // repeat a pick or a deck card.
                    do
                    {
                        pick = disp.Pop();
                        isSelected = false;
                        foreach (var pickedCardName in picked) isSelected |= pickedCardName == pick;
                        foreach (var info in exclude) isSelected |= info.CardName == pick;
                    } while (isSelected && disp.Count > 0);

                    picked.Add(pick);
                }

                return picked.ToArray();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitializeCardDispensor(out CardDispensor cardDispensor_)
        {
            string[] cardNames = new[] {
                "NovaMillennian", "HandsMasterNinja", "RavagerGunner", "NickFuryNicholasFuryJr",
                "NightNurseLindaJaneCarter", "FoggyNelsonFranklinPNelson", "KarenPageKarenPage",
                "UltronBot", "SHIELDTrainingHumanoid", "SHIELDAssaultUnit", "OwlLelandOwlsley",
                "ShangChiShangChi", "Stick", "ManThingTheodoreSallis", "ColleenWingColleenWing",
                "HawkeyeClintonBarton", "AbsorbingManCarlCreel", "ArmadilloAntonioRodriguez",
                "WhiplashAntonVanko", "WinterSoldierJamesBuchananBarnes", "CaptainAmericaStevenSteveRogers",
                "SquirrelGirlDoreenAlleneGreen", "ValkyrieBrunnhilde", "LokiLaufeyson", "WarMachineJamesRhodes",
                "ThorJaneFoster", "EnchantressAmora", "DormammuDormammu", "DoctorStrangeStephenVincentStrange",
                "CombinedWillpower", "TacticalRetrieval", "RegenerativeSpore", "KickedOut", "AsgardianHealingChalice",
                "TargetLocked", "ChainLightning", "YakaArrows", "PhalanxVirus", "SmartMissile",
                "PumpkinBombDelivery"
            };

            cardDispensor_ = new CardDispensor(cardNames);
        }

        ShuffledDispensor<PowerUpBase> powerUpDispensor;
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitializePowerUp(out ShuffledDispensor<PowerUpBase> powerUpDispensor_, out PowerUpBase defaultPowerUp)
        {
            var powerUpDataArr = ZenviRen.Data.DB.RoguelikeDataRepository.GetAllPowerUpDataList();

            List<PowerUpBase> buffList = new List<PowerUpBase>();
            PowerUpBase powerUp;

            foreach (var powerUpData in powerUpDataArr)
            {
                // Maps data to a class by naming convention: a PowerUpID of 0 gives PowerUp_0 in
                // PowerUpBase's namespace.
                string powerUpClassName = string.Format("{0}.PowerUp_{1}", typeof(PowerUpBase).Namespace, powerUpData.PowerUpID);
                // Because throwOnError is true, an ID with no matching class throws here rather
                // than returning null.
                Type powerUpClass = Type.GetType(powerUpClassName, true);
                // Each class needs a constructor that takes its data record as its only argument.
                powerUp = (PowerUpBase)Activator.CreateInstance(powerUpClass, powerUpData);
                buffList.Add(powerUp);
            }

            // PowerUp_0 is matched by exact type and removed so the dispensor never offers it. If
            // none exists, defaultPowerUp is null and Remove does nothing.
            defaultPowerUp = buffList.Find((p) => { return p.GetType() == typeof(PowerUp_0); });
            buffList.Remove(defaultPowerUp);
            powerUpDispensor_ = new ShuffledDispensor<PowerUpBase>(buffList);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCardRarityDice(NonUniformDice<CardRarity> dice)
        {
            this.cardDispensor.SetRarityDice(dice);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetupNextEventPage()
        {
            {// 다음 챕터.
             // 현재 챕터가 끝났으면 챕터 하나 초기화.
                if (this.eventChapter.IsCleared())
                {
                    // isMainBoss is false, so every chapter created here ends with a minor boss.
                    eventChapter = new EventChapter(false, powerUpDispensor);
                }
            }

            this.eventChapter.SetupNextPage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventPage GetCurrentEventPage() { return this.eventChapter.GetCurrentPage(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventPage FindLastEventPage() { return this.eventChapter.FindLastPage(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventCut FindLastEventCut()
        {
            EventPage lastPage = FindLastEventPage();
            // Null on a chapter's first page, because there is no earlier page in that chapter.
            if (lastPage != null) return lastPage.SelectedEventCut;

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetRevisableCardNames()
        {
            // Deck cards are passed as exclusions. This needs UserStatus and the rarity dice to be
            // set first.
            return this.cardDispensor.Dispense(this.UserStatus.DeckInfo.Cards);
        }
    }
}
