/*
 * Drives the client's login flow: version check, a waiting-line queue over HTTP, session login,
 * new-user creation and account edits. Request handlers answer UI requests either from RPC
 * callbacks or from coroutines. The queue coroutines share the entryTicket field, which
 * TryRecieveTicket clears and the issue or check loop fills. Login needs that ticket to be filled
 * before TrySubmitEntryTicket will send it. Credentials come from a locally stored GUID token or
 * from the Toy module's values, depending on GetLoginType. A successful login or new user
 * initializes serverData, sets IsLoggedIn and dispatches the same three init messages.
 */
using ZenviRen.Localization;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using EvtaRel;
using Melvezo;
using MVTCG.Network;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using Toy = Melvezo.ToyModule;
using ZenviRen.Protocol;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    class LoginModule : Module
    {
        /// <summary>
        /// Both halves are sent as VersionInfo to the server in BinaryVersionCheck and TryLogin.
        /// </summary>
        const int MainVersion = 2;
        const int PatchVersion = 7;

        /// <summary>
        /// Filled by the module system's injection; both success paths hand it the user id and
        /// resync list.
        /// </summary>
        [Injection]
        ServerDataModule serverData;

        /// <summary>
        /// Empty until the queue server returns one under "entry_ticket" on code 2003.
        /// TryRecieveTicket resets it on every attempt.
        /// </summary>
        string entryTicket;

        /// <summary>
        /// Static, so it is read without a module instance. Only Logout clears it.
        /// </summary>
        static public bool IsLoggedIn { get; private set; } = false;

        //입장티켓 요청 서버 Address
        public string WaitingLineServerAddress { get; set; } 
       
        //입장티켓 확인 체크 딜레이
        public float WaitingLineCheckDelaySecond { get; set; }
        
        /// <summary>
        /// Only clears the flag; serverData and the stored token are left as they are.
        /// </summary>
        public void Logout()
        {
            IsLoggedIn = false;
        }

        #region 바이너리 버전 체크

        /// <summary>
        /// Replies with the server's isAvailable for this client's version. An RPC failure replies
        /// false and logs the message, so the UI never waits forever.
        /// </summary>
        [RequestHandler]
        void BinaryVersionCheck(BinaryVersionCheckRequest reqeust)
        {
            var version = new VersionInfo(MainVersion, PatchVersion);

            var rpcHandler = GameSystem.FindModule<RPCModule>();
            rpcHandler.Anonymous.IsAvailableVersionAsync(version,
                result =>
                {
                    reqeust.ReplyResult(result.isAvailable);
                },
                result =>
                {
                    reqeust.ReplyResult(false);
                    Trace.Error("IsAvailableVersionAsync is Failed:" + result.msg);
                });
        }
        #endregion
        #region 로그인

        public class BinaryVersionCheckRequest : SuccessRequestBase
        {
        }

        public class SubmitEntryTicketRequest : SuccessRequestBase { }
        public class RecieveEntryTicketRequest : SuccessRequestBase { }
        /// <summary>
        /// Reply fields are filled in TryLogin's success callback before ReplyResult(true).
        /// FailReason is set only on failure.
        /// </summary>
        public class LoginRequest : SuccessRequestBase
        {
            [Reply] public long? UserID = null;
            [Reply] public string UserName = null;
            [Reply] public bool isInPVP;
            [Reply] public bool isForceLose;
            [Reply] public string FailReason=null;
            [Reply] public bool IsTutorialEnd;
            /// <summary>
            /// Server data is committed only when the requester invokes this, not when the reply
            /// arrives.
            /// </summary>
            [Reply] public Action FinishLogin;
        }

        /// <summary>
        /// UserName and ProfileImage are inputs. UserID and ErrorText are written back by NewUser.
        /// </summary>
        public class NewUserRequest : SuccessRequestBase
        {
            public string UserName;
            public string ProfileImage;
            [Reply] public long? UserID = null;
            [Reply] public string ErrorText = null;
        }

        public class ChangeNameRequest : SuccessRequestBase
        {
            public string NewName;
            [Reply] public string FailReason = null;
        }

        public class LoginSuccessMessage : MessageBase
        {
        }

        /// <summary>
        /// Dispatched by the error dialog's confirm button; TryShowEntryTicketErrorPopup waits on
        /// it.
        /// </summary>
        class CloseErrorPopup : MessageBase
        {
        }

        /// <summary>
        /// Opens a session and replies true even for a null userId. The caller checks UserID and
        /// invokes FinishLogin to commit.
        /// </summary>
        [RequestHandler]
        void TryLogin(LoginRequest req)
        {
            var version = new VersionInfo(MainVersion, PatchVersion);
            var deviceData = DeviceDataModule.GetDeviceData();

            var rpcHandler = GameSystem.FindModule<RPCModule>();
            // For LoginType.Toy the credential pair is (Npsn, NpToken). Otherwise it is (local
            // GUID token, empty string). The timezone offset is taken at a fixed DateTime rather
            // than now, so it gives the same value on every call for the same zone setting.
            rpcHandler.Anonymous.LoginSessionAsync(
                GetLoginType(),
                GetLoginType() != LoginType.Toy ? GetToken() : GetNpsn(),
                GetLoginType() != LoginType.Toy ? string.Empty : GetNpToken(),
                GetGameLocale(),
                GetCountryCode(),
                GetOsType(),
                GetOsVersion(),
                GetMarket(),
                version,
                deviceData,
                new TimezoneOffset(System.TimeZone.CurrentTimeZone.GetUtcOffset(new DateTime(2018, 1, 3, 5, 0, 0))),
                GetADID(),
                result =>
                {
                    req.UserID = result.userId;
                    req.UserName = result.userName;
                    req.isInPVP = result.isInPVP;
                    req.isForceLose = result.isForceLose;

                    // Computed from the resync list before anything is committed to serverData.
                    req.IsTutorialEnd = IsTutorialEnd(result);

                    req.FinishLogin = () =>
                    {
                        // With no userId nothing is initialized, IsLoggedIn stays false and no
                        // messages go out, so the caller can treat it as a new user.
                        if (result.userId != null)
                        {
                            // serverData is initialized before the messages are sent, so their
                            // handlers see the new user's data.
                            serverData.Initialize(result.userId.Value, result.resyncList);
                            IsLoggedIn = true;
                            new LoginSuccessMessage().Dispatch();
                            new UnlockMessage.InitCall().Dispatch();
                            new ReddotMessage.InitIndicatorMessage().Dispatch();
                        }
                    };

                    req.ReplyResult(true);
                },
                result =>
                {
                    req.FailReason = result.msg;
                    req.ReplyResult(false);
                });
        }

        /// <summary>
        /// Reads the "maxFinished" field of the "story" row in the StoryRow resync table and
        /// compares it with the last tutorial stage. A null userId, a missing row or field, or any
        /// exception yields true.
        /// </summary>
        bool IsTutorialEnd(Anonymous_LoginSession.Ret result)
        {
            try
            {
                if (result.userId == null)
                    return true;

                int stage = 0;
                DatabaseMetadata metaData = new DatabaseMetadata();
                // Matches resync tables to StoryRow by type id rather than by name.
                int tid = metaData.GetTypeId(typeof(StoryRow));
                foreach (var table in result.resyncList)
                {
                    if (table == null) continue;
                    if (table.TableTypeId != tid) continue;
                    if (table.Rows == null) continue;

                    foreach (var row in table.Rows)
                    {
                        if (row == null) continue;
                        if (row.Key != "story" || row.Fields == null) continue;
                        // Finds the column by index: StoryRow.GetFieldInfo maps each position in
                        // Fields to its field name.
                        for (int count = 0; count < row.Fields.Length; count++)
                        {
                            var info = StoryRow.GetFieldInfo(count);
                            if (info.fieldName == "maxFinished")
                            {
                                // A null value skips only this index. The scan goes on through the
                                // remaining fields and rows.
                                if (row.Fields[count] == null) continue;
                                stage = row.Fields[count].ToString().ToInt();
                                // Returns at the first matching field. For example, a value of
                                // "12" with LastStageOfTutorial 10 gives true, and "3" gives
                                // false.
                                return stage >= AssetBundle.AssetBundleModule.LastStageOfTutorial;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Also reached when no matching story field is found.
            return true;
        }

        /// <summary>
        /// Sends the ticket stored by the queue coroutines together with the same credential
        /// TryLogin uses. With no stored ticket it replies false at once, without any RPC call.
        /// </summary>
        [RequestHandler]
        IEnumerator TrySubmitEntryTicket(SubmitEntryTicketRequest req)
        {
            if (string.IsNullOrEmpty(entryTicket))
            {
                req.ReplyResult(false);
                yield break;
            }

            var rpcHandler = GameSystem.FindModule<RPCModule>();
            rpcHandler.Anonymous.SubmitEntryTicketAsync(
                          GetLoginType() != LoginType.Toy ? GetToken() : GetNpsn(),
                          entryTicket,
                          result =>
                          {
                              req.ReplyResult(true);
                          },
                          result =>
                          {
                              req.ReplyResult(false);
                          });
        }

        /// <summary>
        /// Makes up to three full TryRecieveTicket runs. Each run clears entryTicket first, so only
        /// a ticket from the current run counts.
        /// </summary>
        [RequestHandler]
        IEnumerator TryRecieveEntryTicket(RecieveEntryTicketRequest request)
        {
            int requestCount = 0;

            // If the address or account is empty, every run returns at once and the request ends
            // with false after the third.
            while (requestCount < 3)
            {
                yield return TryRecieveTicket();

                //최초 접속 한경우, 또는 티켓이 발급된 경우
                if (Melvezo.StringExtMethod.IsNullOrEmpty(entryTicket) == false)
                {
                    request.ReplyResult(true);
                    yield break;
                }

                requestCount++;
            }

            request.ReplyResult(false);
        }

        /// <summary>
        /// Asks the queue server for an entry ticket. It loops until a ticket is stored or the
        /// transport fails. It also runs the wait-ticket polling and error dialogs on the way.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        IEnumerator TryRecieveTicket()
        {
            var loadingMessage = new WaitingIndicatorModule.Show();
            var closeLoadingMessage = new WaitingIndicatorModule.Hide();
            System.Uri baseUri;
            System.Uri recieveWaitingLineTicketApiUri;
            JObject jBody = new JObject();
            string webRequestPath;

            entryTicket = String.Empty;
            string toyAccount = GetNpsn();

            // In the "Dev" feature matrix an empty account becomes "0", so queueing still runs
            // without a Toy account.
            if (GameSystem.Config.Get("FeatureMatrix") == "Dev" && Melvezo.StringExtMethod.IsNullOrEmpty(toyAccount)) toyAccount = "0";
            // Returning here leaves entryTicket empty, so the caller counts the run as a failure.
            if (Melvezo.StringExtMethod.IsNullOrEmpty(this.WaitingLineServerAddress)||
                Melvezo.StringExtMethod.IsNullOrEmpty(toyAccount)) 
            {
                yield break;
            }
            
            bool isWaitingLinePopupOpened = false;
            {
                jBody["version"] = 1;
                jBody["account_name"] = toyAccount;

                webRequestPath = this.WaitingLineServerAddress;
                if (!webRequestPath.StartsWith("http"))
                {
                    webRequestPath = $"http://{this.WaitingLineServerAddress}";
                }
                baseUri = new System.Uri(webRequestPath);
                // Standard relative Uri resolution: if the base path has no trailing slash, its
                // last segment is replaced instead of extended.
                recieveWaitingLineTicketApiUri = new System.Uri(baseUri, "mv-waiting-line/issue");
                webRequestPath = recieveWaitingLineTicketApiUri.ToString();
            }

            WWWPostRequest request = new WWWPostRequest
            {
                WebPath = webRequestPath,
                Data = jBody.ToString(),
                Headers = new Dictionary<string, string>()
                {
                    { "Content-Type", "application/json" }
                }
            };

            // Passed along with every Show; the indicator's own handling of Delay is not visible
            // here.
            loadingMessage.Delay = 1.0f;

            // The same request object and body are sent again on each pass.
            while (true)
            {
                loadingMessage.Dispatch();
                yield return WaitFor.Reply(request);
                closeLoadingMessage.Dispatch();

                JObject jResponse = null;
                int responseCode = 0;
                // RequestHandler sets StatusCode 0 and empty Output on a bad path or a transport
                // error. Both end up as code 3001.
                if (Melvezo.StringExtMethod.IsNullOrEmpty(request.Output) == false && request.StatusCode != 0)
                {
                    try
                    {
                        jResponse = JObject.Parse(request.Output);
                        if (!int.TryParse(jResponse["code"].ToString(), out responseCode))
                        {
                            UnityEngine.Debug.LogError("티켓 요청에 대한 응답 코드를 확인할 수 없습니다.");
                        }
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.Log("대기표 발급 오류가 발생하였습니다., 다시 시도하겠습니다.");
                        UnityEngine.Debug.LogException(e);
                    }
                }
                else
                {
                    // Transport failure trace: status 0 makes the code 3001. The else branch shows
                    // an error dialog ending in "(3001)", and the break check then exits the loop.
                    responseCode = 3001;
                }

                //입장 대기 티켓을 발급 받았을 경우
                if (responseCode == 2001)
                {
                    // Start values for the popup if the wait-ticket body is malformed. In that
                    // case it opens with 0 clients and 0 seconds and an empty ticket, which
                    // TryWaitingCheck returns on at once.
                    string waitingTickace = string.Empty;
                    int remainTime = 0, remainClinetCnt = 0;

                    try
                    {
                        //대기 티켓
                        waitingTickace = jResponse["wait_ticket"].ToString();

                        //대기 시간 확인
                        JToken jResult = jResponse["remaining"];
                        remainTime = jResult["seconds"].ToObject<int>();
                        remainClinetCnt = jResult["clients"].ToObject<int>();
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.Log("대기표를 발급 받았지만, 응답 데이터가 비정상적입니다.");
                        UnityEngine.Debug.LogException(e);
                    }

                    //입장 현황 요청 또는 입장 확인 체크를 위한 팝업 오픈
                    {
                        var openMessage = new UI.Modal.ModalModule.OpenWaitingLinePopup();
                        openMessage.Clients = remainClinetCnt;
                        openMessage.RemainSecs = remainTime;
                        openMessage.Dispatch();
                    }

                    // Recorded so the popup is closed once, after the loop, however the loop
                    // exits.
                    isWaitingLinePopupOpened = true;
                    // The first check is sent only after one full delay.
                    yield return WaitFor.Seconds(WaitingLineCheckDelaySecond);

                    // Runs the check loop inline. If that loop ends without storing a ticket, the
                    // outer loop sends a new issue request.
                    yield return TryWaitingCheck(waitingTickace, remainTime, remainClinetCnt);
                }
                //이미 입장 가능함
                else if (responseCode == 2003)
                {
                    // A body without "entry_ticket" is logged and leaves entryTicket empty, so the
                    // loop asks again.
                    try
                    {
                        // 입장 티켓을 발급 받았을 경우 티켓 저장
                        entryTicket = jResponse["entry_ticket"].ToString();
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.Log("입장 티켓을 받았지만, 응답 데이터가 비정상적입니다.");
                        UnityEngine.Debug.LogException(e);
                    }
                }
                else
                {
                    // Also reached with code 0 when the body did not parse or had no numeric
                    // "code". The dialog then shows "(0)" and the loop retries.
                    string errorMsg = "unknown";
                    if (jResponse != null)
                    {
                        if (jResponse.TryGetValue("message", out JToken jMessage))
                        {
                            errorMsg = jMessage.ToString();
                        }
                    }

                    UnityEngine.Debug.LogErrorFormat("대기표 요청 응답 에러, code : {0} , message : {1}", responseCode, errorMsg);

                    //대기표 실패 또는 실패 확인 체크를 위한 팝업 오픈
                    yield return TryShowEntryTicketErrorPopup(responseCode);
                }

                // Only 3001 or a stored ticket ends the loop. Other error codes show the dialog
                // and request again.
                if (responseCode == 3001 || Melvezo.StringExtMethod.IsNullOrEmpty(entryTicket) == false)
                {
                    break;
                }
            }

            // Closes the waiting-line popup only if this run opened it. Error-only runs have no
            // popup to close.
            if (isWaitingLinePopupOpened)
            {
                isWaitingLinePopupOpened = false;
                new UI.Modal.WaitingLinePopup.CloseMessage().Dispatch();
            }
        }

        //입장 대기 시간표 확인
        [System.Diagnostics.DebuggerHidden]
        IEnumerator TryWaitingCheck(string waitingTicket, int remainTime, int remainClients)
        {
            // An empty ticket ends polling at once; the caller then asks for a new ticket.
            if (Melvezo.StringExtMethod.IsNullOrEmpty(waitingTicket))
            {
                yield break;
            }

            var updateMessage = new UI.Modal.WaitingLinePopup.UpdateMessage();
            JObject jBody = new JObject();
            jBody["version"] = 1;
            jBody["wait_ticket"] = waitingTicket;

            System.Uri baseUri;
            System.Uri recieveWaitingLineCheckApiUri;
            string webRequestPath = this.WaitingLineServerAddress;

            // Builds the check URL with the same scheme and Uri rules as the issue request.
            if (webRequestPath.StartsWith("http") == false)
            {
                webRequestPath = $"http://{this.WaitingLineServerAddress}";
            }

            baseUri = new System.Uri(webRequestPath);
            recieveWaitingLineCheckApiUri = new System.Uri(baseUri, "mv-waiting-line/check");
            webRequestPath = recieveWaitingLineCheckApiUri.ToString();

            var request = new WWWPostRequest
            {
                WebPath = webRequestPath,
                Headers = new Dictionary<string, string>()
                {
                    { "Content-Type", "application/json" }
                }
            };

            //대기 체크 전송 공통 팝업 오픈
            var loadingMessage = new WaitingIndicatorModule.Show();
            var closeLoadingMessage = new WaitingIndicatorModule.Hide();
            loadingMessage.Delay = 1.0f;

            while (true)
            {
                // Rewritten on each pass because a 2002 reply may replace the wait ticket. The
                // next check sends the newest one.
                jBody["wait_ticket"] = waitingTicket;
                request.Data = jBody.ToString();

                loadingMessage.Dispatch();
                yield return WaitFor.Reply(request);
                closeLoadingMessage.Dispatch();

                JObject jResponse = null;
                int responseCode = 0;
                if (Melvezo.StringExtMethod.IsNullOrEmpty(request.Output) == false && request.StatusCode != 0)
                {
                    // As in the issue loop, malformed JSON or a missing "code" field is logged and
                    // handled as an error code.
                    try
                    {
                        jResponse = JObject.Parse(request.Output);
                        if (!int.TryParse(jResponse["code"].ToString(), out responseCode))
                        {
                            UnityEngine.Debug.LogError("티켓 요청에 대한 응답 코드를 확인할 수 없습니다.");
                        }
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
                else
                {
                    responseCode = 3001;
                }

                // Still queued: refresh the popup, wait one delay and check again.
                if (responseCode == 2002)
                {
                    try
                    {
                        JToken jResult = jResponse["remaining"];
                        remainTime = jResult["seconds"].ToObject<int>();
                        remainClients = jResult["clients"].ToObject<int>();

                        // Read last, so a missing "remaining" block leaves the old ticket in
                        // place. The catch then ends polling anyway.
                        waitingTicket = jResponse["wait_ticket"].ToString();
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.Log("대기표를 발급 받았지만, 응답 데이터가 비정상적입니다.");
                        UnityEngine.Debug.LogException(e);
                        // Ends polling without a ticket; the outer loop in TryRecieveTicket starts
                        // over with an issue request.
                        yield break;
                    }

                    updateMessage.Clients = remainClients;
                    updateMessage.RemainSecs = remainTime;
                    updateMessage.Dispatch();
                    UnityEngine.Debug.LogFormat("대기 인원 : {0}, 예상 대기 시간 : {1}초", remainClients, remainTime);

                    yield return WaitFor.Seconds(WaitingLineCheckDelaySecond);

                    // entryTicket is set only by the 2003 branches, so this exit is taken only if
                    // another coroutine stored a ticket during the wait.
                    if (Melvezo.StringExtMethod.IsNullOrEmpty(entryTicket) == false)
                    {
                        yield break;
                    }
                }
                else if (responseCode == 2003)
                {
                    // Polling stops here even if the body has no "entry_ticket". The outer loop
                    // then tests entryTicket to decide whether to ask again.
                    try
                    {
                        //입장가능
                        entryTicket = jResponse["entry_ticket"].ToString();
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.Log("입장 티켓을 받았지만, 응답 데이터가 비정상적입니다.");
                        UnityEngine.Debug.LogException(e);
                    }
                    yield break;
                }
                else
                {
                    // Shows the same dialog and code text as the issue loop. Polling then ends,
                    // and the caller decides whether to retry.
                    string errorMsg = "unknown";
                    if (jResponse != null)
                    {
                        if (jResponse.TryGetValue("message", out JToken jMessage))
                        {
                            errorMsg = jMessage.ToString();
                        }
                    }

                    UnityEngine.Debug.LogErrorFormat("대기표 요청 응답 에러, code : {0} , message : {1}", responseCode, errorMsg);

                    //대기표 실패 또는 실패 확인 체크를 위한 팝업 오픈
                    yield return TryShowEntryTicketErrorPopup(responseCode);
                    // Code 3001 here also ends polling. The outer loop sees its own last code, not
                    // this one, and requests again.
                    yield break;
                }
            }
        }

        //대기표 실패 또는 실패 확인 체크를 위한 팝업 오픈
        [System.Diagnostics.DebuggerHidden]
        IEnumerator TryShowEntryTicketErrorPopup(int errorCode)
        {
            string waitingticketStatusMessage = string.Empty;

            // The localized text is followed by the code in parentheses, e.g. "(3001)".
            waitingticketStatusMessage = $"{LocalizationDataRepository.TranslateText("Text/LoginQueue/7")}({errorCode})";

            {
                var message = new ModalModule.OpenDialogueMessage();
                message.Description = waitingticketStatusMessage;
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                // Dispatching CloseErrorPopup releases the wait on the next line.
                message.OnConfirmAction = () => { new CloseErrorPopup().Dispatch(); };
                message.Color = FrameColor.Red;
                message.IsSystemPopup = true;
                message.Dispatch();

                // The coroutine and its caller's loop are blocked until the user confirms.
                yield return WaitFor.Message<CloseErrorPopup>();
            }

            // Yields one more frame after the confirmation before returning.
            yield return WaitFor.Update();
        }


        /// <summary>
        /// Creates an account with the same credential rules as TryLogin, plus NpaCode for Toy
        /// logins. Success commits server data and sends the login messages itself, with no
        /// FinishLogin step.
        /// </summary>
        [RequestHandler]
        void NewUser(NewUserRequest req)
        {
            var rpcHandler = GameSystem.FindModule<RPCModule>();
            rpcHandler.Anonymous.NewUserAsync(
                GetLoginType(),
                GetLoginType() != LoginType.Toy ? GetToken() : GetNpsn(),
                GetLoginType() != LoginType.Toy ? string.Empty : GetNpToken(),
                req.UserName,
                req.ProfileImage,
                GetLoginType() != LoginType.Toy ? string.Empty : GetNpaCode(),
                GetGameLocale(),
                GetVersion(),
                GetCountryCode(),
                GetOsType(),
                GetOsVersion(),
                GetMarket(),
                DeviceDataModule.GetDeviceData(),
                new TimezoneOffset(System.TimeZone.CurrentTimeZone.GetUtcOffset(new DateTime(2018, 1, 3, 5, 0, 0))),
                GetADID(),
                result =>
                {
                    // Commits server data before replying, unlike TryLogin, which leaves this to
                    // FinishLogin.
                    serverData.Initialize(result.userId.Value, result.resyncList);
                    IsLoggedIn = true;

                    req.UserName = result.userName;
                    req.UserID = result.userId.Value;
                    req.ReplyResult(true);

                    new LoginSuccessMessage().Dispatch();
                    new UnlockMessage.InitCall().Dispatch();
                    new ReddotMessage.InitIndicatorMessage().Dispatch();
                },
                result =>
                {
                    // Drops the stored local token, so the next GetToken call generates a new
                    // GUID.
                    UnityEngine.PlayerPrefs.DeleteKey("token");
                    UnityEngine.PlayerPrefs.Save();
                    req.ErrorText = result.msg;
                    req.ReplyResult(false);
                });
        }

        /// <summary>
        /// Replies true on success. On failure it replies false with the server message in
        /// FailReason.
        /// </summary>
        [RequestHandler]
        void ChangeUserName(ChangeNameRequest req)
        {
            var rpcHandler = GameSystem.FindModule<RPCModule>();
            rpcHandler.Account.ChangeUserNameAsync(req.NewName,
                result =>
                {
                    req.ReplyResult(true);
                },
                result =>
                {
                    req.FailReason = result.msg;
                    req.ReplyResult(false);
                });
        }

        /// <summary>
        /// Gets a new entity id and builds "mv" plus its last four characters. The callback is not
        /// called if the RPC fails.
        /// </summary>
        public void NewRandomName(Action<string> callback)
        {
            var rpcHandler = GameSystem.FindModule<RPCModule>();
            rpcHandler.Anonymous.NewEntityIdAsync(
                result =>
                {
                    // 브랜드 네임으로 변경
                    var resultString = result.newEntityId.ToString();
                    // For example, an id of 123456789 gives "mv6789". Substring needs at least
                    // four characters in the id string.
                    callback("mv" + resultString.Substring(resultString.Length - 4));
                },
                result =>
                {
                    Trace.Error("NewEntityIdAsync is Failed:" + result.msg);
                });
        }

        /// <summary>
        /// The result is not reported back; only a failure is logged.
        /// </summary>
        public void SetProfileImage(string profileImage)
        {
            var rpcHandler = GameSystem.FindModule<RPCModule>();
            rpcHandler.Account.SetProfileImageAsync(profileImage,
                result =>
                {
                },
                result =>
                {
                    Trace.Error("SetProfileImageAsync is Failed:" + result.msg);
                });
        }

        /// <summary>
        /// True once GetToken has stored a GUID and no failed NewUser has deleted it since.
        /// </summary>
        public static bool IsUserToken()
        {
            var token = UnityEngine.PlayerPrefs.GetString("token");
            return token != String.Empty;
        }

        /// <summary>
        /// Toy is chosen only when the "UseToy" config is on and the platform is Android or iOS.
        /// IsConfigOn is called with true as its second argument. Every other platform uses Local.
        /// </summary>
        LoginType GetLoginType()
        {
            var loginType = LoginType.Local;
            if (GameSystem.IsConfigOn("UseToy", true) && (UnityPlatform.IsAndroid || UnityPlatform.IsIOS))
            {
                loginType = LoginType.Toy;
            }
            return loginType;
        }

        string GetGameLocale()
        {
            return LanguageEx.ToLocaleCode(LocalizationDataRepository.TargetLanguage);
        }

        string GetVersion()
        {
            return UnityEngine.Application.version;
        }
        /// <summary>
        /// Falls back to "Unknown" when no Toy module is registered.
        /// </summary>
        string GetCountryCode()
        {
            var toy = GameSystem.FindModule<Toy>();
            if (toy != null)
            {
                return toy.CountryCode;
            }
            return "Unknown";
        }

        string GetOsType()
        {
            return UnityEngine.Application.platform.ToString();
        }

        string GetOsVersion()
        {
            return UnityEngine.SystemInfo.operatingSystem;
        }

        /// <summary>
        /// Only iPhone and Android players get a named market. Editor and desktop builds send
        /// "Unknown".
        /// </summary>
        string GetMarket()
        {
            string sMarket;
            switch (UnityEngine.Application.platform)
            {
                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    sMarket = "IOS";
                    break;
                case UnityEngine.RuntimePlatform.Android:
                    sMarket = "Android";
                    break;
                default:
                    sMarket = "Unknown";
                    break;
            }

            return sMarket;
        }

        /// <summary>
        /// Creates and saves a new GUID on first use. Later calls return the same stored value
        /// until the key is deleted.
        /// </summary>
        string GetToken()
        {
            var token = UnityEngine.PlayerPrefs.GetString("token");
            if (token == String.Empty)
            {
                Guid guid = Guid.NewGuid();
                token = guid.ToString();
                UnityEngine.PlayerPrefs.SetString("token", token);
                UnityEngine.PlayerPrefs.Save();
            }
            return token;
        }

        /// <summary>
        /// An empty result also makes TryRecieveTicket skip queueing, unless the Dev config
        /// substitutes "0".
        /// </summary>
        string GetNpsn()
        {
            var toy = GameSystem.FindModule<Toy>();
            if (toy != null)
            {
                return toy.Npsn;
            }
            return string.Empty;
        }

        string GetNpToken()
        {
            var toy = GameSystem.FindModule<Toy>();
            if (toy != null)
            {
                return toy.NpToken;
            }
            return string.Empty;
        }

        string GetNpaCode()
        {
            var toy = GameSystem.FindModule<Toy>();
            if (toy != null)
            {
                return toy.NpaCode;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns null rather than an empty string when no ADID is available.
        /// </summary>
        string GetADID()
        {
            var toy = GameSystem.FindModule<Toy>();
            if (toy != null && toy.ADID.IsNullOrEmpty() == false)
            {
                return toy.ADID;
            }
            return null;
        }
        #endregion

        #region Network

        /// <summary>
        /// Handles every WWWPostRequest, including the queue calls. It posts Data as UTF-8 with the
        /// given headers and sets StatusCode to 0 for failure or 1 for success, with Output holding
        /// the body.
        /// </summary>
        [RequestHandler]
        [System.Diagnostics.DebuggerHidden]
        IEnumerator RequestHandler(WWWPostRequest req)
        {
            // Replies at once so waiting coroutines resume. The queue loops read this as code
            // 3001.
            if (string.IsNullOrEmpty(req.WebPath))
            {
                UnityEngine.Debug.LogError("WWWPostRequest Handler(): Path Invalid! WebPath is Null or Empty");

                req.StatusCode = 0;
                req.Output = string.Empty;
                req.Reply();
                yield break;
            }

            // A null header set is replaced by an empty dictionary before the post.
            var headers = req.Headers;
            if (headers == null)
            {
                headers = new Dictionary<string, string>();
            }

            UnityEngine.WWW www = new UnityEngine.WWW(req.WebPath, System.Text.Encoding.UTF8.GetBytes(req.Data), headers);
            yield return WaitFor.WWW(www);


            // Any transport error discards the body, even when the server sent one.
            if (www.error != null)
            {
                req.StatusCode = 0;
                req.Output = string.Empty;
                req.Reply();
                yield break;
            }

            // StatusCode 1 means only that the transfer succeeded. The queue loops read the real
            // status from the JSON "code".
            if (www.bytes != null)
            {
                req.StatusCode = 1;
                req.Output = System.Text.Encoding.UTF8.GetString(www.bytes);
            }

            // Every path ends in a reply, so WaitFor.Reply callers always resume.
            req.Reply();
        }

        #endregion
    }
}
