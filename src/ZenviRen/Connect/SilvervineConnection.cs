/*
 * Wraps the raw Connection for game logic requests. Every response passes through SetDocument
 * before the caller's callback runs, so document patches and table resyncs in the response reach
 * ServerDataModule first. ConnectionCallback reports back through OnError and LoginCompleted,
 * which set IsValid and raise the error count. The blocking Send uses that count to stop waiting
 * when an error arrives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NewtonJson = Newtonsoft.Json.JsonConvert;
using SCEncoding = System.Text.Encoding;
using System.Text;
using SilvervineServerEngine;
using System.Threading;
using UnityEngine;
using SilvervineCore.Logging;
using Debug = SilvervineCore.Logging.Debug;
using MVTCG.Network;
using ZenviRen.Protocol;


namespace ZenviRen.Connect
{
    public class SilvervineConnection : ZenviRen.Protocol.SilvervineConnectionBase, ZenviRen.Protocol.ISilvervineConnection
    {
        readonly Connection rawConnection;

        readonly ErrorNotifier errorNotifier;

        public Connection.State State
        {
            get { return rawConnection.CurrentState; }
        }

        public bool IsValid { get; private set; }

        /// <summary>
        /// This counter only goes up, once per OnError. Send compares it with a snapshot and never
        /// resets it.
        /// </summary>
        int errorCount;

        /// <summary>
        /// Nothing happens unless the raw connection is in the SessionRepair state.
        /// </summary>
        public void TrySessonRepair()
        {
            if(rawConnection.CurrentState == Connection.State.SessionRepair)
            {
                rawConnection.RetrySessionRepair();
            }
        }

        /// <summary>
        /// Blocks the calling thread, pumping IO every 10 ms until a response arrives or a connection
        /// error is reported; a null response keeps it looping, and there is no timeout.
        /// </summary>
        public ResType Send<ReqType, ResType>(string category, string method, ReqType arg) where ResType : class
        {
            ResType response = null;
            // The snapshot is taken before sending, so errors that came before this call do not
            // abort the wait.
            int errorsBefore = errorCount;
            // The error callback throws an Exception with the logic error's message, from wherever
            // the base class invokes it.
            this.SendAsync<ReqType, ResType>(category, method, arg, res => { response = res; }, err => throw new Exception(err.msg));
            while(response == null)
            {
                if (errorCount != errorsBefore)
                {
                    throw new Exception("Connection error while waiting for " + category + "." + method);
                }
                // Pumping IO here is what lets the response arrive and set response while the
                // thread waits.
                this.rawConnection.PerformIO();
                Thread.Sleep(10);
            }
            return response;
        }

        public override void SendAsync<ReqType, ResType>(string category, string method, ReqType arg, Action<ResType> callback, Action<LogicError> errorCallback)
        {
            // Combined delegates run in order, so SetDocument runs before callback. If callback is
            // null, only SetDocument runs.
            base.SendAsync(category, method, arg, new Action<ResType>(SetDocument) + callback, errorCallback);
        }
        
        public SilvervineConnection(Silvervine.Collection.ConnectionArgument argument, bool enableLog, ErrorNotifier errorNotifier, InboxMessageCallback inboxCallback) : base(enableLog, inboxCallback)
        {
            // The raw connection reports to this object through ConnectionCallback and starts connecting at once.
            this.rawConnection = new Connection(argument, new ConnectionCallback(this));
            this.errorNotifier = errorNotifier;
        }

        /// <summary>
        /// No ConnectionCallback is created here, so IsValid stays false unless something calls
        /// LoginCompleted.
        /// </summary>
        public SilvervineConnection(Connection rawConnection, ErrorNotifier errorNotifier) : base(false, null)
        {
            this.rawConnection = rawConnection;
            this.errorNotifier = errorNotifier;
        }

        /// <summary>
        /// Each error keeps the connection invalid until the next LoginCompleted. The notifier is
        /// optional.
        /// </summary>
        public void OnError(ConnectionError error, int code) {

            IsValid = false;
            errorCount++;

            if (errorNotifier != null) {
                errorNotifier(error, code);
            }
        }

        public void LoginCompleted()
        {
            IsValid = true;
        }

        public void PerformIO()
        {
            this.rawConnection.PerformIO();
        }

        protected override void SendRaw(byte[] payload)
        {
            // The payload is only queued here and is not sent right away.
            this.rawConnection.EnqueueGameLogicMessageToServer(payload);
        }

        /// <summary>
        /// Reflection reads each public field of the response. A DocumentPatch field is patched,
        /// and a list or a single DocumentTableResync is resynced. Properties are ignored. If no
        /// ServerDataModule exists, nothing is applied.
        /// </summary>
        static void SetDocument<T>(T data) where T : class
        {
            var module = Melvezo.GameSystem.FindModule<ServerDataModule>();
            if (module != null) {
                var type = data.GetType();
                var fs = type.GetFields();

                foreach (var f in fs) {
                    var value = f.GetValue(data);
                    if (value is DocumentPatch) {
                        module.PatchDocument(value as DocumentPatch);
                        Melvezo.Trace.Info("ApplyPatch: " + type.FullName);
                    }
                    else if (value is List<DocumentTableResync>)
                    {
                        module.ResyncDocumentTable(value as List<DocumentTableResync>);
                        Melvezo.Trace.Info("ApplyResync: " + type.FullName);
                    }
                    else if (value is DocumentTableResync)
                    {
                        module.ResyncDocumentTable(value as DocumentTableResync);
                        Melvezo.Trace.Info("ApplyResync: " + type.FullName);
                    }
                }
            }
        }
    }
}
