/*
 * Tilts the duel camera from gyroscope input and shifts the background layers and the opponent
 * leader for parallax. Each frame, unless a HoldCall has arrived with no ResumeCall since, a
 * GyroQuery updates the stored rotation. The roll is countered, and UpdateByRotate turns the
 * camera about a point ahead of it from its original pose. A damping function from
 * DampFunctionQuery then pulls the rotation back toward identity. Tuning values come from
 * PresentationDataRepository in Awake. If the damping query fails, it is retried every frame.
 */
namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    using Melvezo;
    using static GyroModule;
    using System.Runtime.CompilerServices;
    using Presentation;
    using UnityEngine;
    using DampFunction = System.Func<float, UnityEngine.Quaternion, UnityEngine.Quaternion>;

    internal partial class GyroscopeCamera : MonoBehaviour
    {
        [SceneObject("Root/Battlefield/OpponentLeader")] private Transform opponentLeaderTransform;
        [SceneObject("Root/Back Layers/BFBackground")] private Transform bgTransform;
        [SceneObject("Root/Back Layers/BFBackground/LayerContainer")] private Transform layeredBgTransform;
        private Transform tr;
        /// <summary>
        /// Takes the speed-scaled time step and the current rotation and returns the damped
        /// rotation; it stays null until a DampFunctionQuery succeeds.
        /// </summary>
        private DampFunction dampFunc;
        private float speed;
        private bool hold;
        private float max;
        private float hardMax;
        /// <summary>
        /// Fraction of camLookAtDistance that sets the pivot in front of the camera.
        /// </summary>
        private float ratio;
        private float returnSpd;
        private float overReturnSpd;
        private float backgroundRatio;
        private float oppOffsetRatio;
        private float camLookAtDistance;
        /// <summary>
        /// Rest pose captured in Awake; the rotation is applied to originalRotation each time, so
        /// tilts do not stack on top of each other.
        /// </summary>
        private Vector3 originalPosition;
        private Quaternion originalRotation;
        private Vector3 originalOpponentPosition;
        /// <summary>
        /// Gyro tilt relative to the rest pose; identity means no tilt.
        /// </summary>
        private Quaternion rotation;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            tr = transform;
            GameSystem.RegisterObject( this );
            InitValues();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Update()
        {
            // While held, the rotation is frozen and the camera keeps its last pose.
            if ( hold )
            {
                return;
            }

            // The same speed-scaled step feeds both the gyro query and the damping.
            var dt = speed * Time.deltaTime;
            var query = new GyroQuery
            {
                Rotation = rotation,
                Speed    = dt
            };
            // When the query fails, the rotation is left as it was, but the damping below still
            // pulls it back.
            if ( query.Query() )
            {
                rotation  =  query.UpdatedRotation;
                // Multiplies by a quaternion built from the negated z component to counter roll
                // about the view axis.
                rotation  *= new Quaternion( 0, 0, -rotation.z, 1 );
            }

            // At exactly identity, no transform work is done and the camera keeps the pose from
            // its last non-identity frame.
            if ( rotation != Quaternion.identity )
            {
                UpdateByRotate();
            }

            if ( dampFunc == null )
            {
                InitDampFunction();
            }

            if ( dampFunc == null )
            {
                return;
            }

            // Damping runs after the pose update, so its effect shows on the next frame.
            rotation = dampFunc( dt, rotation );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitValues()
        {
            rotation  = Quaternion.identity;
            originalPosition         = tr.position;
            originalRotation         = tr.rotation;
            originalOpponentPosition = opponentLeaderTransform.position;
            var cameraComp = GetComponent<DuelSceneMainCamera>();
            // Distance from the start position to the main camera's target, which sets how far
            // ahead the pivot lies.
            camLookAtDistance = ( cameraComp.Target - originalPosition ).magnitude;
            hold = false;
            InitDataValues();
            InitDampFunction();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitDataValues()
        {
            // With no presentation data, every tuning value stays 0; a speed of 0 gives a time
            // step of 0 each frame.
            if ( PresentationDataRepository.Data != null )
            {
                var data = PresentationDataRepository.Data.Gyroscope;
                speed         = data.Speed;
                max           = data.Max;
                hardMax       = data.HardMax;
                ratio         = data.Ratio;
                overReturnSpd = data.OverMaxReturnSpeed;
                returnSpd     = data.ReturnSpeed;
                backgroundRatio = data.BackgroundRatio;
                oppOffsetRatio = data.OpponentOffsetRatio;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitDampFunction()
        {
            var query = new DampFunctionQuery
            {
                HardMax       = hardMax,
                Max           = max,
                OverMaxReturnSpeed = overReturnSpd,
                ReturnSpeed = returnSpd
            };
            if ( query.Query() )
            {
                dampFunc = query.DampFunction;
            }
        }

        /// <summary>
        /// 계산된 회전행렬을 파라미터에 맞게 이동시킨다
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateByRotate()
        {
            // Moves forward to the pivot, sets the absolute rotation, then moves back along the
            // new forward, so the camera orbits the pivot. For example, a distance of 10 and a
            // ratio of 0.5 put the pivot 5 units ahead.
            tr.localPosition += tr.forward   * camLookAtDistance * ratio;
            // Negating x inverts the pitch direction compared with the gyro rotation.
            var rot2 = new Quaternion( rotation.x * -1, rotation.y,       rotation.z, rotation.w );
            tr.rotation =  rot2 * originalRotation;
            // Runs between the two moves, so it sees the already rotated forward vector.
            UpdateBackground();
            tr.localPosition -= tr.forward   * camLookAtDistance * ratio;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateBackground()
        {
            // Scales the forward vector so its z equals 1, e.g. (0.1, 0, 0.995) becomes about
            // (0.1005, 0, 1).
            var originPos = -transform.forward / -transform.forward.z;
            var pos       = rotation * originPos;
            // The shift is the change that rotation makes to that point, with x mirrored and z
            // dropped so the layers move only in their plane.
            var pos2      = pos - originPos;
            pos2 = pos2.OverrideX( -pos2.x );
            pos2 = pos2.OverrideZ( 0 );
            bgTransform.localPosition = pos2 * backgroundRatio;
            layeredBgTransform.localPosition = pos2 * backgroundRatio;
            // The opponent leader is placed relative to its original position, with its own ratio,
            // instead of being moved step by step.
            opponentLeaderTransform.position = pos2 * oppOffsetRatio + originalOpponentPosition;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle( HoldCall call )
        {
            hold = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle( ResumeCall call )
        {
            hold = false;
        }

        /// <summary>
        /// Message that freezes the gyro camera until a ResumeCall is handled.
        /// </summary>
        public class HoldCall : PresentationMessageBase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public HoldCall()
            {
            }
        }

        public class ResumeCall : PresentationMessageBase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ResumeCall()
            {
            }
        }
    }
}
