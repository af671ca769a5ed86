/*
 * Implements a text request/response protocol over an abstract byte transport that both client and
 * server connections build on. SendAsync names a call as category_method and serializes its
 * argument to JSON. It numbers the call with an increasing sequence, stores a callback under that
 * number and hands the encoded bytes to the subclass's SendRaw. DispatchMessage decodes incoming
 * bytes into name, JSON body and sequence number. It routes inbox pushes to the inbox callback,
 * LogicError replies to the stored error callback and other replies to the stored response
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using EvtaRel;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// Pairs the success and error handlers registered for one outstanding call; DispatchMessage
    /// picks one of them by the reply name.
    /// </summary>
    internal class RPCCallback
    {
        public readonly Action<RPCMessage> callback;
        public readonly Action<LogicError> errorCallback;


        public RPCCallback(Action<RPCMessage> callback, Action<LogicError> errorCallback)
        {
            this.callback = callback;
            this.errorCallback = errorCallback;
        }
    }


    /// <summary>
    /// One wire message: call name, JSON body as text, and the sequence number that links a reply
    /// to its request.
    /// </summary>
    internal class RPCMessage
    {
        public string Name { get; internal set; }
        public string Data { get; internal set; }
        public int Sn { get; internal set; }
    }


    /// <summary>
    ///     SilvervineClient 에서 사용하기도 하고, SilvervineServer 에서 사용하기도 하는 커넥션입니다.
    /// </summary>
    public abstract class SilvervineConnectionBase
    {
        /// <summary>
        /// Outstanding calls keyed by sequence number; SendAsync adds an entry, and a normal reply
        /// removes it.
        /// </summary>
        private readonly Dictionary<int, RPCCallback> rpcCallbacks;
        private readonly bool enableLog;
        private readonly InboxMessageCallback inboxCallback;
        /// <summary>
        /// Last sequence number issued; it starts at 0, so the first call gets 1.
        /// </summary>
        private int sn;

        private static Func<JsonSerializerSettings> jsonSettingsFactory;

        protected SilvervineConnectionBase(bool enableLog, InboxMessageCallback inboxCallback)
        {
            this.rpcCallbacks = new Dictionary<int, RPCCallback>();
            this.enableLog = enableLog;
            this.inboxCallback = inboxCallback;
        }



        /// <summary>
        ///     메시지를 전송합니다.
        /// </summary>
        /// <param name="category">이벤트 실행시 넣었던 카테고리</param>
        /// <param name="method">이벤트 실행시 넣었던 메소드</param>
        /// <param name="arg">이벤트 실행시 넣었던 인자</param>
        /// <param name="callback">이벤트 응답시 호출할 콜백</param>
        /// <param name="errorCallback">서버측에서 예외 발생시 호출할 콜백. null 일 경우 `Exception` 을 바로 발생시킵니다.</param>
        /// <typeparam name="ReqType">request 시스템 메시지 인자</typeparam>
        /// <typeparam name="ResType">received 시스템 메시지 인자</typeparam>
        public virtual void SendAsync<ReqType, ResType>(string category, string method, ReqType arg, Action<ResType> callback, Action<LogicError> errorCallback) where ResType : class
        {
            // For example, category "Receipt" and method "Sync" give "Receipt_Sync".
            string name = category + "_" + method;
            // The field is incremented before it is read, so message.Sn equals the new value of sn
            // used as the dictionary key below.
            RPCMessage message = new RPCMessage { Name = name, Data = JsonConvert.SerializeObject(arg), Sn = (sn = sn + 1) };

            DebugLog(">>> SEND");
            DebugLog(message.Name);
            DebugLog(message.Data);

            // The stored callback deserializes the reply body into ResType only when the reply
            // arrives. Dictionary.Add throws if the key already exists, so each sequence number
            // must be unique per connection.
            rpcCallbacks.Add(sn, new RPCCallback(data =>
            {
                var response = JsonConvert.DeserializeObject<ResType>(data.Data);
                callback(response);
            }, errorCallback));

            // The callback entry is in place before the bytes leave through SendRaw.
            SendRaw(EncodeMessage(message));
        }



        /// <summary>
        /// Implemented by subclasses to write one encoded message to their transport.
        /// </summary>
        protected abstract void SendRaw(byte[] payload);


        /// <summary>
        /// Handles one received message; the segment must hold exactly one encoded message, since
        /// DecodeMessage reads all Count bytes of it.
        /// </summary>
        public void DispatchMessage(ArraySegment<byte> data)
        {
            RPCMessage message = DecodeMessage(data);

            DebugLog(">>> RECV");
            DebugLog(message.Name);
            DebugLog(message.Data);

            // Inbox pushes come unrequested and match no pending sequence number; they are dropped
            // when no inbox callback was given.
            if (message.Name == "InboxMsg")
            {
                if (inboxCallback != null)
                {
                    InboxMsg inboxMsg = JsonConvert.DeserializeObject<InboxMsg>(message.Data);
                    inboxCallback(inboxMsg);
                }
            }
            else if (message.Name == "LogicError")
            {
                LogicError err = JsonConvert.DeserializeObject<LogicError>(message.Data);

                // The indexer throws KeyNotFoundException for an unknown sequence number; this
                // branch does not remove the entry.
                var errorCallback = rpcCallbacks[message.Sn].errorCallback;
                if (errorCallback != null)
                {
                    errorCallback(err);
                }
                else
                {
                    // With no error callback, the server's message surfaces as an exception thrown
                    // from DispatchMessage.
                    throw new Exception(err.msg);
                }
            }
            else if (rpcCallbacks.ContainsKey(message.Sn))
            {
                var callback = rpcCallbacks[message.Sn].callback;
                // The entry is removed before invoking, so the callback runs with it already
                // cleared.
                rpcCallbacks.Remove(message.Sn);
                callback(message);
            }
            else
            {
                // Reached by any other reply whose sequence number has no pending entry, such as a
                // second reply to the same call.
                Assert.Fail("콜백에 없는 메시지가 서버에서 왔음..???");
            }
        }


        private void DebugLog(string text)
        {
            if (enableLog)
            {
                Console.WriteLine(text);
            }
        }


        /// <summary>
        /// Produces "Name:Data:Sn:hash" in UTF-8; for example, Name "EventStage_Cancel", Data "{}"
        /// and Sn 3 give "EventStage_Cancel:{}:3:" followed by RPCHash.Value.
        /// </summary>
        private static byte[] EncodeMessage(RPCMessage message)
        {
            string strMessage = message.Name + ':' + message.Data + ":" + message.Sn + ":" + RPCHash.Value;

            return System.Text.Encoding.UTF8.GetBytes(strMessage);
        }


        private static RPCMessage DecodeMessage(ArraySegment<byte> data)
        {
            string strMessage = System.Text.Encoding.UTF8.GetString(data.Array, data.Offset, data.Count);

            // The first colon ends the name, so names cannot contain ':' while JSON bodies may.
            int colonIndex = strMessage.IndexOf(':');
            if (colonIndex < 0) throw new Exception();

            string name = strMessage.Substring(0, colonIndex);
            string jsonString = strMessage.Substring(colonIndex + 1);

            string sn = "0";
            // The sequence number is read after the last "}:", which skips colons inside the JSON
            // object. For example, the remainder {"a":1}:7 has "}:" at index 6, moved to 7, giving
            // Sn "7" from index 8 on and Data {"a":1}.
            int lastJsonStringIndex = jsonString.LastIndexOf("}:");
            // With no "}:" past index 0, the whole remainder stays as Data and Sn defaults to 0.
            // int.Parse throws if the trailing text is not a plain integer.
            if (lastJsonStringIndex > 0)
            {
                lastJsonStringIndex++;
                sn = jsonString.Substring(lastJsonStringIndex + 1);
                jsonString = jsonString.Substring(0, lastJsonStringIndex);
            }

            return new RPCMessage { Name = name, Data = jsonString, Sn = int.Parse(sn) };
        }


        /// <summary>
        /// Builds settings that register CustomStructFieldConverter&lt;Timestamp, long&gt; and
        /// write JSON without indentation.
        /// </summary>
        private static JsonSerializerSettings CreateJsonSerializerSettings()
        {
            JsonSerializerSettings jsonSetting = new JsonSerializerSettings();
            jsonSetting.Converters = new List<JsonConverter>() { new CustomStructFieldConverter<Timestamp, long>() };
            jsonSetting.Formatting = Formatting.None;
            return jsonSetting;
        }
    }


    /// <summary>
    ///     오류가 발생시 전송되는 오류메시지 객체입니다.
    /// </summary>
    public class LogicError : IJsonMessage
    {
        public string msg;


        public LogicError(string msg)
        {
            this.msg = msg;
        }
    }


    public class MailTemplateMsg
    {
        [JsonProperty]
        public string TemplateKey;
        [JsonProperty]
        public Dictionary<string, object> TemplateArgs;
    }


    [JsonConverter(typeof(CustomClassFieldConverter<ParcelOutput, string>))]
    public class ParcelOutput : ICustomFieldType<string>
    {
        [JsonProperty]
        public readonly List<string[]> Data;


        /// <summary>
        /// Starts with an empty list so Add can be called at once.
        /// </summary>
        public ParcelOutput() : this(new List<string[]>())
        {
        }


        public ParcelOutput(List<string[]> data)
        {
            this.Data = data;
        }


        /// <summary>
        /// Wraps the rows in an object on one line; for example, after Add("a","b") it yields
        /// {"Data":[["a","b"]]}.
        /// </summary>
        public string RawValue
        {
            get
            {
                var root = new Newtonsoft.Json.Linq.JObject();
                root.Add("Data", Newtonsoft.Json.Linq.JArray.FromObject(Data));
                return root.ToString(Formatting.None);
            }
        }


        /// <summary>
        /// Reverses RawValue by reading the "Data" property of the parsed object back into a list
        /// of string arrays; the input must be a JSON object that has that property.
        /// </summary>
        public static ParcelOutput FromRawValue(string strValue)
        {
            var root = Newtonsoft.Json.Linq.JObject.Parse(strValue);
            var dataNode = root.GetValue("Data");
            var listData = JsonConvert.DeserializeObject<List<string[]>>(dataNode.ToString());
            return new ParcelOutput(listData);
        }


        /// <summary>
        /// Each call appends one row; params lets the items be passed separately.
        /// </summary>
        public void Add(params string[] args)
        {
            Data.Add(args);
        }
    }


    /// <summary>
    ///     서버에서 클라이언트로 전송되는 패치정보를 전송하기 위한 Message입니다.
    /// </summary>
    public class PatchList
    {
        public bool success;
        public DocumentPatch docPatch;
    }
}
