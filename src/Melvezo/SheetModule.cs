/*
 * Serves a table-list request by sending an uncached HTTP GET and answering once it returns. The
 * coroutine handler picks the URL, waits for the request to finish, records whether a successful
 * response came back, logs the body text on success, and then replies.
 */
using BestHTTP;
using Sirenix.OdinInspector;
using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// 구글 시트를 사용하고자 하는 모듈이라면 이 모듈을 상속하는 것으로 기본 기능을 사용할 수 있음
    /// </summary>
    public class SheetModule : Module
    {
        [InfoBox("@\"구글 시트 요청 DefaultUrl을 정의해 주세요. GetTableListReq 요청에서 \" + $\"url이 nil 또는 empty인 경우, 이 변수에 정의된 주소로 요청이 갑니다.\"", InfoMessageType = InfoMessageType.Warning, VisibleIf = "@this.DefaultUrl == null || this.DefaultUrl == \"\"")]
        public string DefaultUrl;


        /// <summary>
        /// Shadows Melvezo.RequestBase so every sheet request carries a Success reply field.
        /// </summary>
        public class RequestBase : Melvezo.RequestBase
        {
            [Reply]
            public bool Success;
        }

        public class GetTableListReq : RequestBase
        {
            public string Url;

            [Reply]
            public List<string> TableNames;
        }

        public override void OnRegistered()
        {
        }

        public override void Update()
        {
        }

        public override void OnUnregistering()
        {
        }

        [Melvezo.RequestHandler]
        System.Collections.IEnumerator Handler(GetTableListReq req)
        {
            // A null or empty Url falls back to DefaultUrl, the field the inspector warning above
            // asks to be set.
            string url = string.IsNullOrEmpty(req.Url) ? DefaultUrl : req.Url;
            HTTPRequest request = MakeWebRequest(url);

            // The handler resumes here once the HTTP request has finished.
            yield return WaitFor.Http(request);

            // A missing Response gives false, and the short-circuit keeps IsSuccess from being
            // read on null.
            req.Success = null != request.Response && request.Response.IsSuccess;
            if (true == req.Success)
                UnityEngine.Debug.Log(request.Response.DataAsText);

            // Reply runs on both outcomes, so the requester gets an answer with Success set either
            // way.
            req.Reply();
        }

        HTTPRequest MakeWebRequest(string url)
        {
            HTTPRequest request = new HTTPRequest(new System.Uri(url), HTTPMethods.Get);
            // Caching is turned off so each request goes to the server instead of using a cached
            // copy.
            request.DisableCache = true;

            return request;
        }
    }
}
