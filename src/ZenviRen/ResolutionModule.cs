using System.Collections;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Screen = UnityEngine.Screen;
using ScreenEx = IxmeZa.ScreenEx;

namespace ZenviRen
{
    /// <summary>
    /// 해상도 관련 처리 모듈
    /// 
    /// Resolution, 풀스크린 모드 등의 설정을 변경하는데 사용되는 모듈.
    /// </summary>
    public class ResolutionModule : Module
    {
        /// <summary>
        /// 기본 스크린 가로 크기
        /// </summary>
        public static int DefaultWidth
        {
            // The default size is a float vector, so the fractional part is dropped here.
            get { return (int) ScreenEx.DEFAULT_SCREEN_SIZE.x; }
        }

        /// <summary>
        /// 기본 스크린 세로 크기
        /// </summary>
        public static int DefaultHeight
        {
            get { return (int) ScreenEx.DEFAULT_SCREEN_SIZE.y; }
        }

        /// <summary>
        /// 실제 디바이스의 가로 해상도
        /// </summary>
        public static int DeviceWidth { get; private set; }

        /// <summary>
        /// 실제 디바이스의 세로 해상도
        /// </summary>
        public static int DeviceHeight { get; private set; }

        /// <summary>
        /// 전체화면 모드 적용 상태
        /// </summary>
        public static bool FullScreen
        {
            // With no stored value the default is 1, so fullscreen is on until the player turns it
            // off.
            get { return PlayerPrefs.GetInt("FullScreen", 1) > 0; }
            private set
            {
                PlayerPrefs.SetInt("FullScreen", value ? 1 : 0);
                // Saving straight away keeps the choice even if the app is closed before prefs are
                // flushed.
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 네비게이션 바 영역이 있는 펌웨어 쓰는 기기 여부
        /// </summary>
        public static bool HasSoftKeyArea { get; private set; }

        /// <summary>
        /// Device size is read before the first SetResolution call, which needs it to work out the
        /// aspect correction.
        /// </summary>
        public static void StaticInit()
        {
            DeviceWidth = Screen.width;
            DeviceHeight = Screen.height;

            SetResolution(DefaultWidth, DefaultHeight, FullScreen);
        }

        public static void SetResolution(int w, int h, bool full)
        {
            // The device size has to be refreshed first: with the system bars shown the usable
            // height is smaller, and the ratio below depends on it.
            if (UnityPlatform.IsAndroid)
            {
                RefreshDeviceResolution(full);
            }

            var sw = (float)w;
            var sh = (float)h;
            
            if (UnityPlatform.IsAndroid || UnityPlatform.IsIOS)
            {
                var xr = DeviceWidth / sw;
                var yr = DeviceHeight / sh;

                // minr is the device aspect divided by the target aspect. For a 2400x1080 device
                // and a 1920x1080 target, xr = 1.25, yr = 1 and minr = 1.25, so the width grows to
                // 2400. A taller device instead gets more height. One target axis is kept and the
                // other stretched, so nothing is letterboxed.
                var minr = xr / yr;
                if (minr > 1)
                {
                    sw *= minr;
                }
                else
                {
                    sh /= minr;
                }
            }
            
            // The bar colour is set before the resolution changes. In fullscreen this call does
            // nothing.
            SetNavigationStatusBarColor(full, Color.black);
            Screen.SetResolution((int)sw, (int)sh, full);

            // The mode is stored only after it has been applied, so a restart reuses the last
            // applied setting.
            FullScreen = full;

            Melvezo.Chore.Execute(RefreshCanvases());
        }

        /// <summary>
        /// Runs the action on the Android activity's UI thread, where window calls must be made;
        /// other platforms have no such bars, so nothing runs there.
        /// </summary>
        private static void RunOnAndroidUiThread(System.Action action)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activity.Call("runOnUiThread", new AndroidJavaRunnable(action));
            }
        }

        private static void ApplyNavigationStatusBarColor(Color color)
        {
            // These handles are disposed at the end of the block so no Java references are left
            // behind.
            using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
            using (var window = activity.Call<AndroidJavaObject>("getWindow"))
            {
                var argb = color.ToARGB();
                window.Call("addFlags", unchecked((int)0x80000000));
                window.Call("setStatusBarColor", argb);
                window.Call("setNavigationBarColor", argb);
            }
        }

        /// <summary>
        /// 안드로이드 네비게이션바와 상태바의 색상을 설정한다.
        /// </summary>
        /// <param name="fullscreen">전체화면 여부.</param>
        /// <param name="color">색상.</param>
        private static void SetNavigationStatusBarColor(bool fullscreen, Color color)
        {
            // In fullscreen the bars are hidden, so their colour is not touched.
            if (fullscreen)
            {
                return;
            }

            RunOnAndroidUiThread(() => ApplyNavigationStatusBarColor(color));
        }

