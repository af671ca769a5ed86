/*
 * Drives UI animation clips from the device accelerometer by setting their playback time directly
 * instead of letting them play. FixedUpdate feeds Input.acceleration into a short and a long
 * moving average and stores the difference between them. Steady readings such as a constant tilt
 * therefore cancel out, and only recent changes remain. Update then sums each animation's sensor
 * axes, scaled by their sensitivities, and sets that paused clip's time from the sum. OnEnable
 * builds the playable graph the clips feed into and OnDisable destroys it, so the per-clip
 * playables exist only while the component is enabled.
 */
using System;
using Melvezo;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(Animator))]
    public partial class UISensorAnimator : UIBehaviour
    {
        private void BeginDrawListElement(int index) { } // inspector list drawing only (editor)
        private void EndDrawListElement(int index) { } // inspector list drawing only (editor)
        [Serializable]
        public enum SensorType
        {
            AccelX,
            AccelY,
            AccelZ,
        }

        [Serializable]
        public class SensorSource
        {
            [HideLabel]
            [HorizontalGroup]
            public SensorType SensorType;
            [HideLabel]
            [HorizontalGroup]
            public float Sensitivity;
        }
        
        [Serializable]
        public class SensorAnimation
        {
            [BoxGroup("Clip")]
            public AnimationClip Clip;
            [NonSerialized]
            public AnimationClipPlayable PlayableClip;

            /// <summary>
            /// Axes read for this clip. Their weighted values are added together, so an empty array
            /// gives a sum of 0.
            /// </summary>
            public SensorSource[] Sensors = new SensorSource[0];
        }
    
        [SerializeField]
        [Title("Animations")]
        [ListDrawerSettings(OnBeginListElementGUI = nameof(BeginDrawListElement), 
            OnEndListElementGUI = nameof(EndDrawListElement))]
        [DisableInPlayMode]
        private SensorAnimation[] animations;
        
        [Title("Sample Options")]
        [SerializeField]
        [LabelWidth(200f)]
        [DisableInPlayMode]
        private int shortTermSampleCount;
        
        [SerializeField]
        [LabelWidth(200f)]
        [DisableInPlayMode]
        private int longTermSampleCount;

        private PlayableGraph playableGraph;
        private AnimationMixerPlayable mixerPlayable;
        private MovingAverage shortTerm;
        private MovingAverage longTerm;
        private Vector3 acceleration;

        protected override void OnEnable()
        {
            base.OnEnable();

            // The averages are recreated on each enable, so any history from before a disable is
            // dropped.
            shortTerm = new MovingAverage(shortTermSampleCount);
            longTerm  = new MovingAverage(longTermSampleCount);
            
            playableGraph = PlayableGraph.Create();
            
            // 현재 애니메이터 컴포넌트의 설정을 지우고 사용해야 합니다.

            var animator = GetComponent<Animator>();
            // Without clearing the controller, the Animator would keep running its own state
            // machine rather than taking its pose from the graph output.
            animator.runtimeAnimatorController = null;
            var output = AnimationPlayableOutput.Create(playableGraph, "Animation", animator);
            
            // mixerPlayable을 만들고 output에 연결합니다.
            
            mixerPlayable = AnimationMixerPlayable.Create(playableGraph, animations.Length, false);
            output.SetSourcePlayable(mixerPlayable);
            
            // 애니메이션 클립을 재생할 플레이어블를 만들고 mixerPlayable 의 서브 노드로 연결합니다.
            
            for (var i = 0; i < animations.Length; i++)
            {
                var animation = animations[i];
                var clipPlayable = AnimationClipPlayable.Create(playableGraph, animation.Clip);
                // Clips stay paused so they never advance by themselves. Update sets their time
                // directly every frame.
                clipPlayable.Pause();
                animation.PlayableClip = clipPlayable;
                playableGraph.Connect(clipPlayable, 0, mixerPlayable, i);
                mixerPlayable.SetInputWeight(i, 1);
            }

            playableGraph.Play();
        }

        protected override void OnDisable()
        {
            // Destroying the graph also ends the clip playables stored in each SensorAnimation.
            // OnEnable creates fresh ones.
            playableGraph.Destroy();
            base.OnDisable();
        }

        [UnityHandler]
        private void Update()
        {
            // 각 센서 소스 타입과 감도를 집계해서 센서 값을 구하고 이 값에 따라 애니메이션의 시간을 변경합니다.
            foreach (var animation in animations)
            {
                // acceleration is written in FixedUpdate, so it is still zero until the first
                // physics step.
                var sensorValue = GetSensorsValue(animation.Sensors);
                var time = Number.Proportion(-1, sensorValue, 1, 0, 1);
                animation.PlayableClip.SetTime(time);
            }
        }
        
        [UnityHandler]
        private void FixedUpdate()
        {
            // 가속도 값에 대한 이동 평균을 업데이트하고 그 차이로 acceleration 값을 계산합시다.
            var shockLevel = Input.acceleration;
            shortTerm.AddSample(shockLevel);
            longTerm.AddSample(shockLevel);
            // Input.acceleration includes a constant component. The long average follows that
            // component, while the short one follows recent motion, so their difference stays near
            // zero while the device is held still.
            acceleration = shortTerm.Value - longTerm.Value;
        }

        private float GetSensorsValue(SensorSource[] sensorSources)
        {
            var sensorValue = 0.0f;
            foreach (var sensorSource in sensorSources)
            {
                // Example: AccelX 0.2 with sensitivity 2 and AccelY -0.1 with sensitivity 3 give
                // 0.4 - 0.3 = 0.1.
                sensorValue += GetSensorValue(sensorSource.SensorType) * sensorSource.Sensitivity;
            }

            return sensorValue;
        }

        private float GetSensorValue(SensorType sensorType)
        {
            switch (sensorType)
            {
                case SensorType.AccelX:
                    return acceleration.x;
                case SensorType.AccelY:
                    return acceleration.y;
                case SensorType.AccelZ:
                    return acceleration.z;
                default:
                    throw new ArgumentOutOfRangeException(nameof(sensorType), sensorType, null);
            }
        }

        /// <summary>
        /// Keeps a fixed-size ring of the latest samples and a running sum, so each new sample
        /// updates the average without rescanning the array.
        /// </summary>
        public class MovingAverage
        {
            private int sampleCount;
            private int sampleIndex;

            private Vector3[] samples;
            private Vector3 sampleSum; 

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private Vector3 currentValue;

            public MovingAverage(int sampleSize)
            {
                samples = new Vector3[sampleSize];
            }

            public int SampleCount => samples.Length;

            public Vector3 Value { get => currentValue; private set => currentValue = value; }

            public void AddSample(Vector3 sample)
            {
                // 배열 크기만큼의 데이터가 쌓이면 합계를 갱신하면서 옛날 값을 빼고, 대신 최근 값을 추가합니다.
                sampleSum += sample - samples[sampleIndex];
                
                // 그 후 새 샘플을 추가합니다.
                samples[sampleIndex] = sample;
                
                // 다음 샘플이 들어갈 인덱스를 업데이트 합니다. 샘플 배열의 크기만큼 주기적으로 순환합니다. 
                sampleIndex = sampleIndex.RotateInc(samples.Length);
                
                // 샘플 개수가 배열 크기에 못 미치면 개수만 증가시킵니다.
                if (sampleCount < samples.Length)
                {
                    sampleCount++;
                }
                
                // 전체 평균치를 갱신합시다.
                Value = sampleSum / sampleCount;
            }
        }
    }
}
