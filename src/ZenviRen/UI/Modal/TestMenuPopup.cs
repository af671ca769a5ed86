/*
 * Runs a developer test popup that gives direct access to player data, progress and debug
 * switches. Initialize fills the button group with actions and builds the dropdowns and input
 * references for the stage, tutorial, money, card, rank and deck windows from data repositories
 * and registered game modules. Each button callback or Handler method then reads those controls
 * and checks the text. It then dispatches a message or call object, calls a TestingModule method,
 * or starts an RPC, and usually confirms with FlashApplyText. The controls, the language list with
 * its index, and the alias-to-card map are shared state that Initialize must fill before any
 * handler runs. The daily mission window instead rebuilds its lists every time it opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using ZenviRen.UI.Modal.TestMenu;
using ZenviRen.Localization;
using ZenviRen.AssetBundle;
using EvtaRel;
using EvtaRel.Data;
using MVTCG.Network;

using Melvezo;
using Sirenix.Utilities;
using UnityEngine.UI;
using ZenviRen.Protocol;
using ZenviRen.Unlock;
using UnityEngine;
using EvtaRel.Duel;
using DG.Tweening;
using System.Runtime.CompilerServices;
using IxmeZa;
using static ZenviRen.Protocol.SilvervineRPC;
using static ZenviRen.UnlockMessage;
using ZenviRen.Data;

namespace ZenviRen.UI.Modal
{
  using static ZenviRen.Data.DB;
  using CardData = EvtaRel.Data.CardData;
  // 테스트용 메뉴....임을 표시하기 위하여 "Test"가 붙어 있습니다.
  public class TestMenuPopup : MVUIPartBehaviour
  {
    /// <summary>
    /// Sub-window roots. Each OpenX method activates its window and the matching close handler
    /// deactivates it. Initialize looks up dropdowns and inputs beneath several of them, so these
    /// must be assigned before Initialize runs.
    /// </summary>
    [SerializeField] private GameObject addDeckWindow;
    [SerializeField] private GameObject attendanceWindow;
    /// <summary>
    /// Container for the generated action buttons; SetTestItems empties it and refills it on every
    /// call.
    /// </summary>
    [SerializeField] private GameObject buttonGroup;
    [SerializeField] private GameObject cardWindow;
    [SerializeField] private GameObject dailyMissionWindow;
    [SerializeField] private GameObject expWindow;
    [SerializeField] private GameObject guildWindow;
    [SerializeField] private GameObject moneyWindow;
    [SerializeField] private GameObject rankWindow;
    [SerializeField] private GameObject stageWindow;
    [SerializeField] private GameObject tutorialWindow;
    /// <summary>
    /// Used only by ToggleDebugInfo.
    /// </summary>
    [Injection]
    DebugInfoCanvasController debugInfoController = default;
    /// <summary>
    /// Confirmation label that FlashApplyText shows briefly after an action.
    /// </summary>
    [SceneObject("./ApplyText")]
    Text applyText = default;

    /// <summary>
    /// Shows the language at languageListIndex above a fixed "Change Language" line; it is
    /// rewritten on every left/right step.
    /// </summary>
    [SceneObject("./Change Language Button/Text")]
    Text changeLanguageText = default;

    /// <summary>
    /// Target user level read by OnApplyLevelUpButton; OpenExpWindow clears it.
    /// </summary>
    [SceneObject("./Set Level Input")]
    InputField inputLevelText = default;
    /// <summary>
    /// Guild inputs. The exp input is also cleared by OpenExpWindow, while the guild-level input is
    /// never cleared here.
    /// </summary>
    [SceneObject("./Set Guild Level Input")]
    InputField inputSetGuildLevel = default;
    [SceneObject("./Add GuildExp Input")]
    InputField inputAddGuildExp = default;

    /// <summary>
    /// Read as integers by the guild join and donation-count handlers; values of zero or less are
    /// refused for the dummy user, and negative values for the donation count.
    /// </summary>
    [SceneObject("./Join Dummy User Input")]
    InputField inputJoinDummyUser = default;
    [SceneObject("./Set Daily Card Donation Count Input")]
    InputField inputSetDailyCardDonationCount = default;

    /// <summary>
    /// Shows "Cleared" or "Not Cleared" for the tutorial key currently selected, written by
    /// OnTutorialDropdownChange.
    /// </summary>
    [SceneObject("./Progress Dropdown/Status")]
    Text tutorialStatus = default;

    /// <summary>
    /// Arena inputs parsed with int.TryParse, so negative numbers pass but any non-numeric text
    /// stops the handler.
    /// </summary>
    [SceneObject("./Input Arena Score")]
    InputField inputArenaScore = default;
    [SceneObject("./Input Arena Win")]
    InputField inputArenaWin = default;

    public bool VoiceEnable;


    /// <summary>
    /// Languages the left/right buttons cycle through. SetLanguageButton rebuilds it, and
    /// languageListIndex points into it, wrapping at both ends.
    /// </summary>
    List<Language> languageList = new List<Language>();
    int languageListIndex = 0;

    /// <summary>
    /// Filled by InitializeStage and InitializeTutorialMenu. The campaign and special-ops captions
    /// are later parsed as stage IDs.
    /// </summary>
    Dropdown campaignDropdown;
    Dropdown specialOpsDropdown;
    Dropdown operationDropdown;
    Dropdown tutorialProgressDropdown;

    /// <summary>
    /// The dropdown options are MoneyType names, and OnSetMoneyApplyButton takes the type from the
    /// caption text rather than from the selected index.
    /// </summary>
    InputField inputMoneyAmount;
    Dropdown moneyListDropdown;

    /// <summary>
    /// Card window inputs and lists. Their captions carry "translated name:card id" text that the
    /// add and level-up handlers split on ':'.
    /// </summary>
    InputField inputCardAmount;
    InputField inputCardLevelAmount;

    Dropdown aliasListDropdown;
    Dropdown cardNameListDropdown;
    Dropdown myCardNameListDropdown;

    InputField inputAllCardAmount;
    InputField inputAllTestCardAmount;

    /// <summary>
    /// Assigned only when the daily mission window opens, not in Initialize.
    /// </summary>
    Dropdown dailyMissionListDropdown;
    InputField inputDailyMissionAmount;

    Dropdown questListDropdown;
    InputField inputQuestAmount;

    /// <summary>
    /// The stage dropdown index is passed straight to PVPTierDataRepository.Find, and the star
    /// dropdown holds scores 0 to that tier's Trophy.
    /// </summary>
    Dropdown rankStageDropdown;
    Dropdown rankStarCountDropdown;

    /// <summary>
    /// Deck code input and output, looked up once by InitializeAddDeck.
    /// </summary>
    InputField addDeckCode;
    InputField createdDeckCode;

    /// <summary>
    /// Card IDs grouped under their original alias. Because the dictionary is sorted by key, the
    /// alias dropdown lists aliases in key order, and each list is sorted before display.
    /// </summary>
    SortedDictionary<string, List<string>> aliasNames = new SortedDictionary<string, List<string>>();

    /// <summary>
    /// Builds the whole menu. SetTestItems runs first to create the buttons, and the later steps
    /// assign the dropdown and input fields that the open and apply handlers read. The daily
    /// mission and quest lists are left to OpenDailyMissionWindow. Calling this again clears and
    /// rebuilds most lists, but it adds another listener to each dropdown each time.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Initialize()
    {
      SetTestItems();
      SetLanguageButton();
      InitializeStage();
      InitializeTutorialMenu();
      InitializeExpLevelMenu();
      InitializeMoneyMenu();
      InitializeCardMenu();
      InitializeRankMenu();
      InitializeAddDeck();
      InitializeGuildMenu();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void SetTestItems()
    {
      // Clearing first keeps a repeated Initialize from stacking duplicate buttons.
      buttonGroup.transform.ClearChildren();

      // Each entry pairs a label and tint with a parameterless method of this class that the
      // button calls when pressed. The order of these lines is the order the buttons appear in the
      // group.
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Delete Player", Color.red, DeletePlayer), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Account Link", Color.yellow, AccountLink), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Toggle DebugInfo", new Color(1.0f, 0.4f, 0f, 1f), ToggleDebugInfo), false);

      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Toggle Log", new Color(1.0f, 0.4f, 0f, 1f), ToggleLog), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Toggle SoundLog", new Color(1.0f, 0.4f, 0f, 1f), ToggleSoundLog), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Rank Cheat", Color.green, OpenRankWindow), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Stage Cheat", Color.green, OpenStageWindow), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Money Cheat", Color.green, OpenMoneyWindow), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Tutorial Cheat", Color.green, OpenTutorialWindow), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Exp/Level Cheat", Color.green, OpenExpWindow), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Card/Leader Cheat", Color.green, OpenCardWindow), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Daily Mission Cheat", Color.green, OpenDailyMissionWindow), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Restart Game", Color.magenta, RestartGame), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Remove HQ Bundles", Color.magenta, RemoveHQBundles), false);

      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Clear Mail List", Color.yellow, ClearMailList), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Shop Reset", Color.yellow, ShopReset), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Replay Duel(P1)", Color.yellow, ReplayDuelP1), false);

      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Replay Duel(P2)", Color.yellow, ReplayDuelP2), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Attendance Cheat", Color.green, OpenAttendanceWindow), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Guild Cheat", Color.green, OpenGuildWindow), false);
      buttonGroup.AttachChild(TestMenuItem.CreateButtonObject("Add Deck", Color.green, OpenAddDeckWindow), false);
    }

    /// <summary>
    /// Chooses the languages the switcher offers and sets the starting index to the current target
    /// language.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void SetLanguageButton()
    {
      // Cleared first so repeated calls do not append duplicates.
      languageList.Clear();

      if (GameSystem.Config.Contain("LanguageList"))
      {
        // Splits on commas and spaces and drops empty pieces, so "A, B,,C" becomes A, B and C.
        string[] LanguageList = GameSystem.Config.Get("LanguageList").Split(new[]{',', ' '}, StringSplitOptions.RemoveEmptyEntries);

        foreach (var item in LanguageList)
        {
          // Names are matched case-insensitively; entries that are not Language members are
          // skipped without error.
          if (EnumEx.IsParsable(typeof(Language), item, true) == true)
          {
            languageList.Add((Language)EnumEx.Parse(typeof(Language), item, true));
          }
        }
      }

      // If the config key is missing or none of its names parsed, every LanguageEx value is
      // offered instead.
      if (languageList.Count <= 0)
      {
        foreach (var x in LanguageEx.Values)
        {
          languageList.Add(x);
        }
      }

      languageListIndex = 0;

      // If the current language is not in the list, the index stays at 0.
      if (languageList.Contains(LocalizationDataRepository.TargetLanguage))
      {
        languageListIndex = languageList.IndexOf(LocalizationDataRepository.TargetLanguage);
      }

      changeLanguageText.CheckDefaultFont().text = string.Format("{0}\nChange Language", LocalizationDataRepository.TargetLanguage.ToString());
    }

    /// <summary>
    /// Fills the stage dropdowns and selects index 0, so each caption shows its first key; the
    /// clear handlers parse that caption as an int.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void InitializeStage()
    {
      campaignDropdown = stageWindow.FindChild<Dropdown>("ButtonGroup_R/Campaign Dropdown");
      campaignDropdown.options.Clear();

      foreach (var key in CampaignStageDataManager.stageDataTable.Keys)
      {
        campaignDropdown.options.Add(new Dropdown.OptionData(key.ToString()));
      }

      campaignDropdown.value = 0;
      campaignDropdown.RefreshShownValue();

      specialOpsDropdown = stageWindow.FindChild<Dropdown>("ButtonGroup_R/SpecialOps Dropdown");
      specialOpsDropdown.options.Clear();

      foreach (var key in SpecialMissionDataManager.MissionDataTable.Keys)
      {
        specialOpsDropdown.options.Add(new Dropdown.OptionData(key.ToString()));
      }

      specialOpsDropdown.value = 0;
      specialOpsDropdown.RefreshShownValue();

      operationDropdown = stageWindow.FindChild<Dropdown>("ButtonGroup_R/Operation Dropdown");
      operationDropdown.options.Clear();

      // Stays 0 when the query fails, so every operation ID above 0 is listed.
      var lastFinished = 0;

      // This query asks for the Trial duel type, not Operation.
      var maxQuery = new StoryHistoryModule.GetMaxFinishedQuery(DuelParameter.DuelType.Trial, StageDifficulty.Normal);

      if (maxQuery.Query())
      {
        lastFinished = maxQuery.LastID;
      }

      // Keeps only IDs above the last finished one and orders them ascending. For example, with
      // lastFinished 12 and table IDs 10, 13 and 14, the dropdown shows 13 and 14.
      var data = OperationDataManager.OperationDataTable.Values.Where(x => x.ID > lastFinished);

      foreach (var item in data.OrderBy(x => x.ID).ToList())
      {
        operationDropdown.options.Add(new Dropdown.OptionData(item.ID.ToString()));
      }

      operationDropdown.value = 0;
      operationDropdown.RefreshShownValue();
    }

    /// <summary>
    /// Lists every tutorial key and shows the cleared status of the first one. The listener is
    /// attached after the initial status call, so that call is made directly rather than through
    /// the event.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void InitializeTutorialMenu()
    {
      tutorialProgressDropdown = tutorialWindow.FindChild<Dropdown>("ButtonGroup_R/Progress Dropdown");

      tutorialProgressDropdown.options.Clear();

      var allKeys = TutorialDataRepository.GetAllKeys();

      foreach (var key in allKeys)
      {
        tutorialProgressDropdown.options.Add(new Dropdown.OptionData(key));
      }

      // With no keys the caption is left empty, which makes the clear and reset handlers return
      // early.
      tutorialProgressDropdown.captionText.CheckDefaultFont().text = allKeys.Count <= 0 ? string.Empty : allKeys[0];

      OnTutorialDropdownChange(0);

      tutorialProgressDropdown.onValueChanged.AddListener(OnTutorialDropdownChange);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void InitializeExpLevelMenu()
    {
    }

    /// <summary>
    /// Sets up the Set Money controls. Picking a type prefills the amount input with the current
    /// balance, so the user edits the existing value rather than typing it from scratch.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void InitializeMoneyMenu()
    {
      for (;;)
      {
        inputMoneyAmount = moneyWindow.FindChild<InputField>("ButtonGroup_R/Set Money/Money Amount Input");

        break;
      }
      moneyListDropdown = moneyWindow.FindChild<Dropdown>("ButtonGroup_R/Set Money/MoneyList Dropdown");
      moneyListDropdown.options.Clear();

      // Only these nine types can be chosen here. OnClearAllMoney also clears RChallenge and
      // Arena, which are not in this list.
      moneyListDropdown.options.Add(new Dropdown.OptionData(MoneyType.Gold.ToString()));

      moneyListDropdown.options.Add(new Dropdown.OptionData(MoneyType.Gem.ToString()));
      moneyListDropdown.options.Add(new Dropdown.OptionData(MoneyType.SpecialMission.ToString()));
      moneyListDropdown.options.Add(new Dropdown.OptionData(MoneyType.Trial.ToString()));
      moneyListDropdown.options.Add(new Dropdown.OptionData(MoneyType.InstantCompleteTicket.ToString()));

      moneyListDropdown.options.Add(new Dropdown.OptionData(MoneyType.CommonParticle.ToString()));
      moneyListDropdown.options.Add(new Dropdown.OptionData(MoneyType.UncommonParticle.ToString()));
      moneyListDropdown.options.Add(new Dropdown.OptionData(MoneyType.RareParticle.ToString()));
      moneyListDropdown.options.Add(new Dropdown.OptionData(MoneyType.EpicParticle.ToString()));

      moneyListDropdown.onValueChanged.AddListener((int index) =>
      {
        // The option text is a MoneyType name, and it is sent as a string to the balance query.
        var moneyType = moneyListDropdown.options[index].text;
        var moneyQuery = new MoneyModule.GetMoneyQuery(moneyType);

        if (moneyQuery.Query())
        {
          inputMoneyAmount.text = moneyQuery.Money.ToString();
        }
      });

      // An empty caption makes OnSetMoneyApplyButton reply "Invalid Money Type" until a type is
      // picked.
      moneyListDropdown.captionText.CheckDefaultFont().text = string.Empty;
    }

    /// <summary>
    /// Fills the tier and score dropdowns and preselects last season's tier and score when
    /// RankingManagerModule reports them. Otherwise it selects the first tier with score 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void InitializeRankMenu()
    {
      for (;;)
      {
        var tempCount = 0;

        rankStageDropdown = rankWindow.FindChild<Dropdown>("ButtonGroup_R/Stage Dropdown");
        rankStarCountDropdown = rankWindow.FindChild<Dropdown>("ButtonGroup_R/Star Count Dropdown");

        // Rebuilds the score options as 0 through maxCount inclusive, so a Trophy of 3 gives the
        // four options "0", "1", "2" and "3".
        Action<int> updateTierScoreDropdown = (maxCount) =>
        {
          for (;;)
          {
            rankStarCountDropdown.options.Clear();
            break;
          }

          for (var i = 0; i <= maxCount; i++)
          {
            rankStarCountDropdown.options.Add(new Dropdown.OptionData(i.ToString()));
          }
        };

        var allTier = PVPTierDataRepository.GetAllKeys();

        rankStageDropdown.options.Clear();
        rankStarCountDropdown.options.Clear();

        rankStarCountDropdown.name = string.Empty;

        foreach (var tierName in allTier)
        {
          var tier = PVPTierDataRepository.Find(tierName);

          if (tier != null)
          {
            // Tier.Index is shown as 1-based, so Index 0 appears as "Arena 1 - " followed by the
            // display name.
            var tempName = string.Format("Arena {0} - {1}", tier.Index + 1, tier.DisplayName);

            rankStageDropdown.options.Add(new Dropdown.OptionData(tempName));
          }
        }

        // Looks the tier up by the selected dropdown index. The score options are rebuilt and
        // reset to 0 only when their count differs from Trophy + 1; when the count already
        // matches, the current score selection is kept.
        rankStageDropdown.onValueChanged.AddListener(index =>
        {
          var tierData = PVPTierDataRepository.Find(index);

          for (;;)
          {
            if (tierData == null)
            {
              return;
            }

            var count = tierData.Trophy;

            if (rankStarCountDropdown.options.Count == count + 1)
            {
              return;
            }

            updateTierScoreDropdown(count);

            break;
          }

          rankStarCountDropdown.value = 0;
          rankStarCountDropdown.RefreshShownValue();
        });

        var tempTier = string.Empty;

        var rankingModule = GameSystem.FindModule<RankingManagerModule>();

        if (rankingModule != null)
        {
          var lastSeasonRecord = rankingModule.GetLastSeasonData();

          if (lastSeasonRecord != null)
          {
            tempTier = lastSeasonRecord.tier;
            tempCount = lastSeasonRecord.tierScore;
          }
        }

        // The dropdown value is set after the listener is registered, so a change of value here
        // can also run the listener above.
        if (tempTier.IsNullOrEmpty())
        {
          rankStageDropdown.value = 0;
        }
        else
        {
          // An unknown tier name falls back to the first entry.
          var tierIndex = allTier.FindIndex(tempTier);

          rankStageDropdown.value = tierIndex == -1 ? 0 : tierIndex;

          var tier = PVPTierDataRepository.Find(tempTier);

          if (tier != null)
          {
            updateTierScoreDropdown.Invoke(tier.Trophy);
          }
        }

        // Unity clamps a Dropdown value to the option range, so a stored score larger than the
        // tier's Trophy shows as the highest option.
        rankStarCountDropdown.value = tempCount;

        rankStageDropdown.RefreshShownValue();
        rankStarCountDropdown.RefreshShownValue();
        break;
      }
    }

    /// <summary>
    /// Builds the alias grouping and three card lists: aliases, cards of the chosen alias, and the
    /// player's own cards. It then blanks the inputs and captions so no stale selection is applied.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void InitializeCardMenu()
    {
      aliasListDropdown = cardWindow.FindChild<Dropdown>("ButtonGroup_R/Alias Name Dropdown");

      cardNameListDropdown = cardWindow.FindChild<Dropdown>("ButtonGroup_R/Card Name Dropdown");
      myCardNameListDropdown = cardWindow.FindChild<Dropdown>("ButtonGroup_R/MyCard Dropdown");

      inputCardAmount = cardWindow.FindChild<InputField>("ButtonGroup_R/Add Card/Card Amount Input");
      inputCardLevelAmount = cardWindow.FindChild<InputField>("ButtonGroup_R/LevelUp Card/Level Input");

      inputAllCardAmount = cardWindow.FindChild<InputField>("ButtonGroup_R/Add All Card/All Card Amount Input");
      inputAllTestCardAmount = cardWindow.FindChild<InputField>("ButtonGroup_R/Add All Test Card/All Test Card Amount Input");

      aliasNames.Clear();

      var cardNames = CardDataRepository.GetAllCardNames();

      foreach (var id in cardNames)
      {
        var cardData = CardDataRepository.GetCardData(id);

        // The first card seen for an alias creates its list, and later cards with the same alias
        // are appended to it.
        if (!aliasNames.ContainsKey(cardData.originalAlias))
        {
          List<string> tempNames = new List<string>();

          tempNames.Add(id);

          aliasNames.Add(cardData.originalAlias, tempNames);
        }
        else
        {
          aliasNames[cardData.originalAlias].Add(id);
        }
      }

      aliasListDropdown.options.Clear();

      foreach (var value in aliasNames)
      {
        value.Value.Sort();

        aliasListDropdown.options.Add(new Dropdown.OptionData(value.Key.ToString()));
      }

      // When an alias is picked, its cards are relisted as "translated name:id". The caption is
      // set to the bare ID of the first card, which OnAddCardButton still reads correctly because
      // it keeps only the text after the last ':'.
      aliasListDropdown.onValueChanged.AddListener(index =>
      {
        var name = aliasListDropdown.options[index].text;

        if (aliasNames.ContainsKey(name))
        {
          cardNameListDropdown.options.Clear();

          foreach (var item in aliasNames[name])
          {
            var cardData = CardDataRepository.GetCardData(item);
            var displayCardName = LocalizationDataRepository.TranslateText(cardData.currentAliasKey);
            var originalCardName = displayCardName + ":" + item;

            cardNameListDropdown.options.Add(new Dropdown.OptionData(originalCardName));
          }
          cardNameListDropdown.captionText.CheckDefaultFont().text = aliasNames[name][0];
        }
      });

      myCardNameListDropdown.options.Clear();

      // The player's owned cards come from CardModule, each labelled "translated name:raw card
      // name" for OnLevelUpCardButton.
      var cardModule = GameSystem.FindModule<CardModule>();
      var cardRow = cardModule.GetAllCards();

      foreach (var cardData in cardRow)
      {
        var originalName = cardData.cardName.RawValue;
        var tempData = CardDataRepository.GetCardData(originalName);
        var tempName = LocalizationDataRepository.TranslateText(tempData.currentAliasKey);

        var tempCardName = tempName + ":" + originalName;

        myCardNameListDropdown.options.Add(new Dropdown.OptionData(tempCardName));
      }

      cardNameListDropdown.options.Clear();
      inputCardAmount.text = string.Empty;

      inputCardLevelAmount.text = string.Empty;

      inputAllCardAmount.text = string.Empty;
      inputAllTestCardAmount.text = string.Empty;

      // Blank captions make the add and level-up handlers return early until a selection is made.
      aliasListDropdown.captionText.CheckDefaultFont().text = string.Empty;
      cardNameListDropdown.captionText.CheckDefaultFont().text = string.Empty;
      myCardNameListDropdown.captionText.CheckDefaultFont().text = "My Cards";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void InitializeGuildMenu()
    {
    }

    /// <summary>
    /// Lists the player's daily missions, skipping disabled and completed ones, with labels of the
    /// form "title*mission name". OnClearMissionButton reads the part after the last '*' as the
    /// mission name.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void InitializeDailyMissionMenu()
    {
      dailyMissionListDropdown = dailyMissionWindow.FindChild<Dropdown>("ButtonGroup_R/Mission Dropdown");

      inputDailyMissionAmount = dailyMissionWindow.FindChild<InputField>("ButtonGroup_R/Add DailyMissionCount/Amount Input");
      dailyMissionListDropdown.options.Clear();

      var missionModule = GameSystem.FindModule<DailyMission.DailyMissionMainModule>();
      var missionList = missionModule.Missions;

      foreach (var missionItem in missionList.Values)
      {
        if (missionItem.IsDisable == true)
          continue;

        if (missionItem.IsCompleted() == true)
          continue;

        var titleName = LocalizationDataRepository.TranslateText(missionItem.Data.TitleKey);
        var tempName = titleName + "*" + missionItem.Data.Name;

        dailyMissionListDropdown.options.Add(new Dropdown.OptionData(tempName));
      }

      dailyMissionListDropdown.captionText.CheckDefaultFont().text = "DailyMission";

      inputDailyMissionAmount.text = string.Empty;
    }

    /// <summary>
    /// Lists every objective of every event quest whose group matches an event news item's
    /// LinkTarget. News items with no matching group are skipped, and the section stays empty when
    /// EventNewsModule is not registered.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void InitializeQuestMenu()
    {
      questListDropdown = dailyMissionWindow.FindChild<Dropdown>("ButtonGroup_R/Quest Dropdown");

      inputQuestAmount = dailyMissionWindow.FindChild<InputField>("ButtonGroup_R/Add QuestCount/Amount Input");
      questListDropdown.options.Clear();

      var questModule = GameSystem.FindModule<EventNewsModule>();

      if (questModule != null)
      {
        foreach (var questItem in questModule.GetEventNewsItems())
        {
          EventQuestGroupData group = null;

          if (EventQuestDataRepository.EventQuestGroupDatas.TryGetValue(questItem.LinkTarget, out group) == true)
          {
            var titleName = LocalizationDataRepository.TranslateText(group.TitleKey);

            var questCollection = EventQuestDataRepository.EventQuestDatas.Values.Where(x => x.Group == group.Name);

            foreach (var quest in questCollection)
            {
              var questName = LocalizationDataRepository.TranslateText(quest.TitleKey);

              foreach (var objective in quest.ObjectiveDatas)
              {
                var objectiveItemName = MissionObjectiveDataRepository.GetObjectiveDesc(objective.Type);
                var objectiveTargetName = MissionTargetDataRepository.GetTargetDesc(objective.Type, objective.Target);
                var objectiveConditionName = MissionTargetDataRepository.GetConditionDesc(objective.Type, objective.Condition);

                // The objective description is a format string filled with the count, target
                // description and condition description as arguments 0, 1 and 2.
                var objectiveDesc = string.Format(objectiveItemName, objective.Count, objectiveTargetName, objectiveConditionName);
                // Seven '*'-separated fields: title, quest title, description, group, quest name,
                // objective type and target. OnClearQuestButton reads fields 3 to 6, so those
                // positions hold only while the earlier translated parts contain no '*'.
                var tempName = titleName + "*" + questName + "*" + objectiveDesc + "*" + quest.Group + "*" + quest.Name + "*" + objective.Type + "*" + objective.Target;

                questListDropdown.options.Add(new Dropdown.OptionData(tempName));
              }
            }
          }
        }
      }

      questListDropdown.captionText.CheckDefaultFont().text = "EventQuest";

      inputQuestAmount.text = string.Empty;
    }

    /// <summary>
    /// Shows the confirmation text and queues a callback with a 0.5 delay that hides it again.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void FlashApplyText(string text = "APPLIED!")
    {
      for (;;)
      {
        applyText.CheckDefaultFont().text = text;
        break;
      }

      applyText.SetActive(true);

      DOVirtualEx.DelayedCallFix(0.5f, () =>
      {
        applyText.SetActive(false);
      });
    }

    /// <summary>
    /// Asks the modal system to destroy this popup's own GameObject.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Close Test Menu")]
    void OnCloseTestMenu(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var msgOut = new ModalModule.DestroyModalInstanceMessage();
        msgOut.Target = gameObject;
        msgOut.Dispatch();
        break;
      }
    }

    /// <summary>
    /// Grants one copy of every card whose progress is Completed, in a single call.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Get Completed Cards")]
    void OnAddAllCardsButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var cardNames = CardDataRepository.GetAllCardNamesbyProgress(Progress.Completed);

        new CardModule.AddSortedCardsCall(cardNames, 1).Dispatch();
        break;
      }

      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Same as the completed-card grant, but for cards whose progress is Testing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Get Test Cards")]
    void OnAddTestCardsButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var cardNames = CardDataRepository.GetAllCardNamesbyProgress(Progress.Testing);

        new CardModule.AddSortedCardsCall(cardNames, 1).Dispatch();
        break;
      }

      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Get Completed Leaders")]
    void OnAddCompletedLeadersButton(MVUIInputModule.MVUIClick msg)
    {
      new CardModule.AddCompletedLeader().Dispatch();
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Resets the caption and amount so a type or value from an earlier visit is not applied by
    /// accident.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OpenMoneyWindow()
    {
      moneyWindow.SetActive(true);

      moneyListDropdown.captionText.CheckDefaultFont().text = string.Empty;

      inputMoneyAmount.text = string.Empty;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Close Money Window")]
    void OnCloseMoneyWindow(MVUIInputModule.MVUIClick msg)
    {
      moneyWindow.SetActive(false);
    }

    /// <summary>
    /// Gold uses its own call type. The other fixed grants below go through AddPointCall with a
    /// type string that must match a MoneyType name.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add 10000 Golds")]
    void OnAddGoldButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var OutMsg = new TestingModule.AddGoldCall();

        OutMsg.Amount = 10000;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add 5000 MissionPoint")]
    void OnAddMissionPointButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var OutMsg = new TestingModule.AddPointCall();
        OutMsg.MoneyType = "SpecialMission";
        OutMsg.Amount = 5000;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add 4000 ChallengePoint")]
    void OnAddChallengePointButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var OutMsg = new TestingModule.AddPointCall();
        OutMsg.MoneyType = "RChallenge";
        OutMsg.Amount = 4000;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add 3000 ArenaPoint")]
    void OnAddArenaPointButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var OutMsg = new TestingModule.AddPointCall();
        OutMsg.MoneyType = "Arena";
        OutMsg.Amount = 3000;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add 2000 OperationPoint")]
    void OnAddOperationPointButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var OutMsg = new TestingModule.AddPointCall();
        OutMsg.MoneyType = "Operation";
        OutMsg.Amount = 2000;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add 1000 Gem")]
    void OnAddGemButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var OutMsg = new TestingModule.AddPointCall();
        OutMsg.MoneyType = "Gem";
        OutMsg.Amount = 1000;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add Instant Ticket")]
    void OnAddInstantTicketButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var OutMsg = new TestingModule.AddPointCall();
        OutMsg.MoneyType = "InstantCompleteTicket";
        OutMsg.Amount = 5;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Sets one currency to an exact amount by sending only the difference. For example, a balance
    /// of 300 and a target of 1000 sends AddPointCall for 700, while a target of 100 sends
    /// ConsumeMoneyCall for 200. An equal target returns without a flash, and if the balance query
    /// fails no call is sent.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Set Money Apply")]
    void OnSetMoneyApplyButton(MVUIInputModule.MVUIClick msg)
    {
      // -1 is passed as the second argument, and any result below 0 is refused, so empty or
      // non-numeric text is rejected.
      var amount = StringExtMethod.ToInt(inputMoneyAmount.text, -1);

      if (amount < 0)
      {
        inputMoneyAmount.text = string.Empty;

        FlashApplyText("Invalid Amount");
        return;
      }

      var moneyType = moneyListDropdown.captionText.text;

      // The caption must name a MoneyType, so the blank caption left by OpenMoneyWindow is
      // refused.
      if (moneyType.IsNullOrEmpty() || EnumImpl<MoneyType>.HasValue(moneyType) == false)
      {
        FlashApplyText("Invalid Money Type");
        return;
      }

      var findMoney = 0;

      var moneyQuery = new MoneyModule.GetMoneyQuery(moneyType);

      if (moneyQuery.Query())
      {
        findMoney = moneyQuery.Money;

        if (amount >= findMoney)
        {
          if (amount > findMoney)
          {
            var OutMsg = new TestingModule.AddPointCall();

            OutMsg.MoneyType = moneyType;
            OutMsg.Amount = amount - findMoney;
            OutMsg.Dispatch();
          }
          else
          {
            return;
          }
        }
        else
        {
          var OutMsg1 = new TestingModule.ConsumeMoneyCall();

          OutMsg1.MoneyType = moneyType;
          OutMsg1.Amount = findMoney - amount;
          OutMsg1.Dispatch();
        }
      }

      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Empties every listed currency one at a time, then shows 0 in the amount input.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Clear All Money")]
    void OnClearAllMoney(MVUIInputModule.MVUIClick msg)
    {
      ClearMoney(MoneyType.Gold);

      ClearMoney(MoneyType.Gem);
      ClearMoney(MoneyType.SpecialMission);
      ClearMoney(MoneyType.RChallenge);
      ClearMoney(MoneyType.Arena);
      ClearMoney(MoneyType.Trial);
      ClearMoney(MoneyType.InstantCompleteTicket);

      ClearMoney(MoneyType.CommonParticle);
      ClearMoney(MoneyType.UncommonParticle);
      ClearMoney(MoneyType.RareParticle);

      ClearMoney(MoneyType.EpicParticle);

      inputMoneyAmount.text = "0";

      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Consumes the whole current balance of one type. It returns false and sends nothing when the
    /// query fails or the balance is already 0 or less.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    bool ClearMoney(MoneyType type)
    {
      var tempType = type.ToString();

      var moneyQuery = new MoneyModule.GetMoneyQuery(tempType);

      if (moneyQuery.Query() == false || moneyQuery.Money <= 0)
      {
        return false;
      }

      var OutMsg = new TestingModule.ConsumeMoneyCall();

      OutMsg.MoneyType = tempType;
      OutMsg.Amount = moneyQuery.Money;
      OutMsg.Dispatch();

      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OpenTutorialWindow()
    {
      tutorialWindow.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Close Tutorial Window")]
    void OnCloseTutorialWindow(MVUIInputModule.MVUIClick msg)
    {
      tutorialWindow.SetActive(false);
    }

    /// <summary>
    /// Saves UnlockSkip = 1 to PlayerPrefs and removes any registered UnlockController.
    /// OnRegistUnlockController reverses both.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Unlock")]
    void OnClearUnlock(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        PlayerPrefs.SetInt("UnlockSkip", 1);
        break;
      }
      for (;;)
      {
        PlayerPrefs.Save();
        var controller = GameSystem.FindModule<UnlockController>();

        if (controller != null)
        {
          GameSystem.UnregisterModule(controller);
        }
        break;
      }
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// The flash appears only when a TestingModule is registered; otherwise nothing happens.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/ResetEventMode")]
    void OnEventMode(MVUIInputModule.MVUIClick msg)
    {
      var testingModule = GameSystem.FindModule<TestingModule>();

      if (testingModule != null)
      {
        testingModule.ResetEventMode();

        FlashApplyText("APPLIED!");
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/ResetDailyMission")]
    void OnTouchResetDailyMission(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var testingModule = GameSystem.FindModule<TestingModule>();

        if (testingModule != null)
        {
          testingModule.ResetDailyMission();

          FlashApplyText("APPLIED!");
        }

        break;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/RoguelikeMode")]
    void OnRoguelikeMode(MVUIInputModule.MVUIClick msg)
    {
      new MVStateModule.SwitchToRoguelike().Dispatch();
    }

    /// <summary>
    /// Saves UnlockSkip = -1, registers an UnlockController if none exists, then dispatches
    /// UpdateUnlock so unlock state is re-evaluated with the controller in place.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Regist Unlock Controller")]
    void OnRegistUnlockController(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        PlayerPrefs.SetInt("UnlockSkip", -1);
        break;
      }
      for (;;)
      {
        PlayerPrefs.Save();
        var controller = GameSystem.FindModule<UnlockController>();

        if (controller == null)
        {
          GameSystem.RegisterModule(new UnlockController());
        }
        break;
      }
      new UpdateUnlock().Dispatch();
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// The tutorial debug handlers register a TutorialModule first when none is found, so a module
    /// exists before the call is dispatched.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/ResetAllTutorial")]
    void OnResetAllTutorial(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var module = GameSystem.FindModule<TutorialModule>();

        if (module == null)
        {
          GameSystem.RegisterModule(new TutorialModule());
        }
        break;
      }
      new TutorialModule.DebugResetAllCall().Dispatch();
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/ClearAllTutorial")]
    void OnClearAllTutorial(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var module = GameSystem.FindModule<TutorialModule>();
        if (module == null)
        {
          GameSystem.RegisterModule(new TutorialModule());
        }
        break;
      }
      new TutorialModule.DebugClearAllCall().Dispatch();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/RegisterTutorialModule")]
    void OnRegisterTutorialModule(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var module = GameSystem.FindModule<TutorialModule>();

        if (module == null)
        {
          GameSystem.RegisterModule(new TutorialModule());
        }
        break;
      }
    }

    /// <summary>
    /// Clears the tutorial named by the caption text, then refreshes the status label for that
    /// key's option index. An empty caption does nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/ClearTutorial")]
    void OnClearTutorial(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var key = tutorialProgressDropdown.captionText.text;
        if (key.IsNullOrEmpty()) return;

        var selectIndex = tutorialProgressDropdown.options.FindIndex(option => option.text == key);
        var OutMsg = new TutorialModule.DebugClearCall();
        OutMsg.Key = key;
        OutMsg.Dispatch();

        OnTutorialDropdownChange(selectIndex);
        break;
      }
    }

    /// <summary>
    /// Resets the selected tutorial the same way the clear handler does, using the reset call
    /// instead of the clear call.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/ResetTutorial")]
    void OnResetTutorial(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var key = tutorialProgressDropdown.captionText.text;
        if (key.IsNullOrEmpty()) return;

        var selectIndex = tutorialProgressDropdown.options.FindIndex(option => option.text == key);

        var OutMsg = new TutorialModule.DebugResetCall();
        OutMsg.Key = key;
        OutMsg.Dispatch();

        OnTutorialDropdownChange(selectIndex);
        break;
      }
    }

    /// <summary>
    /// Besides the tutorial shop reset, clears the purchase record of the single item
    /// "TutorialRandomBox".
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/ResetShopProduct")]
    void OnResetShopProduct(MVUIInputModule.MVUIClick msg)
    {
      new TutorialModule.DebugShopResetCall().Dispatch();

      TestingModule.ClearShopPurchaseRecord outMsg = new TestingModule.ClearShopPurchaseRecord();

      outMsg.ItemName = "TutorialRandomBox";
      outMsg.Dispatch();
    }

    /// <summary>
    /// Looks up the option text at the given index and shows whether TutorialDataRepository reports
    /// it as cleared.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnTutorialDropdownChange(int index)
    {
      var key = tutorialProgressDropdown.options[index].text;

      tutorialStatus.CheckDefaultFont().text = TutorialDataRepository.Cleared(key) == false ? "Not Cleared" : "Cleared";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ShopReset()
    {
      new TestingModule.ForceRefreshShop().Dispatch();
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Clears both the level input and the guild exp input, although the guild exp input belongs to
    /// the guild window's handler.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OpenExpWindow()
    {
      expWindow.SetActive(true);

      inputLevelText.text = string.Empty;

      inputAddGuildExp.text = string.Empty;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Close Exp Window")]
    void OnCloseExpWindow(MVUIInputModule.MVUIClick msg)
    {
      expWindow.SetActive(false);
    }

    /// <summary>
    /// The fixed Exp buttons differ only in the Amount given to UserLevelUp: 5, 20, 100, 1000 or
    /// 5000.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add 5 Exp")]
    void OnAdd5ExpButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var OutMsg = new TestingModule.UserLevelUp();

        OutMsg.Amount = 5;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add 20 Exp")]
    void OnAdd20ExpButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var OutMsg = new TestingModule.UserLevelUp();

        OutMsg.Amount = 20;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add 100 Exp")]
    void OnAdd100ExpButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var OutMsg = new TestingModule.UserLevelUp();

        OutMsg.Amount = 100;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add 1000 Exp")]
    void OnAdd1000ExpButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var OutMsg = new TestingModule.UserLevelUp();

        OutMsg.Amount = 1000;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add 5000 Exp")]
    void OnAdd5000ExpButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var OutMsg = new TestingModule.UserLevelUp();

        OutMsg.Amount = 5000;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Moves the user to the typed level. Raising the level sends exactly the exp needed through
    /// UserLevelUp. A target at or below the current level goes through TestingModule.SetLevel
    /// instead.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Apply Level")]
    void OnApplyLevelUpButton(MVUIInputModule.MVUIClick msg)
    {
      LevelTableData tableData;
      int inputLevel;
      UserLevelDataModule userModule;
      int userLevel;

      for (;;)
      {
        if (inputLevelText.text.IsNullOrEmpty())
        {
          return;
        }

        tableData = LevelTableData.GetLevelTableData();

        // Non-numeric text is parsed with a second argument of 0 and, if it yields 0, takes the
        // SetLevel path.
        inputLevel = StringExtMethod.ToInt(inputLevelText.text, 0);

        if (inputLevel > tableData.MaxUserLevel)
        {
          inputLevelText.text = string.Empty;
          FlashApplyText("Max Level : " + tableData.MaxUserLevel);
          return;
        }

        userModule = GameSystem.FindModule<UserLevelDataModule>();
        userLevel = userModule.Level;

        if (inputLevel > userLevel)
        {
          // The exp still missing at the current level is its requiredExp minus the exp already
          // held. The loop then adds the requiredExp of every level from userLevel + 1 up to
          // inputLevel - 1, stopping at the first level missing from the table. For example, at
          // level 3 with 40 exp, requiredExp values of 100, 150 and 200 for levels 3, 4 and 5, and
          // a target of 6, the result is 60 + 150 + 200 = 410.
          var currentLevelData = tableData.levelTable[userLevel];
          var currentLevelNeed = currentLevelData.requiredExp - userModule.Exp;

          for (var i = userLevel + 1; i < inputLevel; ++i)
          {
            if (tableData.levelTable.ContainsKey(i))
            {
              currentLevelNeed += tableData.levelTable[i].requiredExp;
            }
            else
            {
              break;
            }
          }

          if (currentLevelNeed > 0)
          {
            var OutMsg = new TestingModule.UserLevelUp();

            OutMsg.Amount = currentLevelNeed;
            OutMsg.Dispatch();

            FlashApplyText("APPLIED!");
          }

          // Leaves the outer loop here so SetLevel below is not also called after a level-up.
          break;
        }

        for (;;)
        {
          var testingModule = GameSystem.FindModule<TestingModule>();

          if (testingModule != null)
          {
            testingModule.SetLevel(inputLevel);
          }
          break;
        }

        FlashApplyText("APPLIED!");
        break;
      }

      // Reached from both the raise path and the SetLevel path, so the input is emptied after
      // every applied change.
      inputLevelText.text = string.Empty;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OpenStageWindow()
    {
      stageWindow.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Close Stage Window")]
    void OnCloseStageWindow(MVUIInputModule.MVUIClick msg)
    {
      stageWindow.SetActive(false);
    }

    /// <summary>
    /// Sets story, special and special_hard progress to each one's last stage ID. The flash is
    /// shown even when no TestingModule is registered.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Clear All PVE Stages")]
    void OnClearStagesButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var testingModule = GameSystem.FindModule<TestingModule>();

        if (testingModule != null)
        {
          testingModule.SetStoryProgress("story", CampaignStageDataManager.GetLastStageID());
          testingModule.SetStoryProgress("special", SpecialMissionDataManager.GetLastStageID(StageDifficulty.Normal));
          testingModule.SetStoryProgress("special_hard", SpecialMissionDataManager.GetLastStageID(StageDifficulty.Hard));
        }

        FlashApplyText("APPLIED!");
        break;
      }
    }

    /// <summary>
    /// Sets the same three progress keys back to their first stage IDs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Reset All PVE Stages")]
    void OnResetStagesButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var testingModule = GameSystem.FindModule<TestingModule>();
        if (testingModule == null) break;

        testingModule.SetStoryProgress("story", CampaignStageDataManager.GetFirstStageID());
        testingModule.SetStoryProgress("special", SpecialMissionDataManager.GetFirstStageID(StageDifficulty.Normal));
        testingModule.SetStoryProgress("special_hard", SpecialMissionDataManager.GetFirstStageID(StageDifficulty.Hard));
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Clear Campaign")]
    void OnClearCampaignButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        int tempStageID = -1;

        for (;;)
        {
          // The caption holds a stage ID from InitializeStage. A result of -1 stops the handler
          // without a flash.
          tempStageID = StringExtMethod.ToInt(campaignDropdown.captionText.text, -1);
          break;
        }

        if (tempStageID == -1)
        {
          return;
        }
        else
        {
          var testingModule = GameSystem.FindModule<TestingModule>();

          if (testingModule != null)
          {
            testingModule.SetStoryProgress("story", tempStageID);
          }
          break;
        }
      }

      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Reset Campaign")]
    void OnResetCampaignButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var testingModule = GameSystem.FindModule<TestingModule>();

        if (testingModule != null)
        {
          testingModule.SetStoryProgress("story", CampaignStageDataManager.GetFirstStageID());
        }
        break;
      }
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// The chosen stage's difficulty decides the progress key: Hard stages set special_hard, and
    /// all others set special.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Clear SpecialOps")]
    void OnClearSpecialOpsButton(MVUIInputModule.MVUIClick msg)
    {
      var tempStageID = StringExtMethod.ToInt(specialOpsDropdown.captionText.text, -1);

      if (tempStageID == -1)
      {
        return;
      }

      var testingModule = GameSystem.FindModule<TestingModule>();
      var stageDifficulty = SpecialMissionDataManager.GetStageDifficultyByID(tempStageID);

      if (stageDifficulty == StageDifficulty.Hard)
      {
        if (testingModule != null)
        {
          testingModule.SetStoryProgress("special_hard", tempStageID);
        }
      }
      else
      {
        if (testingModule != null)
        {
          testingModule.SetStoryProgress("special", tempStageID);
        }
      }

      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Reset SpecialOps")]
    void OnResetSpecialOpsButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var testingModule = GameSystem.FindModule<TestingModule>();
        if (testingModule == null) break;

        testingModule.SetStoryProgress("special", SpecialMissionDataManager.GetFirstStageID(StageDifficulty.Normal));
        testingModule.SetStoryProgress("special_hard", SpecialMissionDataManager.GetFirstStageID(StageDifficulty.Hard));
        break;
      }
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Returns IEnumerator so the loop can yield between stages. It finishes up to ten Operation
    /// stages past the last finished one as won, passing three true flags for each. With
    /// lastFinished 20, IDs 21 to 30 that exist in OperationIDs are finished in order. If the query
    /// fails, the upper bound is int.MaxValue, so every ID above 0 is finished.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Clear Operation")]
    IEnumerator OnClearOperationButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var maxQuery = new StoryHistoryModule.GetMaxFinishedQuery(DuelParameter.DuelType.Operation, StageDifficulty.Normal);

        var lastFinished = 0;
        var clearTo = int.MaxValue;

        if (maxQuery.Query())
        {
          lastFinished = maxQuery.LastID;
          clearTo = lastFinished + 10;
        }

        var stageIDQuery = OperationDataManager.OperationIDs.Where(x => x > lastFinished && x <= clearTo).ToList();

        foreach (var stageID in stageIDQuery)
        {
          var storyModule = GameSystem.FindModule<StoryModule>();

          storyModule.Finish(DuelParameter.DuelType.Operation, StageDifficulty.Normal, stageID,
            new DuelFinishRecord(true, string.Empty, 0, 0, 0, 0, 0, 0, 0, 0, 0, new Dictionary<ObjectiveType, Dictionary<string, int>>()),
            new List<bool> { true, true, true },
            () =>
            {
              // Both callbacks dispatch a WaitRPCResultMessage, with true on success and false on
              // failure, for the signal this coroutine yields on.
              FlashApplyText("APPLIED!");
              new WaitRPCResultMessage().DispatchResult(true);
            }, () =>
            {
              new WaitRPCResultMessage().DispatchResult(false);
            });

          // Yielding this message makes each Finish call wait for its result before the next stage
          // is sent.
          var waitMsg = new ChoreSignalMessage<WaitRPCResultMessage>();

          yield return waitMsg;
        }
        break;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Reset Operation")]
    void OnResetOperationButton(MVUIInputModule.MVUIClick msg)
    {
      new TestingModule.ForceResetOperation().Dispatch();

      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OpenRankWindow()
    {
      rankWindow.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Close Rank Window")]
    void OnCloseRankWindow(MVUIInputModule.MVUIClick msg)
    {
      rankWindow.SetActive(false);
    }

    /// <summary>
    /// In the last tier the win is added through a testing RPC; otherwise it goes through
    /// RankingManagerModule. The flash shows at once and does not wait for the RPC result.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Increase Rank Win")]
    void OnIncreaseWinButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var rankingModule = GameSystem.FindModule<RankingArenaModule>();

        for (;;)
        {
          if (rankingModule.IsLastTier() == true)
          {
            var rpc = GameSystem.FindModule<RPCModule>();

            rpc.Testing.IncreaseRankingArenaWinAsync(result =>
            {
            }, err =>
            {
              Trace.Error("IncreaseRankingArenaWinAsync is Failed");
            });
          }
          else
          {
            new RankingManagerModule.IncreaseWinCall().Dispatch();
          }

          break;
        }
        break;
      }
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Mirrors the win handler, using the lose RPC and IncreaseLoseCall.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Increase Rank Lose")]
    void OnIncreaseLoseButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var rankingModule = GameSystem.FindModule<RankingArenaModule>();

        if (rankingModule.IsLastTier() == true)
        {
          var rpc = GameSystem.FindModule<RPCModule>();

          rpc.Testing.IncreaseRankingArenaLoseAsync(result =>
          {
          }, err =>
          {
            Trace.Error("IncreaseRankingArenaLoseAsync is Failed");
          });
        }
        else
        {
          new RankingManagerModule.IncreaseLoseCall().Dispatch();
        }
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Clear Rank Record")]
    void OnClearRecordButton(MVUIInputModule.MVUIClick msg)
    {
      new RankingManagerModule.ClearRecordCall().Dispatch();

      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Reset Recent Match")]
    void OnResetRecentMatchButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var rpc = GameSystem.FindModule<RPCModule>();
        rpc.Testing.ResetRecentMatchAsync(result =>
        {
        },
        err =>
        {
          Trace.Error("ResetRecentMatchAsync is Failed");
        });
        break;
      }
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Sets the tier chosen by dropdown index, and caps the score at that tier's Trophy; for
    /// example, a Trophy of 3 with score option 5 selected sends 3.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Set Rank Tier")]
    void OnSetArenaTier(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var tierData = PVPTierDataRepository.Find(rankStageDropdown.value);

        if (tierData == null)
        {
          return;
        }

        var trophyCount = Math.Min(tierData.Trophy, rankStarCountDropdown.value);

        var OutMsg = new TestingModule.SetRankingPVPTier();
        OutMsg.Tier = tierData.Name;
        OutMsg.TierScore = trophyCount;
        OutMsg.Dispatch();
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ToggleDebugInfo()
    {
      debugInfoController.ToggleDisplay();

      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ToggleLog()
    {
      LogCanvasController.ToggleDisplay();

      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ToggleSoundLog()
    {
      // Flips the static sound debugging flag; pressing again restores it.
      SoundModule.IsDebugging = !SoundModule.IsDebugging;

      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Asks for confirmation through a red dialogue. Only on OK does it erase all PlayerPrefs,
    /// including the UnlockSkip and TargetLanguage keys set elsewhere in this class, dispatch
    /// UnRegisterToyDev, delete the saved duel snapshot and restart.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void DeletePlayer()
    {
      for (;;)
      {
        SoundModule.PlayUISound(UISound.Click);

        break;
      }
      var requestMsg = new ModalModule.OpenDialogueMessage();
      requestMsg.Color = FrameColor.Red;
      requestMsg.Description = "DELETE PLAYER?";
      requestMsg.ConfirmText = "OK";
      requestMsg.CancelText = "Cancel";

      requestMsg.OnConfirmAction = () =>
      {
        PlayerPrefs.DeleteAll();

        new ToyModule.UnRegisterToyDev().Dispatch();

        DuelSnapshot.DeleteData();
        RestartManager.Restart();
      };

      requestMsg.Dispatch();
    }

    /// <summary>
    /// Dispatches a billing policy check built from fixed product ID, name and price strings.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void AccountLink()
    {
      for (;;)
      {
        var OutMsg = new ToyModule.CheckBillingPolicy();

        OutMsg.productId = "test001";
        OutMsg.itemLocalName = "testItem";
        OutMsg.itemLocalPrice = "2000";
        OutMsg.Dispatch();
        break;
      }
    }

    /// <summary>
    /// Toggles the log canvas and writes every achievement record, each as a braced block of its
    /// name and value, into one Trace.Info entry.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void ShowAchievement()
    {
      LogCanvasController.ToggleDisplay();

      for (;;)
      {
        var rpc = GameSystem.FindModule<ServerDataModule>();
        var records = rpc.User.AchievementRecord.ReadAll();

        var sb = new System.Text.StringBuilder();

        foreach (var r in records)
        {
          sb.AppendLine("{");
          sb.AppendLine("Name: " + r.name);
          sb.AppendLine("Value: " + r.value);
          sb.AppendLine("}");
        }

        Trace.Info(sb.ToString());

        FlashApplyText("APPLIED!");
        break;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void RestartGame()
    {
      RestartManager.Restart();
    }

    /// <summary>
    /// Removes additional asset bundles through AssetBundleModule without showing a flash.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void RemoveHQBundles()
    {
      GameSystem.FindModule<AssetBundleModule>().RemoveAllAdditional_DebugOnly();
    }

    /// <summary>
    /// Steps the preview one language back, wrapping from the first to the last; with three
    /// languages, index 0 becomes 2. Only the caption changes; OnChangeLanguageButton applies the
    /// choice.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Change Language Left")]
    void OnChangeLanguageLeftButton(MVUIInputModule.MVUIClick msg)
    {
      languageListIndex--;

      if (languageListIndex < 0)
      {
        languageListIndex = languageList.Count - 1;
      }

      var language = languageList[languageListIndex];

      changeLanguageText.CheckDefaultFont().text = string.Format("{0}\nChange Language", language.ToString());
    }

    /// <summary>
    /// Steps the preview forward, wrapping past the end back to 0; with three languages, index 2
    /// becomes 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Change Language Right")]
    void OnChangeLanguageRightButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        languageListIndex++;

        break;
      }
      for (;;)
      {
        if (languageListIndex >= languageList.Count)
        {
          languageListIndex = 0;
        }
        break;
      }

      var language = languageList[languageListIndex];

      changeLanguageText.CheckDefaultFont().text = string.Format("{0}\nChange Language", language.ToString());
    }

    /// <summary>
    /// Saves the previewed language to PlayerPrefs as its int value, then sets it on
    /// LocalizationDataRepository so the change takes effect now and is kept after a restart.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Change Language")]
    void OnChangeLanguageButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        Language targetLanguage = languageList[languageListIndex];

        PlayerPrefs.SetInt("TargetLanguage", (int)targetLanguage);
        PlayerPrefs.Save();

        LocalizationDataRepository.TargetLanguage = targetLanguage;

        FlashApplyText("APPLIED!");

        UnityEngine.Debug.Log("언어 변경: " + targetLanguage.ToString());
        break;
      }
    }

    /// <summary>
    /// The flash is passed as the completion callback, so it appears only once MailModule calls it
    /// back. Without MailModule nothing happens.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void ClearMailList()
    {
      for (;;)
      {
        var module = GameSystem.FindModule<MailModule>();

        if (module != null)
        {
          module.CleanUpMailList(() => { FlashApplyText("APPLIED!"); });
        }
        break;
      }
    }

    /// <summary>
    /// Performs the same steps as OnClearUnlock: it saves UnlockSkip = 1 and unregisters any
    /// UnlockController.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void UnlockAll()
    {
      for (;;)
      {
        PlayerPrefs.SetInt("UnlockSkip", 1);
        break;
      }

      for (;;)
      {
        PlayerPrefs.Save();
        var controller = GameSystem.FindModule<UnlockController>();

        if (controller != null)
        {
          GameSystem.UnregisterModule(controller);
        }
        break;
      }

      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Starts the event quest reset RPC; the flash does not wait for its result, and a failure only
    /// logs an error.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void EventQuestReset()
    {
      for (;;)
      {
        var rpc = GameSystem.FindModule<RPCModule>();
        rpc.Testing.ResetEventQuestAsync(result =>
        {
        },
        err =>
        {
          Trace.Error("ResetEventQuestAsync is Failed");
        });

        break;
      }

      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Replays the saved JSON duel from Player1's side; ReplayDuelP2 does the same for Player2.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void ReplayDuelP1()
    {
      DuelSnapshot.ReplayJsonDuel(PlayerNo.Player1);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ReplayDuelP2()
    {
      DuelSnapshot.ReplayJsonDuel(PlayerNo.Player2);
    }

    /// <summary>
    /// Clears the amount inputs but keeps the level input and dropdown selections.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OpenCardWindow()
    {
      for (;;)
      {
        cardWindow.SetActive(true);
        break;
      }
      for (;;)
      {
        inputCardAmount.text = string.Empty;
        break;
      }

      inputAllCardAmount.text = string.Empty;
      inputAllTestCardAmount.text = string.Empty;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Close Card Window")]
    void OnCloseCardWindow(MVUIInputModule.MVUIClick msg)
    {
      cardWindow.SetActive(false);
    }

    /// <summary>
    /// Adds the typed number of copies of the selected card. The ID is the text after the last ':'
    /// in the caption, so "Name:abc" yields "abc". An unknown ID, or an amount of 0 or less, sends
    /// nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add Card Button")]
    void OnAddCardButton(MVUIInputModule.MVUIClick msg)
    {
      var origin = cardNameListDropdown.captionText.text;

      var amount = StringExtMethod.ToInt(inputCardAmount.text, -1);

      if (origin.IsNullOrEmpty()) return;

      var originalCardName = origin.Split(':').Last();

      var originalCardData = CardDataRepository.GetCardData(originalCardName);

      if (originalCardData == null) return;

      if (amount > 0)
      {
        var cardNames = new List<string>();
        cardNames.Add(originalCardName);

        new CardModule.AddSortedCardsCall(cardNames, amount).Dispatch();

        FlashApplyText("APPLIED!");
      }
    }

    /// <summary>
    /// Grants the typed number of copies of every Completed card. An empty card list or an amount
    /// of 0 or less stops the handler.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add All Card Button")]
    void OnAddAllCardButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var amount = StringExtMethod.ToInt(inputAllCardAmount.text, -1);

        var cardNames = CardDataRepository.GetAllCardNamesbyProgress(Progress.Completed);

        if (cardNames.IsEmpty() || amount <= 0) return;

        new CardModule.AddSortedCardsCall(cardNames, amount).Dispatch();

        FlashApplyText("APPLIED!");
        break;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add All Test Card Button")]
    void OnAddAllTestCardButton(MVUIInputModule.MVUIClick msg)
    {
      var amount = StringExtMethod.ToInt(inputAllTestCardAmount.text, -1);

      var cardNames = CardDataRepository.GetAllCardNamesbyProgress(Progress.Testing);

      if (cardNames.IsEmpty() || amount <= 0) return;

      new CardModule.AddSortedCardsCall(cardNames, amount).Dispatch();

      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Starts the card grind clear RPC. The flash is shown before the RPC answers.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/CardRenewal Button")]
    void OnCardRenewal(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var rpc = GameSystem.FindModule<RPCModule>();
        rpc.Testing.ClearCardGrindAsync(result =>
        {
        },
        result =>
        {
          Trace.Error("ClearCardGrindAsync is Failed: ", result.msg);
        });

        break;
      }
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Sets the chosen owned card to the typed level through an RPC. The card name is the part
    /// after the last ':' in the caption, and a level of 0 or less, or an empty caption, sends
    /// nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/LevelUp Card Button")]
    void OnLevelUpCardButton(MVUIInputModule.MVUIClick msg)
    {
      var origin = myCardNameListDropdown.captionText.text;

      var level = StringExtMethod.ToInt(inputCardLevelAmount.text, -1);

      if (origin.IsNullOrEmpty() || level <= 0) return;

      var originalCardName = origin.Split(':').Last();

      var rpc = GameSystem.FindModule<RPCModule>();

      rpc.TestingCard.SetLevelAsync(CardName.FromRawValue(originalCardName), level, result =>
      {
      },
      result =>
      {
        Trace.Error("ClearCardGrindAsync is Failed: ", result.msg);
      });

      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Rebuilds both lists before showing the window, so missions completed since the last visit
    /// drop out.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OpenDailyMissionWindow()
    {
      for (;;)
      {
        InitializeDailyMissionMenu();
        break;
      }
      for (;;)
      {
        InitializeQuestMenu();
        break;
      }
      dailyMissionWindow.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Close DailyMission Window")]
    void OnCloseDailyMissionWindow(MVUIInputModule.MVUIClick msg)
    {
      dailyMissionWindow.SetActive(false);
    }

    /// <summary>
    /// Adds progress to the mission named after the last '*' in the caption. Empty or non-numeric
    /// amounts yield the second argument, 1. On RPC success both lists are rebuilt so the entries
    /// stay current.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Clear Selected DailyMission")]
    void OnClearMissionButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var amount = StringExtMethod.ToInt(inputDailyMissionAmount.text, 1);

        var name = dailyMissionListDropdown.captionText.text.Split('*').Last();

        var rpc = GameSystem.FindModule<RPCModule>();

        rpc.Testing.AddDailyMissionObjectiveCountAsync(name, amount, result =>
        {
          InitializeDailyMissionMenu();
          InitializeQuestMenu();
        },
        result =>
        {
          Trace.Error("AddDailyMissionObjectiveCountAsync is Failed: ", result.msg);
        });

        FlashApplyText("APPLIED!");
        break;
      }
    }

    /// <summary>
    /// Rebuilds the quest target from the seven caption fields and refuses captions with fewer. An
    /// empty sixth field is sent as null, and the fifth field must name an ObjectiveType member for
    /// Enum.Parse.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Clear Selected Quest")]
    void OnClearQuestButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var amount = StringExtMethod.ToInt(inputQuestAmount.text, 1);

        var splitName = questListDropdown.captionText.text.Split('*');

        if (splitName.Length < 7) return;

        var questName = splitName[6].IsNullOrEmpty() ? null : splitName[6];

        var rpc = GameSystem.FindModule<RPCModule>();

        rpc.Testing.AddQuestObjectiveCountAsync(splitName[3], splitName[4], (ObjectiveType)Enum.Parse(typeof(ObjectiveType), splitName[5]), questName, amount, result =>
        {
          InitializeDailyMissionMenu();
          InitializeQuestMenu();
        },
        result =>
        {
          Trace.Error("AddQuestObjectiveCountAsync is Failed: ", result.msg);
        });

        FlashApplyText("APPLIED!");
        break;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OpenAttendanceWindow()
    {
      attendanceWindow.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Close Attendance Window")]
    void OnCloseAttendanceWindow(MVUIInputModule.MVUIClick msg)
    {
      attendanceWindow.SetActive(false);
    }

    /// <summary>
    /// Passes true to ResetAttendance; the today-only handler below passes false.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/ResetAllAttendance")]
    void OnResetAllAttendanceButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var module = GameSystem.FindModule<TestingModule>();

        if (module != null)
        {
          module.ResetAttendance(true);
        }
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/ResetTodayAttendance")]
    void OnResetTodayAttendanceButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var module = GameSystem.FindModule<TestingModule>();

        if (module != null)
        {
          module.ResetAttendance(false);
        }
        break;
      }
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// The three add handlers differ only in the count passed to AddAttendance: 1, 5 or 10.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/AddAttendance1")]
    void OnAddAttendance1Button(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var module = GameSystem.FindModule<TestingModule>();

        if (module != null)
        {
          module.AddAttendance(1);
        }
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/AddAttendance5")]
    void OnAddAttendance5Button(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var module = GameSystem.FindModule<TestingModule>();

        if (module != null)
        {
          module.AddAttendance(5);
        }
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/AddAttendance10")]
    void OnAddAttendance10Button(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var module = GameSystem.FindModule<TestingModule>();
        if (module == null) break;

        module.AddAttendance(10);
        break;
      }
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Looks up each deck code field only while it is null, so repeated calls keep the references
    /// they already hold.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void InitializeAddDeck()
    {
      if (addDeckCode == null)
      {
        addDeckCode = addDeckWindow.FindChild<InputField>("ButtonGroup_R/Add Deck/DeckCode Input");
      }

      if (createdDeckCode == null)
      {
        createdDeckCode = addDeckWindow.FindChild<InputField>("ButtonGroup_R/Add Deck/DeckCode Output");
      }
    }

    /// <summary>
    /// Shows the window only while MVStateModule is in the DeckEditor state; in any other state the
    /// call hides it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OpenAddDeckWindow()
    {
      var module = GameSystem.FindModule<MVStateModule>();

      addDeckWindow.SetActive(module.CurrentState == MVStateModule.State.DeckEditor);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Close Add Deck Window")]
    void OnCloseAddDeckWindow(MVUIInputModule.MVUIClick msg)
    {
      addDeckWindow.SetActive(false);
    }

    /// <summary>
    /// Decodes the typed deck code into card IDs and asks the deck editor to add them. A null or
    /// empty result sends nothing and shows no flash.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Apply Add Deck")]
    void OnAddDeckApplyButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var cardIds = DeckCodeHelper.Decode(addDeckCode.text);

        for (;;)
        {
          if (cardIds.IsNullOrEmpty()) break;

          var OutMsg = new UI.DeckEditor.DeckEditorMessage.AddDeckByDeckCode();
          OutMsg.CardIds = cardIds;
          OutMsg.Dispatch();
          FlashApplyText("APPLIED!");
          break;
        }
        break;
      }
    }

    /// <summary>
    /// Encodes the current deck into a code, skipping cards that CardDataRepository cannot find. If
    /// encoding returns nothing, the output field keeps its previous text.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Apply Create DeckCode")]
    void OnCreateDeckCodeButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var module = GameSystem.FindModule<DeckModule>();
        var cards = module.CurrentDeckInfo.Cards;
        var decode = new List<CardData>();

        foreach (var cardInfo in cards)
        {
          var data = CardDataRepository.GetCardData(cardInfo.CardName);

          if (data == null)
            continue;

          decode.Add(data);
        }

        var result = DeckCodeHelper.Encode(decode);

        if (result.IsNullOrEmpty()) break;

        createdDeckCode.text = result;
        break;
      }
    }

    /// <summary>
    /// Sends the score only when the arena reports itself playable, with its message suppressed,
    /// and, if ArenaModule is registered, when the player already has a tier.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Set Arena Score")]
    void OnSetArenaScoreButton(MVUIInputModule.MVUIClick msg)
    {
      var query = new ArenaModule.Playable();

      query.ShowMessage = false;

      if (!query.Query())
      {
        return;
      }

      var arenaModule = GameSystem.FindModule<ArenaModule>();

      if (arenaModule != null && arenaModule.MyTier.IsNullOrEmpty())
      {
        return;
      }

      var text = inputArenaScore.text;

      if (text.IsNullOrEmpty())
      {
        return;
      }
      var score = 0;

      if (!int.TryParse(text, out score))
      {
        return;
      }

      var outMsg = new TestingModule.SetArenaScore();
      outMsg.Score = score;

      outMsg.Dispatch();

      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Applies the same checks as the score handler, then sets the daily win count.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Set Arena Win")]
    void OnSetArenaWinButton(MVUIInputModule.MVUIClick msg)
    {
      var query = new ArenaModule.Playable();

      query.ShowMessage = false;

      if (!query.Query())
      {
        return;
      }

      var arenaModule = GameSystem.FindModule<ArenaModule>();

      if (arenaModule != null && arenaModule.MyTier.IsNullOrEmpty())
      {
        return;
      }

      var text = inputArenaWin.text;

      if (text.IsNullOrEmpty())
      {
        return;
      }
      var score = 0;

      if (!int.TryParse(text, out score))
      {
        return;
      }

      var outMsg = new TestingModule.SetArenaDailyWinCount();
      outMsg.WinCount = score;

      outMsg.Dispatch();

      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Receive Daily Reward")]
    void OnReceiveDailyRewardButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var testingModule = GameSystem.FindModule<TestingModule>();

        if (testingModule != null)
        {
          testingModule.ReceiveDailyReward();
        }
        break;
      }
      FlashApplyText("APPLIED!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OpenGuildWindow()
    {
      guildWindow.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Close Guild Window")]
    void OnCloseGuildWindow(MVUIInputModule.MVUIClick msg)
    {
      guildWindow.SetActive(false);
    }

    /// <summary>
    /// Empty text does nothing. Negative values are refused, while non-numeric text falls back to 0
    /// and is still dispatched as an exp grant of 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Add GuildExp")]
    void OnAddGuildExpButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var exp = 0;

        for (;;)
        {
          if (inputAddGuildExp.text.IsNullOrEmpty())
          {
            return;
          }
          exp = StringExtMethod.ToInt(inputAddGuildExp.text, 0);

          if (exp < 0) return;

          var OutMsg = new TestingModule.AddGuildExp();

          OutMsg.AddExp = exp;
          OutMsg.Dispatch();
          FlashApplyText("APPLIED!");
          break;
        }
        break;
      }
    }

    /// <summary>
    /// Empty text, or any value that parses to 0 or less, is refused. The flash is shown even when
    /// no TestingModule is registered.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Set Guild Level")]
    void OnSetGuildLevelButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var inputLevel = 0;

        for (;;)
        {
          if (inputSetGuildLevel.text.IsNullOrEmpty())
          {
            return;
          }
          inputLevel = StringExtMethod.ToInt(inputSetGuildLevel.text, 0);

          if (inputLevel <= 0) return;

          var testingModule = GameSystem.FindModule<TestingModule>();

          if (testingModule != null)
          {
            testingModule.SetGuildLevel(inputLevel);
          }
          break;
        }

        FlashApplyText("APPLIED!");
        break;
      }
    }

    /// <summary>
    /// Joins the dummy user with the typed index, which must be above 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Join Dummy User")]
    void OnJoinDummyUserToGuildButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        for (;;)
        {
          if (inputJoinDummyUser.text.IsNullOrEmpty())
          {
            return;
          }

          var dummyUserIndex = StringExtMethod.ToInt(inputJoinDummyUser.text, 0);

          if (dummyUserIndex <= 0) return;

          var testingModule = GameSystem.FindModule<TestingModule>();

          if (testingModule != null)
          {
            testingModule.JoinDummyUserToGuild(dummyUserIndex);
          }

          FlashApplyText("APPLIED!");
          break;
        }
        break;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Remove Card Request")]
    void OnRemoveCardRequestButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        var testingModule = GameSystem.FindModule<TestingModule>();

        if (testingModule != null)
        {
          testingModule.RemoveCardRequest();
        }
        break;
      }
      FlashApplyText("APPLIED!");
    }

    /// <summary>
    /// Counts of 0 are accepted here, unlike the guild level and dummy user inputs, which must be
    /// above 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Handler("Test/Set Daily Card Donation Count")]
    void OnSetDailyCardDonationCountButton(MVUIInputModule.MVUIClick msg)
    {
      for (;;)
      {
        for (;;)
        {
          if (inputSetDailyCardDonationCount.text.IsNullOrEmpty())
          {
            return;
          }
          var count = StringExtMethod.ToInt(inputSetDailyCardDonationCount.text, 0);

          if (count < 0) return;

          var testingModule = GameSystem.FindModule<TestingModule>();

          if (testingModule != null)
          {
            testingModule.SetDailyCardDonationCount(count);
          }
          break;
        }

        FlashApplyText("APPLIED!");
        break;
      }
    }
  }
}
