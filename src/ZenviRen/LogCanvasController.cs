/*
 * Mirrors logger output into an on-screen Unity log panel. Log and LogException only add entries
 * to logQueue under lockObj, and Update later turns the queued entries into Text objects cloned
 * from logText under Content, and only while the canvas is active. On registration, entries
 * already held by a StorageLogOutput are drawn directly, then the controller adds itself as a
 * logger output, and it removes itself on unregistering. Error-level entries set the alert flag,
 * which may open the panel outside the editor when ShowLogWhenError is on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen
{
    public partial class LogCanvasController : Module, Melvezo.Logger.IOutput
    {
        /// <summary>
        /// Holds one message between logging and display: Important turns it red, and a Stacktrace
        /// adds its own lines below it.
        /// </summary>
        private struct LogEntry
        {
            public string Log;
            public string Stacktrace;
            public bool Important;
        }

        [SceneObject("DebugInfoCanvas")]
        private Canvas canvas;
        [SceneObject("DebugInfoCanvas/LogScrollView/Content")]
        private Transform Content;

        /// <summary>
        /// Guards logQueue and alert, which the logging callbacks write and Update reads.
        /// </summary>
        private object lockObj = new object();
        private List<LogEntry> logQueue = new List<LogEntry>();
        private bool alert = false;

        // Test
        private TimeTracker tracker1 = TimeTracker.Create(1f, 5f);
        private TimeTracker tracker2 = TimeTracker.Create(1f, 5f);
        private TimeTracker tracker3 = TimeTracker.Create(1f, 10f);

        /// <summary>
        /// Copies every displayed line to the clipboard on each toggle, whether the panel is
        /// opening or closing.
        /// </summary>
        public static void ToggleDisplay()
        {
            LogCanvasController controller = GameSystem.FindModule<LogCanvasController>();
            controller.logScrollView.ToggleActive();
            controller.SetClipBoard();
        }

        public override void OnRegistered()
        {
            // Shared 설정에 따라 패널 상태가 결정됨
            logScrollView.SetActive(false);

            CollectPassedByLog();
            logText.GetComponent<Text>().text = string.Empty;
            GameSystem.Logger.AddOutput(this);
        }

        public override void Update()
        {
            // While the canvas is inactive, entries stay queued and are drawn together once it is
            // active again.
            if (!canvas.gameObject.activeSelf)
                return;

            lock (lockObj)
            {
                foreach (var l in logQueue)
                    AddLine(l);

                logQueue.Clear();
            }

            // The flag is cleared even when the panel is not opened, so only a later error can
            // trigger it again.
            if (alert)
            {
                // 에디터에서는 로그가 몰리면 답답하니까 무조건 Open 시키지 않는다
                if (!Application.isEditor)
                {
                    // Open 설정이 있을 때만
                    if (GameSystem.IsConfigOn("ShowLogWhenError"))
                        logScrollView.SetActive(true);
                }

                alert = false;
            }
        }

        public override void OnUnregistering()
        {
            GameSystem.Logger.RemoveOutput(this);
        }

        public void Log(LogSource source, LogLevel level, DateTime ts, object channel, string message, string stacktrace)
        {
            lock (lockObj)
            {
                string text = message;

                // Error and Critical both show in red, but only Critical passes its stacktrace on
                // for display.
                bool important = (level >= LogLevel.Error);
                QueueLog(text, important, level == LogLevel.Critical ? stacktrace : null);

                if (important)
                    alert = true;
            }
        }

        public void LogException(LogSource source, DateTime ts, object channel, Exception e)
        {
            lock (lockObj)
            {
                string message = e.Message;

                // Exceptions are always shown in red with their stack trace, whatever their source
                // or channel.
                QueueLog(message, true, e.StackTrace);

                alert = true;
            }
        }

        public void Cleanup()
        {
        }

        private void CollectPassedByLog()
        {
            var output = GameSystem.Logger.FindOutput<StorageLogOutput>();
            if (output == null)
                return;

            // Stored entries are drawn at once rather than queued, and they carry no stacktrace.
            for (int i = 0; i < output.Entries.Count; i++)
            {
                var log = output.Entries.GetLine(i);

                var entry = default(LogEntry);
                entry.Log = log.Log;
                entry.Important = (log.Level >= LogLevel.Error);

                AddLine(entry);
            }
        }

        /// <summary>
        /// Callers already hold lockObj, so this adds to the list without locking again.
        /// </summary>
        private void QueueLog(string log, bool important, string stacktrace = null)
        {
            var entry = default(LogEntry);
            entry.Log = log;
            entry.Stacktrace = stacktrace;
            entry.Important = important;

            logQueue.Add(entry);
        }

        private void AddLine(LogEntry e)
        {
            if (e.Important)
                AddLog("<color=#FF0000FF>" + e.Log + "</color>");
            else
                AddLog(e.Log);

            // Each non-empty piece of the stacktrace between Separator.LINE_SEPARATORS becomes its
            // own plain, uncoloured line after the message.
            if (!e.Stacktrace.IsNullOrEmpty())
            {
                var additionalLog = e.Stacktrace.Split(Separator.LINE_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < additionalLog.Length; ++i)
                {
                    var log = additionalLog[i];
                    AddLog(log);
                }
            }
        }

        private void AddLog(string log)
        {
            // Every line is a separate clone under Content, which is what SetClipBoard later reads
            // back.
            var logTextObj = GameObject.Instantiate(logText, Content);
            var logTextComponent = logTextObj.GetComponent<Text>();
            logTextComponent.text = log;
        }

        // Test
        void TestPrint()
        {
            // Each tracker fires on its own period: a plain log, an error, then a thrown
            // exception.
            if (tracker1.IsPeriodOver)
                Debug.Log("Log " + DateTime.Now.ToLongTimeString());
            if (tracker2.IsPeriodOver)
                Debug.LogError("Error " + DateTime.Now.ToLongTimeString());
            if (tracker3.IsPeriodOver)
                throw new Exception("Exception " + DateTime.Now.ToLongTimeString());
        }

        public void SetClipBoard()
        {
            // Joins the text of the Text components under Content in the order they are returned,
            // one per line.
            Text[] t = Content.GetComponentsInChildren<Text>();
            StringBuilder text = new StringBuilder();

            foreach (var i in t)
            {
                text.AppendLine(i.text);
            }
            UniClipboard.SetText(text.ToString());
        }
    }
}
