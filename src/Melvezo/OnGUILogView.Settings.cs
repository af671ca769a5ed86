using UnityEngine;

namespace Melvezo
{
    public partial class OnGUILogView
    {
        /// <summary>
        /// Key that shows and hides the log window.
        /// </summary>
        public KeyCode DisplayKey = KeyCode.BackQuote;
        public bool DisplayWindow;

        public int LogWindowPosX = 0;
        public int LogWindowPosY = 0;
        public int LogWindowWidth = 800;
        public int LogWindowHeight = 400;
        public int WindowMargin = 10;
        public int TextHeight = 20;

        StorageLogOutput storage;
    }
}
