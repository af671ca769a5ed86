/*
 * Records what a camera renders into an animated GIF, handing the slow encoding to an
 * AniGifEncodeModule hosted on its own cord. StartRecording creates that cord once, allocates the
 * frame texture, sends StartEncodingCall with a unique file path and hooks the camera through
 * RenderImageAssistant. Each Rendered callback passes the image through and, once per frame
 * interval, crops the configured area into frameTex and sends its pixels as AddFrameCall.
 * StopRecording unhooks the camera, sends FinishEncodingCall and frees the texture. After that,
 * EncodingCompleted replies can log progress at a set period; OnUnregistering stops any recording,
 * stops the cord and frees the material.
 */
using UnityEngine;
using UnityDebug = UnityEngine.Debug;

namespace Melvezo {
    public partial class AniGifModule : Module {
        public class Options {            
            public int Quality;
            public int FrameRate;
            public int Repeat;
            public PointI Size;
            /// <summary>
            /// Source region in normalized coordinates, with top and bottom measured downward;
            /// DrawQuad uses it as texture coordinates.
            /// </summary>
            public RectF Area;
            public bool LogEncodingProgress;
            /// <summary>
            /// Period handed to the TimeTracker that limits how often progress is logged after
            /// recording stops.
            /// </summary>
            public float EncodingProgressPeriod;
        }

        private class EncodingCord : Cord {
            protected override void OnInitialize() {
                // The cord hosts only the encoder module, which receives the start, frame and
                // finish calls this class dispatches to it.
                Polling = false;
                RegisterModule(new AniGifEncodeModule(), ModulePriority.Default);
            }
        }

        public const string DEFAULT_SAVE_DIRECTORY = "Screenshots/AniGif";
        public const string DEFAULT_SAVE_NAME = "Ani";
        public string SaveFileFolder, SaveFileName;

        public bool IsRecording { get; private set; }
        public int RecordedFrame => frameCount;
        public float RecordedTime => lastFrameCaptureTime - captureStartTime;

        private Camera targetCamera;
        private Options opt;
        float captureStartTime, lastFrameCaptureTime;
        int frameCount;
        TimeTracker progressTracker;
        Material blitMat;
        Cord cord;

        public override void OnRegistered() {
            PrepareBlitMaterial();
        }
        public override void OnUnregistering() {
            // Recording is finished without opening the file, so FinishEncodingCall is dispatched
            // before the StopCall below.
            if (IsRecording)
                StopRecording(false);
            if (cord != null) {
                var msg = new Cord.StopCall();
                Cord.DispatchTo(cord, msg);
                cord = null;
            }
            Smart.Cleanup(ref blitMat);
        }
        
        public void StartRecording(Camera camera, Options options) {
            targetCamera = camera;
            opt = options;
            PrepareEncoder();
            PrepareTexture();
            var msg = new AniGifEncodeModule.StartEncodingCall {
                FilePath = PathEx.AssureUniqueFilePath(UnityPath.ProjectToFullPath(SaveFileFolder), SaveFileName, ".gif"),
                Quality = opt.Quality,
                FrameRate = opt.FrameRate,
                Repeat = opt.Repeat,
            };
            Cord.DispatchTo(cord, msg);
            IsRecording = true;
            // Zero marks that no frame has been captured yet; the Rendered handler uses it to set
            // captureStartTime and reset frameCount.
            lastFrameCaptureTime = 0;
            RenderImageAssistant.Enable(targetCamera, this);
        }
        public void StopRecording(bool openFile) {
            IsRecording = false;
            RenderImageAssistant.Disable(targetCamera, false);
            var msg = new AniGifEncodeModule.FinishEncodingCall {
                ShowInfo = true, OpenFile = openFile
            };
            Cord.DispatchTo(cord, msg);
            CleanupTexture();
            targetCamera = null;
            // Created here because progress is only logged once IsRecording is false, against the
            // frameCount reached by this point.
            progressTracker = TimeTracker.Create(opt.EncodingProgressPeriod, ClockType.UnityFrameTime);
        }
        
