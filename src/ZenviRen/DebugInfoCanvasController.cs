/*
 * Drives a debug overlay that shows FPS, server endpoint and build time. On registration the
 * canvas is kept across scene loads, the server line reads "Not Connected", and the BuildTime
 * config value fills the build line; without that value the build line is hidden, the label shows
 * two lines, and the FPS and server texts move 22 units down. Update refreshes the FPS text only
 * when the injected FPS module reports a change, and attaches the main camera whenever the canvas
 * has none.
 */
using Melvezo;
using ZenviRen.Localization;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen
{
    public class DebugInfoCanvasController : Module
    {
        #region Variables

        [Injection]
        private FpsModule fpsModule = null;

        [SceneObject("DebugInfoCanvas")]
        private Canvas canvas = null;

        [SceneObject("DebugInfoCanvas/ConstText")]
        private Text constText = null;

        [SceneObject("DebugInfoCanvas/FPSText")]
        private Text fpsText = null;

        [SceneObject("DebugInfoCanvas/IPText")]
        private Text ipText = null;

        [SceneObject("DebugInfoCanvas/BuildTimeText")]
        private Text buildTimeText = null;

        #endregion Variables

        #region Public Methods

        public override void OnRegistered()
        {
            UnityEngine.Object.DontDestroyOnLoad(canvas.gameObject);

            SetServerEndpointText("Not Connected");
            string releaseTime = GameSystem.Config.Get("BuildTime");
            
            if (releaseTime != null)
                buildTimeText.CheckDefaultFont().text = releaseTime;
            else
            {
                constText.CheckDefaultFont().text = "FPS :\nSERVER :";
                fpsText.transform.SetLocalPositionY(fpsText.transform.localPosition.y - 22);
                ipText.transform.SetLocalPositionY(ipText.transform.localPosition.y - 22);
                buildTimeText.SetActive(false);
            }

            constText.SetActive(GameSystem.IsConfigOn("EnableDebugInfo"));
        }

        public void SetServerEndpointText(string serverEndpoint)
        {
            // An endpoint containing this machine's IP address is shown as "Local Server".
            if (serverEndpoint.Contains(Network.player.ipAddress))
                serverEndpoint = "Local Server";
            ipText.CheckDefaultFont().text = serverEndpoint;
        }

        public override void Update()
        {
            if (fpsModule.FpsChanged)
            {
                // Formats with at least three integer digits and two decimals, so 59.6 shows as
                // "059.60".
                fpsText.CheckDefaultFont().text = string.Format("{0,4:000.00}", fpsModule.Fps);
            }

            if (canvas.worldCamera == null)
                canvas.worldCamera = Camera.main;
        }
        
        public void ToggleDisplay()
        {
            constText.ToggleActive();
        } 

        #endregion Public Methods
    }
}
