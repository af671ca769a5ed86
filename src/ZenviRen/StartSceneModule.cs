/*
 * Drives the app's start-up as one coroutine chain that OnRegistered starts and does not wait for.
 * The chain loads helper scenes, starts the Toy login, fetches a per-platform server list over
 * HTTP, lets the user pick a server, and takes a waiting-line ticket. It then connects RPC, checks
 * the client version, logs in, prepares asset bundles, loads the main UI scene and routes the
 * player by the login result. The steps talk to other modules through dispatched messages and wait
 * for their replies. They share the targetServer and abortLoading fields, so LoadConnectionInfo
 * must set targetServer before any later step reads it. Failures open a dialog whose confirm
 * dispatches RetryConfirmed, and the waiting step resumes on that message.
 */
using Melvezo;
using ZenviRen.AssetBundle;
using ZenviRen.UI.Modal;
using MVTCG.Network;
using Newtonsoft.Json;
using SilvervineServerEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityPlatform = Melvezo.UnityPlatform;
using xxHashSharp;
using UnityToy = Melvezo.ToyModule;
using UnityUI = UnityEngine.UI;
using ZenviRen.Localization;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    /// <summary>
    /// Registering this module is what starts loading; its other members are coroutines run through
    /// Chore.
    /// </summary>
    internal class StartSceneModule : Melvezo.Module
    {
        /// <summary>
        /// One server-list entry, filled by Json.NET from the server-list response. Open false
        /// means the server is in maintenance between ClosedStartTime and ClosedEndTime.
        /// </summary>
        public class ServerData
        {
            public string GameServer;
            public bool Open;
            /// <summary>
            /// Raw value passed to Timestamp.FromRawValue, read as UTC and shown in local time in
            /// the maintenance message.
            /// </summary>
            public int ClosedStartTime;
            public int ClosedEndTime;
            public string ServerName;
            public string AssetServer;
            public string ComicsServer;
            public string TitleImageUrl;
            public string LocalizationDLCServer;
            /// <summary>
            /// Inverted before use: true sets NativeConnectorModule.UsePlugInDownloader to false in
            /// PrepareAssetBundles.
            /// </summary>
            public bool NoUsePlugInDownloader;
            /// <summary>
            /// Space-separated addresses, optionally followed by a number of seconds between
            /// waiting-line checks; TryEntryTicket_Request parses it.
            /// </summary>
            public string WaitingLineServerAddress;
        };

        /// <summary>
        /// Root of the server-list JSON; LoadConnectionInfo uses only the list that matches the
        /// build target.
        /// </summary>
        public class ServerListData
        {
            public List<ServerData> Ios;
            public List<ServerData> Android;
        };

        /// <summary>
        /// 앱 구동 환경을 확인해보니 Session이 만료되었을 때 타이틀로 이동.
        /// </summary>
        public class UserTokenInvalid : MessageBase
        { }

        /// <summary>
        /// 에러 발생 시 재시도 버튼 확인.
        /// </summary>
        class RetryConfirmed : MessageBase
        { }

        /// <summary>
        /// Assigned in the static constructor; the version-check dialog opens URL_GOOGLE_STORE.
        /// </summary>
        public static string URL_APPBOX;
        public static string URL_APPLE_STORE;
        public static string URL_GOOGLE_STORE;

        // inject
        [Injection]
        MVSceneLoadModule sceneLoadModule;

        // owning object
        [SceneObject("StartSceneCanvas/Background/Image")]
        UnityUI.Image titleImage;
        /// <summary>
        /// Found by name in OnRegistered; its parent panel stays hidden unless
        /// SetConnectionInfoText shows it.
        /// </summary>
        UnityUI.Text infoText;
        /// <summary>
        /// Set when the Toy login or the version check fails. LoadingSteps reads it only right
        /// after CheckToyLogin and right after CheckApplicationVersion.
        /// </summary>
        bool abortLoading = false;
        string serverListAddress;
        /// <summary>
        /// Null until LoadConnectionInfo finishes. That method only returns once this holds an
        /// entry whose Open is true, and later steps read it without a null check.
        /// </summary>
        ServerData targetServer;

        static StartSceneModule()
        {
            URL_APPBOX = "https://appbox.example";
            URL_APPLE_STORE = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID";
            URL_GOOGLE_STORE = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID";
        }

        /// <summary>
        /// Screen and plugin setup runs at once; LoadingSteps then runs as a separate chore after
        /// this method returns.
        /// </summary>
        public override void OnRegistered()
        {
            // 가끔 UI가 이상해서 검색해서 지정해줌.
            infoText = GameObject.Find("InfoText").GetComponent<UnityEngine.UI.Text>();
            // CheckDefaultFont's return value is used as the Text whose content is cleared.
            FontManager.CheckDefaultFont(infoText).text = string.Empty;
            // Hides the debug connection-info panel until SetConnectionInfoText decides to show
            // it.
            infoText.transform.parent.SetActive(false);

            SetScreenNotToSleep();

            KillSplash();

            GameSystem.RegisterModule(new ResolutionModule());

            InitTapjoy();

            // 로딩 시작
            Chore.Execute(LoadingSteps());
        }

        /// <summary>
        /// Looks through every loaded Texture2D, hidden ones included, and unloads only those whose
        /// name matches exactly (ordinal compare); hideFlags is reset to None before UnloadAsset is
        /// called.
        /// </summary>
        private void KillSplash()
        {
            UnityEngine.Texture2D[] textures = Resources.FindObjectsOfTypeAll<Texture2D>();
            foreach (Texture2D texture in textures)
            {
                if (texture.name.Equals("UnitySplash-cube", StringComparison.Ordinal))
                {
                    texture.hideFlags = UnityEngine.HideFlags.None;
                    Resources.UnloadAsset(texture);
                }
            }
        }

        private void SetScreenNotToSleep()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        /// <summary>
        /// Runs only while not connected. The prefab is loaded from Resources and instantiated, and
        /// the instance is renamed because Unity adds "(Clone)" to instantiated names. Connect is
        /// called afterwards.
        /// </summary>
        void InitTapjoy()
        {
            if (!TapjoyUnity.Tapjoy.IsConnected)
            {
                var tapjoyPrefab = Resources.Load<GameObject>("Prefabs/TapjoyUnity");
                var tapjoyObject = GameObject.Instantiate(tapjoyPrefab);
                tapjoyObject.transform.name = "TapjoyUnity";
                
                TapjoyUnity.Tapjoy.Connect();
            }
        }

        /// <summary>
        /// 로딩 시퀀스
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadingSteps()
        {
            // 서브 씬 로드
            yield return LoadSubScenes();

            // 토이 연결
            yield return ToyLogin();

            // 컨피그 통해서 접속 정보 확인
            yield return LoadConnectionInfo();

            // 토이 로그인
            yield return CheckToyLogin();

            // Checked after CheckToyLogin, by which time LoadConnectionInfo has already chosen a
            // server; a failed Toy login stops here before any ticket or RPC work.
            if (abortLoading)
                yield break;

            // 입장 티켓 수신
            yield return TryEntryTicket_Request();

            // 서버 연결
            yield return ConnectRPC();

            // 클라이언트 버전 확인
            yield return CheckApplicationVersion();

            // Checked after the version check; the waiting-line ticket and RPC connection already
            // exist at this point, but the ticket is not submitted and the login is not attempted.
            if (abortLoading)
                yield break;

            // 입장 티켓 제출
            yield return TrySubmitEntryTicket();

            // 서버 로그인
            WaitForReturn<LoginModule.LoginRequest> loginResult = WaitFor.Return(TryLogin_request());
            // WaitFor.Return wraps the login coroutine so that, once this yield ends, Value holds
            // the finished LoginRequest. Its IsTutorialEnd feeds bundle preparation, and the whole
            // request is handed to TryLogin_other.
            yield return loginResult;

            // Bundle 처리
            yield return PrepareAssetBundles(loginResult.Value.IsTutorialEnd);

            // 로딩 시서브 씬 로드
            yield return LoadSubScenesAfterAssetBundleReady();

            // 가능한 같은 타이틀 사용할 수 있게 최대한 긁어옴. 이후는 DLC 다운하면 자동으로 바뀜.
            Chore.Execute(UI.TitleWebImageHelper.DownloadTitleImage(targetServer.TitleImageUrl));

            // 서버 로그인 후 로그인 중요 데이터 처리
            yield return TryLogin_other(loginResult.Value);

            // Hides the info panel only after login handling has ended, including any wait on the
            // error dialog's confirm.
            infoText.transform.parent.SetActive(false);
        }

        /// <summary>
        /// 서브 신 로드
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadSubScenes()
        {
            // Each scene is loaded, then the wait for its LoadCompleted message, filtered by scene
            // name, is awaited. The modules that depend on that scene are registered only after
            // that wait.
            sceneLoadModule.Load("SoundScene");

            var loadSound = WaitFor.Message<MVSceneLoadModule.LoadCompleted>("SoundScene");
            yield return loadSound;

            GameSystem.RegisterModule(new SoundSceneController(), ModulePriority.Default);
            GameSystem.RegisterModule(new Sound.SoundModule(), ModulePriority.Default);
            GameSystem.RegisterModule(new Presentation.SceneTransition(), ModulePriority.Default);
            // DebugInfo loads after the sound modules are registered, and
            // DebugInfoCanvasController is registered after it; SetConnectionInfoText later looks
            // that controller up.
            sceneLoadModule.Load("DebugInfo");

            var loadDebugInfo = WaitFor.Message<MVSceneLoadModule.LoadCompleted>("DebugInfo");
            yield return loadDebugInfo;

            GameSystem.RegisterModule(new DebugInfoCanvasController(), ModulePriority.Default);
            GameSystem.RegisterModule(new LogCanvasController(), ModulePriority.Default);
        }

        /// <summary>
        /// 게임 서버 연결
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadConnectionInfo()
        {
            HttpModule.LoadRequest load = null;
            // The config value is a format string with the app version as {0}; for example
            // "list_{0}.json" with version 1.2.3 gives "list_1.2.3.json". A missing key yields an
            // empty address.
            serverListAddress = string.Format(GameSystem.Config.Get("ServerListAddress") ?? string.Empty, UnityEngine.Application.version);

            // The only exit is the yield break for an open target server. Every other outcome
            // falls through to the retry dialog and starts a fresh request.
            while (true)
            {
                // A new request is built on every pass. WriteCache is false, so the list is always
                // fetched from the network.
                load = new HttpModule.LoadRequest
                {
                    WebPath = serverListAddress,
                    WriteCache = false,
                };

                // Reset every pass. The suffix codes tell failures apart: 101 means the HTTP
                // request failed, 102 a JSON error, 103 any other exception and 104 no server
                // chosen.
                string loadError = string.Empty;

                yield return WaitFor.Reply(load);

                if (load.Success == false)
                {
                    loadError = string.Concat(LocalizationDataRepository.TranslateText("Text/StartScene/ServerData/Error"), " - 101");
                }
                // 연결 정보 디시리얼라이즈
                else
                {
                    ServerListData responseData = null;
                    try
                    {
                        string dataText = load.UTF8StringData;
                        responseData = JsonConvert.DeserializeObject<ServerListData>(dataText);
                    }
                    catch (JsonException jsonError)
                    {
                        UnityEngine.Debug.LogError("Connection Data Json Deserialize Fail. - " + jsonError);
                        loadError = string.Concat(LocalizationDataRepository.TranslateText("Text/StartScene/ServerData/Error"), " - 102");
                    }
                    catch (Exception exceptionError)
                    {
                        UnityEngine.Debug.LogError("Unexpected Error Occured. - " + exceptionError);
                        loadError = string.Concat(LocalizationDataRepository.TranslateText("Text/StartScene/ServerData/Error"), " - 103");
                    }

                    // Stays null when deserialization threw, so the dialog shows the 102 or 103
                    // message set in the catch blocks.
                    if (responseData != null)
                    {
                        List<ServerData> serverList = null;
                        // Targets other than Android and iOS, such as the editor, fall back to the
                        // Android list.
                        if (UnityPlatform.IsForAndroid)
                        {
                            serverList = responseData.Android;
                        }
                        else if (UnityPlatform.IsForIOS)
                        {
                            serverList = responseData.Ios;
                        }
                        else
                        {
                            Debug.LogWarning("서버 리스트 - 현재 유니티 타겟이 Android 또는 iOS가 아니므로 Android 대상 서버로 접속합니다.");
                            Debug.LogWarning("만약 AssetBundleSimulator를 사용하지 않는다면, 유니티 타겟을 반드시 바꿔주셔야 합니다(Android or iOS).");
                            serverList = responseData.Android;
                        }

                        // A single entry is taken even if it is closed, which then shows the
                        // maintenance message. With several entries and none open, targetServer
                        // keeps its earlier value, null on the first pass, which gives error 104.
                        if (serverList.Count == 1)
                        {
                            targetServer = serverList[0];
                        }
                        else if (serverList.Exists(item => item.Open))
                        {
                            // Closed entries are removed from the deserialized list in place, so
                            // popup Ids index this filtered list.
                            serverList.RemoveAll(item => !item.Open);

                            IEnumerator waitServerSelected = TryShowServerEndPointList(serverList);

                            yield return waitServerSelected;
                        }

                        if (targetServer == null)
                        {
                            loadError = string.Concat(LocalizationDataRepository.TranslateText("Text/StartScene/ServerData/Error"), " - 104");
                        }
                        else if (targetServer.Open)
                        {
                            // Leaves the retry loop and lets LoadingSteps continue with this
                            // server.
                            yield break;
                        }
                        else
                        {
                            // Both raw timestamps become UTC DateTimes, then local time; the
                            // localized text takes start as {0} and end as {1}.
                            TimeZone localZone = TimeZone.CurrentTimeZone;
                            DateTime targetStart = localZone.ToLocalTime(Timestamp.FromRawValue(targetServer.ClosedStartTime).ToDateTime(Timezone.UTC));
                            DateTime targetEnd = localZone.ToLocalTime(Timestamp.FromRawValue(targetServer.ClosedEndTime).ToDateTime(Timezone.UTC));

                            loadError = String.Format(LocalizationDataRepository.TranslateText("Text/StartScene/ServerData/Maintenance"), targetStart, targetEnd);
                        }
                    }
                }

                // Confirm dispatches RetryConfirmed, which the wait below consumes before the loop
                // repeats the whole fetch.
                ModalModule.OpenDialogueMessage openDialogueMessage = new ModalModule.OpenDialogueMessage();
                openDialogueMessage.Description = loadError;
                openDialogueMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/StartScene/ServerData/Retry");
                openDialogueMessage.OnConfirmAction = () => { new RetryConfirmed().Dispatch(); };
                openDialogueMessage.Color = FrameColor.Red;
                openDialogueMessage.Dispatch();

                var waitRetry = WaitFor.Message<RetryConfirmed>();
                yield return waitRetry;
            }
        }

        /// <summary>
        /// Asset Bundle 준비
        /// </summary>
        /// <returns></returns>
        IEnumerator PrepareAssetBundles(bool isTutorialEnd)
        {
            // Plugin downloader use follows the chosen server's NoUsePlugInDownloader flag,
            // inverted.
            GameSystem.FindModule<NativeConnectorModule>().UsePlugInDownloader = !this.targetServer.NoUsePlugInDownloader;

            var downloadStartFunnel = new Presentation.ReportFunnelMessage();
            downloadStartFunnel.FunnelInfo = "02_DownLoad_Start";
            downloadStartFunnel.Dispatch();

            var downloadStartTracking = new UnityToy.ZENMETIXTrackingEvent();
            downloadStartTracking.eventName = "Asset download start";
            downloadStartTracking.Dispatch();

            UI.ComicsWebImageHelper.SetServer(this.targetServer.ComicsServer, LocalizationDataRepository.TargetLanguage);
            Localization.LocalizationDataRepository.SetDlcServerUrl(this.targetServer.LocalizationDLCServer);

            // This local shadows the field, which is why the field is reached through this. A
            // non-empty OverrideAssetBundleServer config value wins over the server's AssetServer.
            string targetServer = !StringExtMethod.IsNullOrEmpty(GameSystem.Config.Get("OverrideAssetBundleServer")) ? GameSystem.Config.Get("OverrideAssetBundleServer") : this.targetServer.AssetServer;

            AssetBundleModule assetBundleModule = GameSystem.FindModule<AssetBundleModule>();
            // Initialize runs as its own chore. This coroutine waits for StartPlayMessage rather
            // than for that chore to end.
            Chore.Execute(assetBundleModule.Initialize(targetServer, isTutorialEnd));

            yield return WaitFor.Message<AssetBundleModule.StartPlayMessage>();

            // The completion funnel, Tapjoy placement and tracking event are sent only after
            // StartPlayMessage arrives.
            var reportFunnel = new Presentation.ReportFunnelMessage();
            reportFunnel.FunnelInfo = "03_DownLoad_Complete";
            reportFunnel.Dispatch();

            {
                var withdrawal = new UnityToy.CreateTapjoyPlacement();
                withdrawal.placementID = "AppLaunch1";
                withdrawal.Dispatch();
            }

            var eventTracking = new UnityToy.ZENMETIXTrackingEvent();
            eventTracking.eventName = "Asset download complete";
            eventTracking.Dispatch();
        }

        /// <summary>
        /// 서브 신 로드
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadSubScenesAfterAssetBundleReady()
        {
            // The wait is created before AssetBundleManager.LoadScene is called, so it is already
            // listening when the MainUI load starts.
            var loadMainUI = WaitFor.Message<MVSceneLoadModule.LoadCompleted>("MainUI");

            {
                var reportFunnel = new Presentation.ReportFunnelMessage();
                reportFunnel.FunnelInfo = "LoadSubScenes_Start";
                reportFunnel.Dispatch();
            }

            // Registered before MainUI loads, unlike the modules below, which wait for the scene.
            GameSystem.RegisterModule(new UserLevelDataModule(), ModulePriority.Default);

            AssetBundleManager.LoadScene("MainUI");

            yield return loadMainUI;

            GameSystem.RegisterModule(new MainUIModule(), ModulePriority.Default);
            GameSystem.RegisterModule(new AttendanceCheckModule(), ModulePriority.Default);

            {
                // Registers a TutorialModule only when none is registered yet, so an existing one
                // is never duplicated.
                TutorialModule tutorialModule = GameSystem.FindModule<TutorialModule>();

                // 혹시 튜토리얼 모듈이 없이 바로 때릴 때 필요할 수 있어서... 테스트 편의성
                if(tutorialModule == null)
                {
                    GameSystem.RegisterModule(new TutorialModule(), ModulePriority.Default);
                }
            }

            // UnlockController is added only when its static availability check passes.
            if (Unlock.UnlockController.IsAvailableUnlcok())
            {
                GameSystem.RegisterModule(new Unlock.UnlockController(), ModulePriority.Default);
            }

            GameSystem.RegisterModule(new UI.UIHistoryModule(), ModulePriority.Default);

            // Waits one frame after registering the UI modules before RemoveEmptyScenes runs.
            yield return null;

            Melvezo.SceneManagerEx.RemoveEmptyScenes();

            {
                var reportFunnel = new Presentation.ReportFunnelMessage();
                reportFunnel.FunnelInfo = "LoadSubScenes_End";
                reportFunnel.Dispatch();
            }
        }

        /// <summary>
        /// 토이 초기화
        /// </summary>
        /// <returns></returns>
        IEnumerator ToyLogin()
        {
            // Toy 접속.
            if (GameSystem.IsConfigOn("UseToy", true) && (UnityPlatform.IsAndroid || UnityPlatform.IsIOS))
            {
                // Starts the Toy session without waiting. The result is checked later in
                // CheckToyLogin, after the server list has been loaded.
                new UnityToy.StartToy() { force = false }.Dispatch();
            }

            yield break;
        }

        IEnumerator CheckToyLogin()
        {
            // Uses the same condition as ToyLogin. When Toy is off or the platform is not mobile,
            // the check passes with nothing to do.
            if (GameSystem.IsConfigOn("UseToy", true) && (UnityPlatform.IsAndroid || UnityPlatform.IsIOS))
            {
                UnityToy.RequestLoginState toyRequest = new UnityToy.RequestLoginState();
                // A failed state reply is not fatal on its own. The step then waits for
                // LoginFinished, and only a failed LoginFinished sets abortLoading.
                yield return WaitFor.Reply(toyRequest);
                if (!toyRequest.Success)
                {
                    ChoreSignalMessage<UnityToy.LoginFinished> toyWait = WaitFor.Message<UnityToy.LoginFinished>();
                    yield return toyWait;
                    if (!toyWait.Message.Success)
                    {
                        abortLoading = true;
                        yield break;
                    }
                }
            }
        }

        /// <summary>
        /// 입장 티켓 수신
        /// </summary>
        /// <returns></returns>
        IEnumerator TryEntryTicket_Request()
        {
            // UseWaitingLine defaults to on; an empty WaitingLineServerAddress skips the ticket
            // entirely.
            if (GameSystem.IsConfigOn("UseWaitingLine", true))
            {
                if (StringExtMethod.IsNullOrEmpty(targetServer.WaitingLineServerAddress))
                {
                    yield break;
                }

                // Example: "a b 5" splits into 3 tokens. The last parses as 5, so the delay is 5
                // seconds and 2 addresses remain. With "a 0.5" the delay is clamped up to 1. A
                // lone token is always treated as an address.
                string[] addresses = targetServer.WaitingLineServerAddress.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string address = string.Empty;
                int addressCount = addresses.Length;

                if (addressCount <= 0)
                {
                    yield break;
                }

                // 마지막 값이 숫자라면 대기열 확인 주기(초)로 사용
                float checkDelaySecond = 1f;
                if (addressCount > 1)
                {
                    float parsedDelay = 0f;
                    if (float.TryParse(addresses[addressCount - 1], out parsedDelay))
                    {
                        checkDelaySecond = Mathf.Max(parsedDelay, 1f);
                        addressCount--;
                    }
                }

                // The int overload of Random.Range excludes the upper bound, so the index falls in
                // 0 to addressCount-1 and a parsed delay token is never picked.
                address = addresses[UnityEngine.Random.Range(0, addressCount)];
                if (!StringExtMethod.IsNullOrEmpty(address))
                {
                    // When LoginModule is not registered, the address and delay are not stored,
                    // but the ticket request is still dispatched.
                    LoginModule loginModule = GameSystem.FindModule<LoginModule>();
                    if (loginModule != null)
                    {
                        loginModule.WaitingLineServerAddress = address;
                        loginModule.WaitingLineCheckDelaySecond = checkDelaySecond;
                    }

                    LoginModule.RecieveEntryTicketRequest request = new LoginModule.RecieveEntryTicketRequest();
                    // The reply's outcome is not inspected; loading continues whatever the ticket
                    // result.
                    yield return WaitFor.Reply(request, null);
                }
            }
            yield break;
        }

        /// <summary>
        /// 입장 티켓 제출
        /// </summary>
        /// <returns></returns>
        IEnumerator TrySubmitEntryTicket()
        {
            // Submitted only under the same UseWaitingLine setting that requested the ticket, and
            // again the reply is not inspected.
            if (GameSystem.IsConfigOn("UseWaitingLine", true))
            {
                LoginModule.SubmitEntryTicketRequest request = new LoginModule.SubmitEntryTicketRequest();
                yield return WaitFor.Reply(request, null);
            }
            yield break;
        }

        /// <summary>
        /// FeatureMatrix controls two things. If it is non-empty, the endpoint goes to the debug
        /// canvas. If it is anything but "Release", including missing, the on-screen panel shows
        /// when EnableDebugConnectionInfo is on.
        /// </summary>
        void SetConnectionInfoText(string serverEndPoint)
        {
            string finalServerEndpoint = GameSystem.Config.Get("FeatureMatrix");
            bool unlockable = GameSystem.IsConfigOn("EnableDebugConnectionInfo");

            if (StringExtMethod.IsNullOrEmpty(finalServerEndpoint) == false)
            {
                GameSystem.FindModule<DebugInfoCanvasController>().SetServerEndpointText(serverEndPoint);
            }

            if ((finalServerEndpoint != "Release") && unlockable)
            {
                infoText.transform.parent.SetActive(true);
                // The panel text is the endpoint on the first line and the FeatureMatrix value on
                // the second.
                FontManager.CheckDefaultFont(infoText).text = string.Format("{0}\n{1}", serverEndPoint, finalServerEndpoint);
            }
        }

        IEnumerator CheckApplicationVersion()
        {
            /// 1. 클라이언트 최소 버전 확인
            LoginModule.BinaryVersionCheckRequest checkRequest = new LoginModule.BinaryVersionCheckRequest();          
            // A failed check opens the update dialog and sets abortLoading, which ends
            // LoadingSteps.
            yield return WaitFor.Reply(checkRequest);

            if (!checkRequest.Success)
            {
                ModalModule.OpenDialogueMessage openDialogueMessage = new ModalModule.OpenDialogueMessage();
                openDialogueMessage.Description = LocalizationDataRepository.TranslateText("Text/Popup/VersionCheck/Description");
                openDialogueMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Popup/VersionCheck/Update");
                openDialogueMessage.OnConfirmAction = () => { Application.OpenURL(URL_GOOGLE_STORE); };
                // Confirm opens the store URL and then dispatches the same dialog again, so the
                // dialog reopens after every confirm.
                openDialogueMessage.OnConfirmAction += () => { openDialogueMessage.Dispatch(); };
                openDialogueMessage.Dispatch();

                abortLoading = true;
                yield break;
            }
        }

        /// <summary>
        /// An empty list leaves targetServer unchanged, and a one-entry list is taken directly
        /// without a popup.
        /// </summary>
        IEnumerator TryShowServerEndPointList(List<ServerData> targetServerList)
        {
            if (targetServerList.IsEmpty())
            {
                yield break;
            }
            else if (targetServerList.Count == 1)
            {
                targetServer = targetServerList[0];
                yield break;
            }

            // The name saved on the last successful pick, used to preselect a row in the popup.
            string previousSelectedServerName = PlayerPrefs.GetString("PreviouSelectedServerName", string.Empty);
            bool isExistPreviousSelectedServer = false;
            List<ModalModule.OpenServerListPopupMessage.ServerData> serverList = new List<ModalModule.OpenServerListPopupMessage.ServerData>();

            for (int i = 0; i < targetServerList.Count; i++)
            {
                // Entries with no GameServer are left out of the popup. Ids still use the original
                // index i, so a chosen Id maps straight back into targetServerList.
                if (targetServerList[i].GameServer.IsNullOrEmpty())
                {
                    continue;
                }

                // 서버 이름이 null이거나 ""일 경우 예외처리
                var serverName = targetServerList[i].ServerName;
                if (serverName.IsNullOrEmpty())
                {
                    // A missing name becomes "Server" plus the 1-based index; for example index 2
                    // gives "Server3". It is written back so the saved preference matches on later
                    // runs.
                    serverName = "Server" + (i + 1);
                    targetServerList[i].ServerName = serverName;
                }

                serverList.Add(new ModalModule.OpenServerListPopupMessage.ServerData
                {
                    ServerName = serverName,
                    GameServer = targetServerList[i].GameServer,
                    Id = i,
                });

                isExistPreviousSelectedServer = isExistPreviousSelectedServer || (previousSelectedServerName == serverName);
            }

            // A saved name that is not among the offered servers is cleared, so the popup gets no
            // selection that no row matches.
            if (isExistPreviousSelectedServer == false)
            {
                previousSelectedServerName = string.Empty;
            }

            ModalModule.OpenServerListPopupMessage msg = new ModalModule.OpenServerListPopupMessage
            {
                SelectedServerName = previousSelectedServerName,
                ServerList = serverList,
            };

            msg.Dispatch();
            ChoreSignalMessage<ResumeStartSceneLoadingAfterSelectServer> serverListPopupResult = WaitFor.Message<ResumeStartSceneLoadingAfterSelectServer>();

            yield return serverListPopupResult;

            // An Id of -1 or one past the list end leaves targetServer unchanged. On the first
            // pass that leaves it null, and the caller reports 104.
            if (serverListPopupResult.Message.Id != -1 && serverListPopupResult.Message.Id < targetServerList.Count)
            {
                targetServer = targetServerList[serverListPopupResult.Message.Id];

                PlayerPrefs.SetString("PreviouSelectedServerName", targetServer.ServerName);
            }

            // Waits one more update before returning to LoadConnectionInfo.
            yield return WaitFor.Update();
        }

        IEnumerator ConnectRPC()
        {
            GameSystem.RegisterModule(new NoticeBoardModule());

            // A non-empty OverrideServerEndpoint config value replaces the chosen server's
            // GameServer for both the debug text and the RPC connection.
            string overrideServer = !StringExtMethod.IsNullOrEmpty(GameSystem.Config.Get("OverrideServerEndpoint")) ? GameSystem.Config.Get("OverrideServerEndpoint") : targetServer.GameServer;

            SetConnectionInfoText(overrideServer);

            // The endpoint is set statically before the RPCModule is constructed and registered.
            RPCModule.SetServerEndpoint(overrideServer);

            RPCModule rpcModule = new RPCModule();

            GameSystem.RegisterModule(rpcModule);

            // Polls once per update until the new connection reports Idle.
            while (rpcModule.State != Connection.State.Idle)
            {
                yield return WaitFor.Update();
            }
        }
        
        /// <summary>
        /// Waits for the login reply, then returns the same request object so the caller can read
        /// Success, UserID, FailReason and the duel flags.
        /// </summary>
        IEnumerator<ChoreReturn<LoginModule.LoginRequest>> TryLogin_request()
        {
            LoginModule.LoginRequest loginReq = new LoginModule.LoginRequest();
            
            yield return (ChoreReturn<LoginModule.LoginRequest>)ChoreReturn.WaitFor.Reply(loginReq, null);

            yield return ChoreReturn.Return(loginReq);
        }

        /// <summary>
        /// 로그인이 핵심.
        /// </summary>
        /// <param name="loginReq"></param>
        /// <returns></returns>
        IEnumerator TryLogin_other(LoginModule.LoginRequest loginReq)
        {
            // The request's FinishLogin callback runs first, before the connection check.
            if (loginReq.FinishLogin != null)
            {
                loginReq.FinishLogin();
            }

            RPCModule rpcModule = GameSystem.FindModule<RPCModule>();
            // After login the RPC connection must be Idle. Otherwise a KickedByServer error is
            // dispatched one second later and this method stops without routing anywhere.
            if (rpcModule.State != Connection.State.Idle)
            {
                ConnectionErrorOccur error = new ConnectionErrorOccur();
                error.ErrorCode = Connect.ConnectionError.KickedByServer;
                error.Code = 0;
                error.DelayedDispatch(1f);

                yield break;
            }

            string abortMessage = string.Empty;

            long? toyUserID = null;

            if (loginReq.Success)
            {
                toyUserID = loginReq.UserID;
            }
            else
            {
                Debug.LogWarning("로그인 실패, reason: " + loginReq.FailReason);

                // FailReason is colon-separated, with the reason code first. For example
                // "UNDER_MAINTENANCE:s:e" gives 3 tokens, where s and e are raw timestamps.
                string[] tokens = loginReq.FailReason.Split(':');
                abortMessage = string.Empty;

                switch (tokens[0])
                {
                    case "BANNED_USER":
                        // Needs at least 3 tokens although only tokens[1] is read. With fewer,
                        // abortMessage stays empty and no dialog opens.
                        if (tokens.Length >= 3)
                        {
                            // 번역
                            TimeZone localZone = TimeZone.CurrentTimeZone;
                            // ToLong is given 0L as its fallback value for the raw timestamp
                            // string.
                            var bannedTime = localZone.ToLocalTime(Timestamp.FromRawValue(StringExtMethod.ToLong(tokens[1], 0L)).ToDateTime(Timezone.UTC));
                            // Built by hand as year/month/day hour:minute:second, with no zero
                            // padding.
                            string LocalizationDate = string.Format("{0}/{1}/{2} {3}:{4}:{5}", bannedTime.Year, bannedTime.Month, bannedTime.Day, bannedTime.Hour, bannedTime.Minute, bannedTime.Second);
                            TimeSpan offset = localZone.GetUtcOffset(bannedTime);

                            // Offset suffix examples: 0 hours gives " (UTC)", even if minutes are
                            // non-zero. +9:30 gives " (UTC+9:30)". A negative offset such as -3:30
                            // has negative minutes, so it takes the hours-only branch and gives "
                            // (UTC-3)".
                            if(0 == offset.Hours)
                            { 
                                LocalizationDate += " (UTC)";
                            }
                            else if(offset.Minutes > 0)
                            {
                                LocalizationDate += string.Format(" (UTC{0:+#;-#;0}:{1})",offset.Hours, offset.Minutes);
                            }
                            else
                            {
                                LocalizationDate += string.Format(" (UTC{0:+#;-#;0})", offset.Hours);
                            }

                            abortMessage = string.Format(LocalizationDataRepository.TranslateText("Text/StartScene/ServerData/BannedUser"), LocalizationDate);

                        }
                        break;

                    case "UNDER_MAINTENANCE":
                        {
                            if (tokens.Length >= 3)
                            {
                                TimeZone localZone = TimeZone.CurrentTimeZone;
                                DateTime maintenanceStart = localZone.ToLocalTime(Timestamp.FromRawValue(StringExtMethod.ToLong(tokens[1], 0L)).ToDateTime(Timezone.UTC));
                                DateTime maintenanceEnd = localZone.ToLocalTime(Timestamp.FromRawValue(StringExtMethod.ToLong(tokens[2], 0L)).ToDateTime(Timezone.UTC));

                                abortMessage = String.Format(LocalizationDataRepository.TranslateText("Text/StartScene/ServerData/Maintenance"), maintenanceStart, maintenanceEnd);
                            }
                        }
                        break;
                    case "NO_SUCH_USER":
                        {
                            // Unknown user: the local duel snapshot, tutorial progress and player
                            // prefs are cleared, and JoinBattleLineModule is registered.
                            // abortMessage stays empty, so no dialog opens, and the method then
                            // returns because Success is false.
                            DuelSnapshot.DeleteData();

                            PlayerPrefs.DeleteKey("TutorialProgress");
                            PlayerPrefs.Save();

                            new PlayerPrefsModule.ResetPlayerPrefsMessage().Dispatch();

                            Presentation.ReportFunnelMessage reportFunnel = new Presentation.ReportFunnelMessage();
                            reportFunnel.FunnelInfo = "NO_SUCH_USER";
                            reportFunnel.Dispatch();

                            {
                                GameSystem.RegisterModule(new JoinBattleLineModule(), ModulePriority.Default);                                
                            }
                        }
                        break;

                    default:
                        {
                            // Looks for a localized text keyed by the reason code.
                            string localizedLoginErrorExtraText = string.Format("Text/Error/Code/{0}", tokens[0]);

                            if (LocalizationDataRepository.Contains(localizedLoginErrorExtraText))
                            {
                                abortMessage = LocalizationDataRepository.TranslateText(localizedLoginErrorExtraText);
                            }
                            else
                            {
                                // If that text is missing, the generic login-fail text is shown
                                // with the xxHash of the code's UTF-8 bytes as a number.
                                byte[] strByte = Encoding.UTF8.GetBytes(tokens[0]);
                                uint hash = xxHash.CalculateHash(strByte);

                                abortMessage = String.Format("{0}\n(code - {1})", LocalizationDataRepository.TranslateText("Text/Error/LoginFail"), hash);
                            }

                            break;
                        }
                }
            }

            // Confirm only resumes this method; a failed login then ends at the check below
            // without another login attempt.
            if (!StringExtMethod.IsNullOrEmpty(abortMessage))
            {
                ModalModule.OpenDialogueMessage openMessage = new ModalModule.OpenDialogueMessage();
                openMessage.Description = abortMessage;
                openMessage.OnConfirmAction = () => { new RetryConfirmed().Dispatch(); };
                openMessage.Dispatch();

                var waitRetry = WaitFor.Message<RetryConfirmed>();
                yield return waitRetry;               
            }

            if (loginReq.Success == false)
            {
                yield break;
            }

            // toyUserID is set only on success, so Toy user info is sent after every successful
            // login.
            if (toyUserID != null)
            {
                UnityToy.SetUserInfo setUserInfo = new UnityToy.SetUserInfo();
                setUserInfo.userID = toyUserID.ToString();
                setUserInfo.userName = loginReq.UserName;
                setUserInfo.Dispatch();
            }

            // Purchase restore is requested only on Android and iOS devices.
            if ( UnityPlatform.IsAndroid || UnityPlatform.IsIOS )
            {
                UnityToy.BillingRetoreRequest billingRestoreRequest = new UnityToy.BillingRetoreRequest();
                billingRestoreRequest.Dispatch();
            }


            // Routing priority: a forced PvP loss first, then an ongoing server duel, then a valid
            // local duel snapshot, otherwise the main menu. The force-lose dialog's confirm does
            // the same placement and main-menu switch as the last branch.
            if (loginReq.isForceLose)
            {
                ModalModule.OpenDialogueMessage openMessage = new ModalModule.OpenDialogueMessage();
                openMessage.Description = LocalizationDataRepository.TranslateText("Text/StartScene/PvpForceLose");
                openMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                openMessage.OnConfirmAction = () => {
                    UnityToy.CreateTapjoyPlacement withdrawal = new UnityToy.CreateTapjoyPlacement();
                    withdrawal.placementID = "EnterLobby1";
                    withdrawal.Dispatch();
                    new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch(); 
                };
                openMessage.Dispatch();           
            }
            else if (loginReq.isInPVP)
            {
                ResumeDuel.ShowResumeServerDuelModal();
            }
            else
            {
                if (DuelSnapshot.CheckLoadDataValid())
                {
                    ResumeDuel.ShowResumeLocalDuelModal();
                }
                else
                {
                    // 회귀 유저의 경우, MainMenu로 이동한다.
                    UnityToy.CreateTapjoyPlacement withdrawal = new UnityToy.CreateTapjoyPlacement();
                    withdrawal.placementID = "EnterLobby1";
                    withdrawal.Dispatch();

                    new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                }
            }
        }
    }
}
