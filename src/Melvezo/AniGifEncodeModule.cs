/*
 * Wraps a GIF encoder behind three message handlers that must arrive in order: start, then any
 * number of frames, then finish. StartEncodingCall configures repeat, quality and frame rate,
 * prepares the target path, opens the file on the encoder and resets the per-recording counters.
 * AddFrameCall encodes one frame, adds its timing and replies with the running frame count.
 * FinishEncodingCall closes the encoder, optionally logs a summary and, on Windows, opens the
 * file. Frame and finish calls that arrive while no encoding is active only log an error.
 */
using System.Diagnostics;
using UnityDebug = UnityEngine.Debug;

namespace Melvezo {
    public class AniGifEncodeModule : Module {
        public class StartEncodingCall : MessageBase {
            public string FilePath;
            public int Repeat;
            public int Quality;
            public int FrameRate;
        }
        public class AddFrameCall : MessageBase {
            public Moments.Encoder.GifFrame Frame;
        }
        public class FinishEncodingCall : MessageBase {
            public bool ShowInfo;
            public bool OpenFile;
        }
        /// <summary>
        /// Sent after every encoded frame, not just at the end; FrameCount is the number of frames
        /// encoded so far in this recording.
        /// </summary>
        public class EncodingCompleted : MessageBase {
            public int FrameCount;
        }
        
        public bool IsEncoding { get; private set; }
        
        private string filePath;
        private Moments.Encoder.GifEncoder encoder = new Moments.Encoder.GifEncoder();
        Stopwatch stopwatch = new Stopwatch();
        int frameCount;
        /// <summary>
        /// Sum of milliseconds spent inside encoder.AddFrame only; both counters are zeroed by each
        /// StartEncodingCall.
        /// </summary>
        long totalEncodingTime;

        public override void OnRegistered() {
        }
        public override void OnUnregistering() {
        }
        
        [Handler]
        void Handler(StartEncodingCall msg) {
            encoder.SetRepeat(msg.Repeat);
            encoder.SetQuality(msg.Quality);
            encoder.SetFrameRate(msg.FrameRate);
            encoder.ResetSize();
            filePath = msg.FilePath;
            // Runs before encoder.Start, which is given the same path.
            PathEx.AssurePath(filePath);
            encoder.Start(filePath);
            frameCount = 0;
            totalEncodingTime = 0;
            IsEncoding = true;
        }
        [Handler]
        void Handler(AddFrameCall msg) {
            if (!IsEncoding) {
                UnityDebug.LogError($"{nameof(AniGifEncodeModule)}.{nameof(Handler)}(): Currently not encoding");
                return;
            }
            // Reset before Start so only this AddFrame call is timed; frames taking 40 ms and 60
            // ms give totalEncodingTime 100.
            stopwatch.Reset();
            stopwatch.Start();
            encoder.AddFrame(msg.Frame);
            stopwatch.Stop();
            ++frameCount;
            totalEncodingTime += stopwatch.ElapsedMilliseconds;
            var cmsg = new EncodingCompleted {
                FrameCount = frameCount
            };
            Cord.DispatchTo(null, cmsg);
        }
        [Handler]
        void Handler(FinishEncodingCall msg) {
            if (!IsEncoding) {
                UnityDebug.LogError($"{nameof(AniGifEncodeModule)}.{nameof(Handler)}(): Currently not encoding");
                return;
            }
            encoder.Finish();
            IsEncoding = false;
            if (msg.ShowInfo)
                UnityDebug.Log($"Encoding Finished: {filePath} / Frames: {frameCount} / {totalEncodingTime / 1000f:F1}s");
            if (msg.OpenFile && UnityPlatform.Kind == PlatformKind.Windows) {
                var psi = new ProcessStartInfo();
                psi.FileName = filePath;
                // With shell execute, the system opens the .gif with its associated program
                // instead of trying to run it as an executable.
                psi.UseShellExecute = true;
                psi.WindowStyle = ProcessWindowStyle.Minimized;
                Process.Start(psi);
            }
        }
    }
}
