/*
 * Runs in the editor as a test harness driven by inspector buttons. It loads an effect prefab
 * either directly or through EffectTool.PlayOnce and logs the growth in allocated memory and the
 * elapsed timer value for that load. Both measuring buttons do nothing until Start has run, and
 * cleanMode clears EffectPrefabPool first. Test1 and Test2 separately exercise a reusable DOTween
 * color tween.
 */
using ZenviRen.CommonTools;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
    [ExecuteInEditMode]
    public partial class EffectTestor : MonoBehaviour
    {
        public bool started;
        public bool cleanMode;
        public string effectPrefabPath;
        private Tween tw;
        private readonly HighResolutionTimer hrTimer = new HighResolutionTimer();

        private void Start()
        {
            // Turns off vsync and sets targetFrameRate to -1, the platform default, so the frame
            // rate is not tied to the display refresh.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = -1;
            hrTimer.Reset();
            started = true;
        }

        [Button(ButtonSizes.Large)]
        private void Test1()
        {
            var image = this.GetOrAddComponent<Image>();
            this.tw = image.DOColor(Color.red, 1.0f)
                .Pause()
                ;

            // With auto-kill left on, the tween would be destroyed when it completes. Keeping it
            // lets Test2 restart it any number of times, but Test2 needs Test1 to have run first
            // because tw is only assigned here.
            this.tw.SetAutoKill(false);
        }

        [Button(ButtonSizes.Large)]
        private void Test2()
        {
            this.tw.Restart();
        }

        [Button(ButtonSizes.Large)]
        private void TestDirectly()
        {
            if (!this.started)
            {
                return;
            }

            if (this.cleanMode)
            {
                EffectPrefabPool.Cleanup();
            }

            var path = this.effectPrefabPath;
            // Strips one trailing extension, so "Effects/Boom.prefab" becomes "Effects/Boom", the
            // form passed to BundleResources.Load.
            if (path.EndsWith(".prefab"))
            {
                path = path.Substring(0, path.Length - ".prefab".Length);
            }

            var oriAllocMem = Profiler.GetTotalAllocatedMemoryLong();

            var oriEffectSec = hrTimer.GetTime();
            var prefab = BundleResources.Load<GameObject>(path);

            var obj = GameObject.Instantiate(prefab, this.gameObject.transform);
            // The timed span covers only the load and the instantiation. Adding the controller and
            // its callback happens after the timer is read, but still falls inside the memory
            // measurement.
            var effectSec = hrTimer.GetTime() - oriEffectSec;
            var ec = obj.GetOrAddComponent<EffectController>();

            ec.OnComplete = () =>
            {
                GameObject.Destroy(obj);
            };

            var effectMem = Profiler.GetTotalAllocatedMemoryLong() - oriAllocMem;
            UnityEngine.Debug.Log($"Effect Memory ({path}): {effectMem:N0}");
            // The timer difference is multiplied by 1,000,000 and printed with three decimals.
            UnityEngine.Debug.Log($"Effect Seconds ({path}): {effectSec * 1000 * 1000:N3}");
        }

        [Button(ButtonSizes.Large)]
        private void TestPool()
        {
            if (!this.started)
            {
                return;
            }

            if (this.cleanMode)
            {
                EffectPrefabPool.Cleanup();
            }

            var path = this.effectPrefabPath;
            if (path.EndsWith(".prefab"))
            {
                path = path.Substring(0, path.Length - ".prefab".Length);
            }

            var oriAllocMem = Profiler.GetTotalAllocatedMemoryLong();

            var oriEffectSec = hrTimer.GetTime();
            EffectTool.PlayOnce(path, this.gameObject.transform, true);
            var effectSec = hrTimer.GetTime() - oriEffectSec;
            
            var effectMem = Profiler.GetTotalAllocatedMemoryLong() - oriAllocMem;
            UnityEngine.Debug.Log($"Effect Memory ({path}): {effectMem:N0}");
            UnityEngine.Debug.Log($"Effect Seconds ({path}): {effectSec * 1000 * 1000:N3}");
        }
    }
}
