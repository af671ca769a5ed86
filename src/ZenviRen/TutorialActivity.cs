/*
 * Defines the tutorial steps that are read from JSON, each with a Parse method that turns its
 * fields into calls for the tutorial, shop, duel or preferences systems. Most steps queue their
 * calls with DelayedDispatch using the inherited Delay. Others call Dispatch right away and ignore
 * Delay. SetInputBlock and ShopComplete also dispatch a ProgressCall to advance the tutorial
 * straight away. Message and Say translate their LocalizeKey when parsed, and return their
 * LocalizableText through GetLocalizableTexts so it can be collected.
 */
namespace ZenviRen
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Melvezo;
    using DB = ZenviRen.Data.DB;
    using EvtaRel.Data;
    using ZenviRen.UI.Shop;
    using System.Linq;
    using DuelScene;
    using System;
    using ZenviRen.UI;
    using UI.Shop;

    /// <summary>
    /// Shows a message with a background, then waits for a click; Msg is not read by Parse, only
    /// the translated Localizable key.
    /// </summary>
    public class Message : TutorialActivityBase, ILocalizable
    {
        [JsonProperty]
        public string Msg;

        [JsonProperty]
        public LocalizableText Localizable;

        [JsonProperty]
        public float PositionY;

        public override void Parse()
        {
            // Unlike Say, the translation is passed on without an empty-string fallback.
            string text = DB.LocalizationDataRepository.TranslateText(Localizable.LocalizeKey);

            // Sent without delay, so input is already blocked during the Delay wait before the
            // message appears.
            new TutorialModule.InputBlockCall
            {
                IsBlock = true
            }.Dispatch(null);

            new TutorialModule.MessageCall
            {
                Text = text,
                PositionY = PositionY,
                ShowBackground = true
            }.DelayedDispatch(Delay, null);

            // Queued with the same Delay as the message and dispatched after it. IsWaitInputBlock
            // ties the click wait to the input block set above.
            new TutorialModule.WaitClickCall
            {
                IsWaitInputBlock = true
            }.DelayedDispatch(Delay, null);
        }

        /// <summary>
        /// Returns a new one-element list holding Localizable.
        /// </summary>
        public List<LocalizableText> GetLocalizableTexts()
        {
            List<LocalizableText> texts = new List<LocalizableText>();
            texts.Add(Localizable);
            return texts;
        }
    }
    
    /// <summary>
    /// Step that waits, after Delay, for the object named by Target to become active.
    /// </summary>
    public class WaitForActive : TutorialActivityBase
    {
        [JsonProperty]
        public string Target;
        public WaitForActive()
        {
            Type = TutorialElementType.WaitForActive;
        }
        public override void Parse()
        {
          new TutorialModule.WaitActiveCall
          {
              Target = Target,
          }.DelayedDispatch(Delay, null);
        }
    }

    /// <summary>
    /// Step that waits, after Delay, for Target to become inactive, passing InputBlock along with
    /// the wait.
    /// </summary>
    public class WaitForInactive : TutorialActivityBase
    {
        [JsonProperty]
        public string Target;

        [JsonProperty]
        public bool InputBlock;

        public WaitForInactive()
        {
            Type = TutorialElementType.WaitForInactive;
        }
        public override void Parse()
        {
          new TutorialModule.WaitInactiveCall
          {
              Target = Target,
              InputBlock = InputBlock,
          }.DelayedDispatch(Delay, null);
        }
    }

    /// <summary>
    /// Shows speech text tied to Target or CardName, moved by AdditionalOffset.
    /// </summary>
    public class Say : TutorialActivityBase, ILocalizable
    {
        [JsonProperty]
        public string Target;

        [JsonProperty]
        public string CardName;

        [JsonProperty]
        public PointF AdditionalOffset;

        [JsonProperty]
        public string Msg;

        [JsonProperty]
        public LocalizableText Localizable;

        public override void Parse()
        {
            string text = DB.LocalizationDataRepository.TranslateText(Localizable.LocalizeKey);
            // A null or empty translation becomes string.Empty, so SayCall never receives null
            // text.
            if (text.IsNullOrEmpty())
            {
                text = string.Empty;
            }

            new TutorialModule.SayCall
            {
                Target = Target,
                CardName = CardName,
                Text = text,
                AdditionalOffset = AdditionalOffset,
            }.DelayedDispatch(Delay, null);
        }

        public List<LocalizableText> GetLocalizableTexts()
        {
            List<LocalizableText> texts = new List<LocalizableText>();
            texts.Add(Localizable);
            return texts;
        }
    }

    /// <summary>
    /// Sets the input block immediately (Delay is not used), then advances without waiting for any
    /// player action.
    /// </summary>
    public class SetInputBlock : TutorialActivityBase
    {
        [JsonProperty]
        public bool IsBlock;

        public SetInputBlock()
        {
            Type = TutorialElementType.SetInputBlock;
        }
        public override void Parse()
        {
            new TutorialModule.InputBlockCall
            {
                IsBlock = IsBlock
            }.Dispatch(null);

            // Dispatched after the block call, so the block state is set before the next step
            // starts.
            new TutorialModule.ProgressCall().Dispatch(null);
        }
    }

    public class ShowStarterDeck : TutorialActivityBase
    {

        public ShowStarterDeck()
        {
            Type = TutorialElementType.ShowStarterDeck;
        }
        public override void Parse()
        {
          // Looks up the fixed "StarterDeck" entry and translates its display name key before
          // building the buy call.
          SampleDeckData deckData = DB.InitialDeckDataRepository.Get("StarterDeck");
          new ShopMessage.BuyDeckItemCall()
          {
            DisplayName = DB.LocalizationDataRepository.TranslateText(deckData.DisplayNameKey),
            CardPack = deckData.Cards.ToList(),
            IsAddDeck = true,
            IsSupplyPack = true
          }.DelayedDispatch(Delay, null);
          // Uses the same Delay and is dispatched after the buy call, so both fire together in
          // this order.
          new TutorialModule.StarterDeckSpecialCall().DelayedDispatch(Delay, null);
        }
    }

    public class WaitShopLoad : TutorialActivityBase
    {

        [JsonProperty]
        public string ShopType;

        public WaitShopLoad()
        {
            Type = TutorialElementType.WaitShopLoad;
        }
        public override void Parse()
        {
            // Dispatched at once; Delay is not used by this step.
            new TutorialModule.WaitShopLoadSpecialCall
            {
                ShopType = ShopType
            }.Dispatch(null);
        }
    }

    public class EnableAttendanceCheck : TutorialActivityBase
    {

        public EnableAttendanceCheck()
        {
            Type = TutorialElementType.EnableAttendanceCheck;
        }
        public override void Parse()
        {
          // Dispatched immediately, with no extra fields.
          new TutorialModule.EnableAttendanceCheckCall().Dispatch(null);
        }
    }

    public class HomeMenuScroll : TutorialActivityBase
    {
        [JsonProperty]
        public string Target;

        public HomeMenuScroll()
        {
            Type = TutorialElementType.HomeMenuScroll;
        }
        public override void Parse()
        {
          // Asks the home menu to scroll to Target, with no delay.
          new TutorialModule.ScrollHomeMenuCall
          {
              Target = Target
          }.Dispatch(null);
        }
    }

    public class StartAIPracticeTutorial : TutorialActivityBase
    {

        public StartAIPracticeTutorial()
        {
            Type = TutorialElementType.StartAIPracticeTutorial;
        }

        public override void Parse()
        {
            // Starts the practice duel directly; no ProgressCall is sent here and Delay is not
            // used.
            DuelFactory.CreateDuel(true);
        }
    }

    public class ShopComplete : TutorialActivityBase
    {

        public ShopComplete()
        {
            Type = TutorialElementType.ShopComplete;
        }

        public override void Parse()
        {
            // Stores the shop-complete flag as true before the progress call, so the flag is
            // already saved when the next step runs.
            PlayerPrefsModule playerPrefs = GameSystem.FindModule<PlayerPrefsModule>();
            playerPrefs.SaveBoolIfChanged(TutorialConstants.SHOP_COMPLETE_PREF, true);
            new TutorialModule.ProgressCall().Dispatch(null);
        }
    }

    public class WaitMailReward : TutorialActivityBase
    {

        public WaitMailReward()
        {
            Type = TutorialElementType.WaitMailReward;
        }
        public override void Parse()
        {
            // Dispatched immediately; this step sends no ProgressCall itself.
            new TutorialModule.WaitMailRewardCall().Dispatch(null);
        }
    }

    /// <summary>
    /// Final step; its Parse dispatches nothing.
    /// </summary>
    public class End : TutorialActivityBase
    {

        public End()
        {
            Type = TutorialElementType.End;
        }
        public override void Parse()
        {
        }
    }
}