        [Handler]
        void Handler(RenderImageAssistant.Rendered msg) {
            blitMat.SetTexture("_MainTex", msg.Source);
            // The image always reaches its destination, whether or not this call captures a frame.
            Graphics.Blit(msg.Source, msg.Dest, blitMat);
            // FrameRate 10 gives an interval of 0.1, so a frame is captured only once real time
            // passes the last capture by 0.1.
            var interval = 1f / opt.FrameRate;
            var nextCaptureTime = lastFrameCaptureTime + interval;
            var now = TimeEx.RealtimeSinceStartup;
            if (now < nextCaptureTime)
                return;
            // First capture: nextCaptureTime equals the interval, so it passes as soon as realtime
            // exceeds it; the start time is taken from this moment.
            if (lastFrameCaptureTime == 0) {
                lastFrameCaptureTime = nextCaptureTime;
                captureStartTime = TimeEx.RealtimeSinceStartup;
                frameCount = 0;
            }
            else {
                // Stores now rather than nextCaptureTime, so lateness is not carried over: a
                // capture 0.13 after the last makes the next one due 0.1 after now.
                lastFrameCaptureTime = now;
            }

            // Temporary target at the output size and the source format; it is released once
            // BlitToFrameTexture has copied its pixels into frameTex.
            var target = RenderTexture.GetTemporary(opt.Size.x, opt.Size.y, 0, msg.Source.format);
            BlitToFrameTexture(msg.Source, target);
            RenderTexture.ReleaseTemporary(target);
            var cmsg = new AniGifEncodeModule.AddFrameCall {
                Frame = new Moments.Encoder.GifFrame {
                    Width = frameTex.width,
                    Height = frameTex.height,
                    Data = frameTex.GetPixels32()
                }
            };
            Cord.DispatchTo(cord, cmsg);
            // Counts frames sent to the encoder; it is the denominator of the progress percentage.
            ++frameCount;
        }
        [Handler]
        void Handler(AniGifEncodeModule.EncodingCompleted msg) {
            if (!opt.LogEncodingProgress) return;
            if (IsRecording) return;
            if (!progressTracker.IsPeriodOver) return;
            // With 45 of 60 frames encoded this logs 75.00%.
            var progress = 100f * msg.FrameCount / frameCount;
            UnityDebug.Log($"EncodingProgress: {progress:F2}%");
        }

        // ================================================================================ //
        
        void PrepareBlitMaterial() {
            blitMat = new Material(Shader.Find("Hidden/BlitCopy"));
            // Keeps the material out of the hierarchy and out of scene saving; it is freed with
            // Smart.Cleanup in OnUnregistering.
            blitMat.hideFlags = HideFlags.HideAndDontSave;
        }
        void PrepareEncoder() {
            // The cord is created once and reused by later recordings; only OnUnregistering stops
            // it.
            if (cord == null) {
                cord = new EncodingCord();
                cord.Run("AniGifEncodingCord");
            }
        }
        void PrepareTexture() {
            // A new ARGB32 texture without mipmaps is made for each recording at the output size
            // and freed by StopRecording.
            frameTex = new Texture2D(opt.Size.x, opt.Size.y, TextureFormat.ARGB32, false);
        }
        void CleanupTexture() {
            Smart.Cleanup(ref frameTex);
        }
        void BlitToFrameTexture(RenderTexture src, RenderTexture dest) {
            // dest is made active so the quad draws into it and ReadPixels reads from it;
            // PopActive restores the previous target.
            RenderTextureEx.PushActive(dest);
            blitMat.SetTexture("_MainTex", src);
            GL.PushMatrix();
            // Orthographic 0..1 projection, so the quad in DrawQuad covers the whole target.
            GL.LoadOrtho();
            blitMat.SetPass(0);
            DrawQuad();
            GL.PopMatrix();
            // Copies the active render texture into frameTex's CPU-side pixels, which GetPixels32
            // then reads.
            frameTex.ReadPixels(new Rect(0, 0, frameTex.width, frameTex.height), 0, 0, false);
            RenderTextureEx.PopActive();
        }
        void DrawQuad() {
            GL.Begin(GL.TRIANGLE_STRIP);
            // Bottom-left gets v = 1 - Area.bottom because Area's y runs downward while texture v
            // runs upward; top 0 and bottom 0.5 sample v from 1 to 0.5, the upper half.
            GL.TexCoord2(opt.Area.left, 1 - opt.Area.bottom);
            GL.Vertex3(0, 0, 0);
            GL.TexCoord2(opt.Area.left, 1 - opt.Area.top);
            GL.Vertex3(0, 1, 0);
            GL.TexCoord2(opt.Area.right, 1 - opt.Area.bottom);
            GL.Vertex3(1, 0, 0);
            GL.TexCoord2(opt.Area.right, 1 - opt.Area.top);
            GL.Vertex3(1, 1, 0);
            GL.End();
        }
        
        /// <summary>
        /// Resize the texture to a specified dimension
        /// </summary>
        /// <param name="tex">The texture to resize</param>
        /// <param name="width">New width</param>
        /// <param name="height">New height</param>
        void Resize(Texture2D tex, int width, int height) {
            if (tex.width == width && tex.height == height)
                return;
            // Each new pixel samples the old texture bilinearly at x/width, y/height; a width of 4
            // samples u at 0, 0.25, 0.5 and 0.75.
            var colors = new Color[width * height];
            float dW = 1f / width;
            float dH = 1f / height;

            for (int n = 0; n < colors.Length; n++) {
                int x = n % width;
                int y = n / width;
                colors[n] = tex.GetPixelBilinear(dW * x, dH * y);
            }
            tex.Resize(width, height);
            tex.SetPixels(colors, 0);
            tex.Apply();
        }
    }
}
