/*
 * Connects server engine events to a SilvervineConnection. Successful handshakes and session
 * repairs mark the login as completed. Handshake failures, repair failures and kicks go to
 * OnError, with their enum cast to an int code. Incoming game logic data is passed straight to
 * DispatchMessage. Log lines are written with Console.WriteLine, and the engine's own DebugLog
 * output is thrown away.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using SilvervineCore.Logging;
using SilvervineServerEngine;
using UnityEngine;

namespace ZenviRen.Connect
{
    public class ConnectionCallback : IConnectionCallback
    {
        SilvervineConnection connection;

        public ConnectionCallback(SilvervineConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// The engine's log messages are dropped on purpose, whatever their level.
        /// </summary>
        public void DebugLog(SilvervineServerEngine.LogLevel lv, string message)
        {
            
        }

        public void HandshakeFailed(HandshakeResultCode code)
        {
            StampDebugLog("Connection: HandshakeFailed. code={0}", code);
            connection.OnError(ConnectionError.HandshakeFailed, (int)code);
        }

        public void KickedByServer(KickReason reason, Dictionary<string, string> detail)
        {
            // The detail map becomes text such as "a=1, b=2" for {a:1, b:2}. Select throws if
            // detail is null, so a null map would stop the error from being reported.
            var detailPairs = detail.Select(x => string.Format("{0}={1}", x.Key, x.Value)).ToArray();
            var detailText = string.Join(", ", detailPairs);
            StampDebugLog("Connection: KickedByServer. reason={0} details={1}", reason.ToString(), detailText);
            // Only the reason reaches OnError. The detail text is only logged.
            connection.OnError(ConnectionError.KickedByServer, (int)reason);
        }

        public void HandshakeSucceeded(long sessionId)
        {
            StampDebugLog("Connection: HandshakeSucceeded 로그인 성공! sessionId={0}", sessionId);
            connection.LoginCompleted();
        }

        public void ReceivedGameLogicMessageFromServer(ArraySegment<byte> data)
        {
            connection.DispatchMessage(data);
        }

        public void SessionRepairFailed(HandshakeResultCode code)
        {
            StampDebugLog("Connection: SessionRepairFailed 세션 복구가 실패했습니다. 재시도합니다. code={0}", code);
            // A repair failure counts as a connection error, so IsValid goes false and the error
            // count rises, which ends any blocking Send that is waiting.
            connection.OnError(ConnectionError.SessionRepairFailed, (int)code);
        }

        public void SessionRepairStarted()
        {
            StampDebugLog("Connection: SessionRepairStarted 세션 복구 절차를 시작합니다.");
        }

        public void SessionRepairSucceeded(long newSessionId)
        {
            StampDebugLog("Connection: SessionRepairSucceeded 세션이 복구되었습니다. newSessionId={0}", newSessionId);
            // A repaired session is treated the same as a fresh login and makes the connection
            // valid again.
            connection.LoginCompleted();
        }

        void StampDebugLog(string format, params object[] args)
        {
            // Any braces inside messages are read as format placeholders.
            Console.WriteLine(format, args);
        }
    }
}