        /// <summary>
        /// 변경된 해상도에 맞춰 RectTransform이 달린 오브젝트들을 갱신해 레이아웃 문제가 발생하지 않도록 한다.
        /// </summary>
        private static IEnumerator RefreshCanvases()
        {
            // Waiting several frames and then a short delay lets the new screen size take effect
            // before the layouts are rebuilt.
            yield return WaitFor.Update();
            yield return WaitFor.Update();
            yield return WaitFor.Update();
            yield return WaitFor.Seconds(0.1f);

            Canvas.ForceUpdateCanvases();

            // 캔버스 크기 변경 이후 사이즈 변경이 이루어지지 않아 해상도 변경시 이미지 잘림 현상이 발생할 수 있다.
            // 이 문제를 회피하기 위해 모든 RectTransform의 레이아웃을 갱신한다.
            var transforms = Resources.FindObjectsOfTypeAll<RectTransform>();
            foreach (var t in transforms)
            {
                LayoutRebuilder.MarkLayoutForRebuild(t);
            }
            
            // A second forced update applies the rebuilds marked above in this frame.
            Canvas.ForceUpdateCanvases();
        }

        public class ChangeResolution : RequestBase
        {
            public int TargetWidth;
            public int TargetHeight;
            public bool UseFullScreen;
        }

        /// <summary>
        /// 해상도를 설정한다.
        /// </summary>
        [Handler]
        private IEnumerator OnChangeResolution(ChangeResolution request)
        {
            SetResolution(request.TargetWidth, request.TargetHeight, request.UseFullScreen);

            // The reply waits two frames so the caller sees the resolution already applied.
            yield return WaitFor.Update();
            yield return WaitFor.Update();
            request.Reply();
        }

        /// <summary>
        /// 안드로이드 디바이스의 해상도 정보를 갱신한다.
        /// </summary>
        public static void RefreshDeviceResolution(bool fullscreen)
        {
            int realResolutionHeight;
            int resolutionHeight;

            using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var metrics = new AndroidJavaObject("android.util.DisplayMetrics"))
            {
                var display = player.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getWindowManager").Call<AndroidJavaObject>("getDefaultDisplay");

                display.Call("getMetrics", metrics);
                resolutionHeight = metrics.Get<int>("heightPixels");

                display.Call("getRealMetrics", metrics);

                DeviceWidth = metrics.Get<int>("widthPixels");

                realResolutionHeight = metrics.Get<int>("heightPixels");

                // In fullscreen the real height includes the system bars. Otherwise only the
                // usable height counts.
                DeviceHeight = fullscreen ? realResolutionHeight : resolutionHeight;
                // A real height above the usable height means the bars take up part of the screen.
                HasSoftKeyArea = realResolutionHeight > resolutionHeight;
            }
        }

        /// <summary>
        /// 키보드가 차지하는 높이를 실제 스크린 높이에 대한 비율로 반환한다.
        /// </summary>
        public class GetKeyboardHeight : QueryBase
        {
            [QueryReply]
            public float Height;
        }

        /// <summary>
        /// 현재 키보드의 높이를 조회한다.
        /// </summary>
        [Handler]
        private bool OnHandler(GetKeyboardHeight msg)
        {
            msg.Height = KeyboardHeight();
            return true;
        }

        public float KeyboardHeight()
        {
            float keyboardHeight = 0f;

            float androidKeyboardHeight = 0f;
            using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer"))
            using (var view = currentActivity.Call<AndroidJavaObject>("getView"))
            using (var rect = new AndroidJavaObject("android.graphics.Rect"))
            {
                view.Call("getWindowVisibleDisplayFrame", rect);
                int visibleWindowHeight = rect.Call<int>("height");
                Debug.Log("Screen.height: " + Screen.height);
                Debug.Log("DeviceHeight: " + DeviceHeight);
                Debug.Log("visibleWindowHeight: " + visibleWindowHeight);
                // The keyboard height in device pixels is the part of the device height that lies
                // outside the visible frame.
                androidKeyboardHeight = DeviceHeight - visibleWindowHeight;
                Debug.Log("androidKeyboardHeight: " + androidKeyboardHeight);
            }

            // Device pixels are scaled to the render resolution. With DeviceHeight 2400, a visible
            // height of 1600 and Screen.height 1920, 800 device pixels become 640.
            keyboardHeight = androidKeyboardHeight/DeviceHeight * Screen.height;
            Debug.Log("keyboardHeight: " + keyboardHeight);

            return keyboardHeight;
        }
    }
}
