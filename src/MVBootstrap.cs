/*
 * Boots the game by overriding the Bootstrap hooks: it registers a low-memory handler, sets up the
 * Unity runtime, layers configuration assets, configures logging, tweening, frame rate and
 * language, and then registers the game's modules with GameSystem. InitializeEnvironment loads
 * configuration before anything else reads it, and the module-registration helpers read flags and
 * values from that configuration. Some modules are registered only when a config flag is on, in
 * the editor, or when a type named after the build host exists in the script assembly.
 */
using Melvezo;
using DG.Tweening;
using UnityEngine;
using ZenviRen;
using ZenviRen.UI.Modal;
using ZenviRen.Localization;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using ZenviRen.ReddotIndicator;
using ZenviRen.UI;
using ZenviRen.Data;
using ZenviRen.Presentation;

public class MVBootstrap : Bootstrap
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void LowMemoryCallback()
	{
		UnityEngine.Debug.LogWarning("LowMemory Warning! : UnloadAll EffectPrefabPool & PrefabPool");
		EffectPrefabPool.UnloadAll();
		PrefabPool.UnloadAll();
		DOTween.ClearCachedTweens();
		Resources.UnloadUnusedAssets();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public MVBootstrap()
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void BeginHook()
	{
		// Register Low Memory Callback
		Application.lowMemory += LowMemoryCallback;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void InitializeSystem()
	{
		// The object is looked up by name, so it must exist in the first loaded scene;
		// DontDestroyOnLoad keeps it alive across later scene loads.
		GameObject execution = GameObject.Find("Execution");
		UnityEngine.Object.DontDestroyOnLoad(execution);
		Platform.Initialize();

		GameSystem.Initialize();
		GameSystem.ModuleManager.UseProfiler = false;

		// With both auto-simulation flags off, 3D and 2D physics advance only when Simulate is
		// called explicitly.
		UnityEngine.Physics.autoSimulation = false;
		UnityEngine.Physics2D.autoSimulation = false;

        DB.PreAssetBundleInit();
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void InitializeEnvironment()
	{
        // Configuration is loaded first because the steps after it read GameSystem.Config: the
        // logger, the runtime script, the debug menu and the language.
        LoadConfigAsset();

		ConfigureLogger();

        ConfigureRuntimeScript();
		ConfigureDebugEnvironment();
		ConfigureLibraries();
		Configure60Frame();
        ConfigureLanguage();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void InitializeAssemblyCatalog(AssemblyCatalog catalog)
	{
		
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void InitializeWatcher()
	{
		// Dev variable groups are registered and then filled from config, only when UseDevVariable
		// is on.
		if (GameSystem.IsConfigOn("UseDevVariable"))
		{
			GameSystem.Watcher.RegisterDevVariableGroups();
			GameSystem.Config.ApplyToDevVariable();
		}
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void InitializeModule()
	{
		// Module
        GameSystem.RegisterModule(new ErrorHandlingModule());
		GameSystem.RegisterModule(new MVSceneLoadModule());
        GameSystem.RegisterModule(new ModalModule());
		GameSystem.RegisterModule(new ZenviRen.NativeConnectorModule());
        GameSystem.RegisterModule(new WaitingIndicatorModule());
        GameSystem.RegisterModule(new MessagePopupModule());

		// These helpers run after the core modules above, and registration order follows the call
		// order here. The one exception is the input module, which is registered with
		// ModulePriority.Early.
		ConfigureInputModules();
		ConfigureDevModules();
		ConfigureNetworkModules();

		ConfigureViewModules();
		ConfigureLogicModules();
		ConfigurePersonalDevModules();
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ConfigureInputModules()
	{
		MVInputModule inputModule = new MVInputModule();
		// Each drag threshold comes straight from an integer config value.
		inputModule.DragThreshold = GameSystem.Config.GetInt("DragThreshold");
		inputModule.DragThresholdHorizontal = GameSystem.Config.GetInt("DragThresholdHorizontal");
		inputModule.DragThresholdVertical = GameSystem.Config.GetInt("DragThresholdVertical");
		Input.multiTouchEnabled = false;

		GameSystem.RegisterModule(inputModule, ModulePriority.Early);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ConfigureNetworkModules()
	{
		GameSystem.RegisterModule(new ZenviRen.AssetBundle.AssetBundleModule());
        ConfigureNetworkData();
        // An existing toy module held by IxmeZa.RestartManager is registered again instead of a
        // new one being built. AllowGuest is true only when running as an iPhone player.
        if (GameSystem.IsConfigOn("UseToy", true))
		{
			if (IxmeZa.RestartManager.toyModule == null)
			{
				var toyModule = new ToyModule();
				toyModule.SenderId = "YOUR_PUSH_SENDER_ID"; // From GoogleServices.json (.client_id.oath_client.client_id) in server repository of MV.
				toyModule.AllowGuest = Application.platform == RuntimePlatform.IPhonePlayer;
				toyModule.AllowPushService = true;

				GameSystem.RegisterModule(toyModule);

				// Uses whatever TargetLanguage holds when this runs; ConfigureLanguage is what
				// sets it.
				toyModule.SetLocale(DB.LocalizationDataRepository.TargetLanguage);
			}
			else
			{
				GameSystem.RegisterModule(IxmeZa.RestartManager.toyModule);
			}
		}
		GameSystem.RegisterModule(new AnalyticsModule());
		GameSystem.RegisterModule(new HttpModule());
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ConfigureNetworkData()
	{
		GameSystem.RegisterModule(new MVTCG.Network.ServerDataModule());
		GameSystem.RegisterModule(new LoginModule());
		GameSystem.RegisterModule(new PlayerPrefsModule());
		GameSystem.RegisterModule(new LiveNoticeModule());
		GameSystem.RegisterModule(new FriendModule());
		GameSystem.RegisterModule(new DuelRequestModule());
		GameSystem.RegisterModule(new CardModule());
		GameSystem.RegisterModule(new CardLevelUpModule());
		GameSystem.RegisterModule(new DeckModule());
		GameSystem.RegisterModule(new CardRenewalModule());
		GameSystem.RegisterModule(new StoryModule());
		GameSystem.RegisterModule(new StoryHistoryModule());
		GameSystem.RegisterModule(new MoneyModule());
		GameSystem.RegisterModule(new RankingManagerModule());
		GameSystem.RegisterModule(new TestingModule()); //for test.
		GameSystem.RegisterModule(new BoosterModule());
		GameSystem.RegisterModule(new MailModule());
		GameSystem.RegisterModule(new ArenaModule());
		GameSystem.RegisterModule(new RankingArenaModule());
		GameSystem.RegisterModule(new RewardModule());
		GameSystem.RegisterModule(new ZenviRen.DailyMission.DailyMissionMainModule());
		GameSystem.RegisterModule(new ZenviRen.DailyMission.DailyMissionController());
		GameSystem.RegisterModule(new ShopModule());
		GameSystem.RegisterModule(new EventNewsModule());
		GameSystem.RegisterModule(new EventModeModule());
		GameSystem.RegisterModule(new ProgressRewardModule());
		GameSystem.RegisterModule(new GuildHandlerModule());
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ConfigureViewModules()
	{
		// Presenetaion
		Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;

		GameSystem.RegisterModule(new FpsModule());
		GameSystem.RegisterModule(new CardViewImageRenderModule());
		GameSystem.RegisterModule(new GraphicsConfigModule());
		GameSystem.RegisterModule(new PresentationHandlingModule());
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ConfigureLogicModules()
	{
		GameSystem.RegisterModule(new MVStateModule());
		GameSystem.RegisterModule(new MVUIInputModule());
		GameSystem.RegisterModule(new CollectionModule());
		GameSystem.RegisterModule(new AlertGoalModule());
		GameSystem.RegisterModule(new ReddotIndicatorModule());
		GameSystem.RegisterModule(new ReddotLoader());
		GameSystem.RegisterModule(new ReddotController());
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ConfigureDevModules()
	{
		GameSystem.RegisterModule(new BuiltInDevCommandModule());

		// AniGifModule and DevEnvironmentModule exist only inside the Unity editor, never in
		// player builds.
		if (Application.isEditor)
		{
			GameSystem.RegisterModule(new AniGifModule());
			GameSystem.RegisterModule(new DevEnvironmentModule());
		}

		GameSystem.RegisterModule(new GameDevAssistsModule());
		// The module is named by a string and resolved at runtime instead of being constructed
		// here.
		GameSystem.DynamicRegisterModule("ZenviRen.SampleRuntimeModule");
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ConfigurePersonalDevModules()
	{
		// Runs only when PersonalDev is on and BuildHost is non-empty. The host is turned into a
		// type name, so "build_box-01" becomes "Build_box" and then "Build_boxDevModule".
		if (GameSystem.IsConfigOn("PersonalDev") == false)
			return;

		string buildHost = GameSystem.Config["BuildHost"];
		if (buildHost.IsNullOrEmpty())
			return;

		buildHost = ToCodeName(buildHost);
		Assembly assem = UnityAssembly.Script;
		RegisterDevModule(assem, buildHost + "DevModule");
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RegisterDevModule(Assembly assem, string moduleName)
	{
		// Assembly.GetType needs the full namespace-qualified name, so the dev module type must
		// live in the global namespace. A missing type, or one that is not an IModule, is skipped
		// silently.
		Type moduleType = assem.GetType(moduleName);
		if (moduleType == null)
			return;

		// Activator.CreateInstance needs a public parameterless constructor and throws if there is
		// none.
		IModule module = Activator.CreateInstance(moduleType) as IModule;
		if (module == null)
			return;

		GameSystem.RegisterModule(module);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private string ToCodeName(string str)
	{
		// Takes the first run of letters, digits and underscores: "build_box-01" yields
		// "build_box". If nothing matches, the input is kept unchanged. An empty result gives
		// string.Empty.
		Regex regex = new Regex("[a-zA-Z0-9_]+");
		Match match = regex.Match(str);
		if (match.Success)
		{
			str = match.Value;
		}

		if (str.Length < 1)
			return string.Empty;

		// The first letter is upper-cased and the rest lower-cased, so "BUILD_BOX" becomes
		// "Build_box".
		string firstChar = char.ToUpper(str[0]).ToString();
		string remainMoreChar = str.ToLower().Substring(1);
		return firstChar + remainMoreChar;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void LoadConfigAsset()
	{
		// Loads in order: built-in config, build config, CommonConfig, the variant asset, and then
		// the PersonalDev asset when that flag is on. Variant is read only after the first three
		// loads, so any of them can supply it.
		Config config = GameSystem.Config;
		config.LoadBuiltInConfig();
		config.LoadBuildConfig();

		ConfigAsset commonConfigAsset = Resources.Load<ConfigAsset>("CommonConfig");
		config.Load(commonConfigAsset);

		string variant = config["Variant"];
		ConfigAsset variantConfigAsset = Resources.Load<ConfigAsset>("VariantConfig_" + variant);
		config.Load(variantConfigAsset);

		if (GameSystem.IsConfigOn("PersonalDev"))
		{
			ConfigAsset devVariantConfigAsset = Resources.Load<ConfigAsset>("VariantConfig_PersonalDev");
			if (devVariantConfigAsset != null)
			{
				config.Load(devVariantConfigAsset);
				// DirectiveToConfig.Apply runs only when the PersonalDev asset was found and
				// loaded.
				DirectiveToConfig.Apply();
			}
			else
			{
				UnityEngine.Debug.LogWarning("There exist No VariantConfig_PersonalDev.asset");
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ConfigureLogger()
	{
		// The storage and Unity outputs are always registered; the file log is added only when
		// EnableFileLog is on, writing to Logs/Log.txt under the project path.
		StorageLogOutput.Register(50);

		UnityLogOutput.Register();

		if (GameSystem.IsConfigOn("EnableFileLog"))
		{
			bool useTimestampName = GameSystem.IsConfigOn("UseFileLogTimestampName");
			FileLogOutput.Register(UnityPath.ProjectToFullPath("Logs/Log.txt"), true, useTimestampName);
		}

		// In Release builds, unless DebugLogForceOn is set, the filter is raised to Error so that
		// ordinary logs and warnings are dropped.
		if (GameSystem.Config.Get("FeatureMatrix") == "Release" && GameSystem.Config.GetBool("DebugLogForceOn", false) == false)
		{
			UnityEngine.Debug.unityLogger.filterLogType = LogType.Error;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ConfigureDebugEnvironment()
	{
		// The key binding and the click binding are both driven by the single EnableDebugMenu
		// flag.
		GameSystem.CommandManager.UseKeyBind = GameSystem.IsConfigOn("EnableDebugMenu");
		GameSystem.CommandManager.UseClickBind = GameSystem.IsConfigOn("EnableDebugMenu");
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ConfigureLibraries()
	{
		// Sets DOTween's initial capacity to 100 tweeners and 40 sequences.
		DOTween.Init().SetCapacity(100, 40);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ConfigureRuntimeScript()
	{
        string minSourceModTimeText = GameSystem.Config.Get("MinSourceModTime");
		DateTime minDllModTime;
		if (minSourceModTimeText.IsNullOrEmpty() == false)
		{
			// The text must be an Int64 in DateTime binary form. long.Parse throws on anything
			// that is not numeric, and an empty value leaves MinInputModTime unset.
			minDllModTime = DateTime.FromBinary(long.Parse(minSourceModTimeText));
			GameSystem.RuntimeAssembly.MinInputModTime = minDllModTime;
		}

        MVRuntimeScriptDllSetting runtimeScriptSetting = new MVRuntimeScriptDllSetting();
		GameSystem.RuntimeAssembly.Initialize(runtimeScriptSetting);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Configure60Frame()
	{
		// Without vsync the frame rate is capped at 60. With vsync on, -1 leaves the rate to the
		// platform default and the vsync setting.
		Application.targetFrameRate = (QualitySettings.vSyncCount == 0) ? 60 : -1;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ConfigureLanguage()
    {
		// Priority runs: the saved TargetLanguage preference, then the config Language name, then
		// the system language. Only that last path is checked against LanguageList.
		if (PlayerPrefs.HasKey("TargetLanguage"))
		{
			DB.LocalizationDataRepository.TargetLanguage = (Language)PlayerPrefs.GetInt("TargetLanguage");
			return;
		}

		string configLang = GameSystem.Config.Get("Language");
		if (Enum.IsDefined(typeof(Language), configLang))
		{
			DB.LocalizationDataRepository.TargetLanguage = (Language)Enum.Parse(typeof(Language), configLang);
			return;
		}

        // English is the fallback for any system language the switch below does not map.
        Language lang = Language.English;

		switch (Application.systemLanguage)
		{
			case SystemLanguage.French:
				lang = Language.French;
				break;
			case SystemLanguage.German:
				lang = Language.German;
				break;
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
				lang = Language.Simplified_Chinese;
				break;
			case SystemLanguage.ChineseTraditional:
				lang = Language.Traditional_Chinese;
				break;
			case SystemLanguage.Japanese:
				lang = Language.Japanese;
				break;
			case SystemLanguage.Korean:
				lang = Language.Korean;
				break;
			case SystemLanguage.Spanish:
				lang = Language.Spanish;
				break;
			case SystemLanguage.Portuguese:
				lang = Language.Portuguese;
				break;
			case SystemLanguage.Thai:
				lang = Language.Thai;
				break;
		}

		if (GameSystem.Config.Contain("LanguageList"))
		{
			// The list is split on commas and spaces. With "English, Korean", a Thai system
			// language is missing from the list, so the result falls back to English.
			var langArr = GameSystem.Config.Get("LanguageList").Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if(langArr.Contains(lang.ToString()) == false)
				lang = Language.English;
		}
		DB.LocalizationDataRepository.TargetLanguage = lang;
    }
}
