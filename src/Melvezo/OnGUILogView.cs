/*
 * Draws an on-screen IMGUI log window, shown and hidden with DisplayKey, listing entries from the
 * logger's StorageLogOutput from the bottom of the window upward.
 */
using System;
using UnityEngine;
using Melvezo;

namespace Melvezo
{
    [AddComponentMenu("SUF/UI/OnGUILogView")]
    public partial class OnGUILogView : MonoBehaviour
    {
        void Awake() { }
        void Start() { }
        void Update()
        {
            if (Input.GetKeyDown(DisplayKey))
                DisplayWindow = !DisplayWindow;
        }
        void LateUpdate() { }
        void FixedUpdate() { }

        void OnGUI()
        {
            if (!DisplayWindow) return;

            Rect rt;
            // A zero or negative width or height suppresses the window entirely.
            if (LogWindowWidth > 0 && LogWindowHeight > 0)
            {
                rt = new Rect(LogWindowPosX, LogWindowPosY, LogWindowWidth, LogWindowHeight);
            }
            else
            {
                return;
            }

            GUI.Window(1, rt, LogWindow_Function, String.Empty);
        }

        void OnDestroy() { }

        void LogWindow_Function(int id)
        {
            if (storage == null)
            {
                // The storage output is looked up lazily and retried on each draw until the logger
                // has one.
                storage = GameSystem.Logger.FindOutput<StorageLogOutput>();
                if (storage == null) return;
            }

            var availableHeight = LogWindowHeight - WindowMargin * 2;
            // Number of rows that fit: height 300, margin 10 and text height 20 give (300 - 20) /
            // 20 = 14 rows.
            var lineCnt = availableHeight / TextHeight;
            if (lineCnt <= 0) return;

            if (storage != null)
            {
                uint cnt = 0;
                for (int i = 0; i < storage.Entries.Count; ++i)
                {
                    StorageLogOutput.LogEntry logEntry = storage.Entries.GetLatestLine(i);

                    // Each index sits one row higher than the previous one, so index 0 from
                    // GetLatestLine is at the bottom: with height 300, margin 10 and text height
                    // 20, i = 0 gives posY 270.
                    var posY = LogWindowHeight - WindowMargin - TextHeight * (i + 1);
                    var labelRt = new Rect(WindowMargin, posY, (LogWindowWidth - WindowMargin * 2), TextHeight);

                    GUI.Label(labelRt, logEntry.Log);

                    // Stops once the rows are filled, so the top row lands at the margin (i = 13
                    // gives posY 10) instead of above the window.
                    if (++cnt >= lineCnt) break;
                }
            }
        }
    }
}
