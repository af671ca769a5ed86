/*
 * Applies gyroscope tilt to an open detail card as parallax between its image layers. The Open
 * message supplies the card sprite; its background, character and effect images are found and
 * their base offsets saved, and the gyro camera is held. While the card is open, each frame the
 * rotation is updated from GyroQuery and turned into a 2D shift. Each layer is offset by its own
 * ratio, and then the rotation is damped. Close drops the image references and resumes the camera.
 */
namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    using Melvezo;
    using static GyroModule;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using DampFunction = System.Func<float, UnityEngine.Quaternion, UnityEngine.Quaternion>;

    internal partial class GyroscopeDetailCard : MonoBehaviour
    {
        /// <summary>
        /// Gates Update; only an Open message sets it to true.
        /// </summary>
        private bool isOpen;
        private Quaternion rotation;
        private GameObject cardSprite;
        private RemapImage background;
        private MaskedImage character;
        /// <summary>
        /// fxList, fxDataList and fxOffsets are parallel lists that share one index per effect
        /// image.
        /// </summary>
        private List<MaskedImage> fxList;
        private List<CardViewFx> fxDataList;
        private List<Vector2> fxOffsets;
        private Vector2 backgroundOffset;
        private Vector2 characterOffset;
        private DampFunction dampFunc;
        private float        speed;
        private float        max;
        private float        hardMax;
        private float        characterRatio;
        private float        returnSpd;
        private float        overReturnSpd;
        private float        backgroundRatio;
        private float        characterRotationRatio;
        /// <summary>
        /// Scale applied to the vertical part of the shift.
        /// </summary>
        private float        xyRatio;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            GameSystem.RegisterObject( this );

            InitValues();
            isOpen = false;
            rotation = Quaternion.identity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Update()
        {
            // Nothing runs between Close and the next Open.
            if ( !isOpen )
            {
                return;
            }

            var query = new GyroQuery
            {
                Rotation = rotation,
                Speed    = speed * Time.deltaTime
            };

            if ( query.Query() )
            {
                rotation =  query.UpdatedRotation;
                // Counters roll about the view axis, as the camera does.
                rotation *= new Quaternion( 0, 0, -rotation.z, 1 );
            }

            if ( rotation != Quaternion.identity )
            {
                UpdateByRotate();
            }

            if ( dampFunc != null )
            {
                // query.Speed is the same speed-scaled step that was given to the gyro query.
                rotation = dampFunc( query.Speed, rotation );
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitValues()
        {
            // Reads the detail-specific limits and ratios and builds the damping function once, in
            // Awake.
            var data = PresentationDataRepository.Data.Gyroscope;
            speed = data.Speed;
            max   = data.DetailMax;
            hardMax  = data.DetailHardMax;
            overReturnSpd = data.DetailOverMaxReturnSpeed;
            returnSpd = data.DetailReturnSpeed;
            characterRatio = data.CharacterRatio;
            backgroundRatio = data.DetailBackgroundRatio;

            var query = new DampFunctionQuery
            {
                HardMax           = hardMax,
                Max               = max,
                OverMaxReturnSpeed = overReturnSpd,
                ReturnSpeed    = returnSpd,
            };

            characterRotationRatio = data.CharacterRotationRatio;
            xyRatio                = data.DetailXYRatio;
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
            // Negating both x and y inverts the pitch and yaw directions for the card.
            var r2 = new Quaternion( rotation.x * -1, rotation.y * -1, rotation.z, rotation.w );
            // Scales the forward vector so z equals 1; the shift is then how far that point moves
            // under r2.
            var forward = -transform.forward / -transform.forward.z;
            var forward2 = r2 * forward;
            var forward3 = forward2 - forward;
            // For example, a shift of (0.02, 0.04, 0) with xyRatio 0.5 gives xy = (0.02, 0.02).
            var xy       = new Vector2( forward3.x, forward3.y * xyRatio );

            if ( character != null )
            {
                // The character moves from its base offset by xy times characterRatio; a ratio of
                // 10 turns (0.02, 0.02) into a shift of (0.2, 0.2).
                character.Offset =  xy * characterRatio + characterOffset;
                character.transform.localRotation = r2;
                // The final rotation is a yaw only: the y component of the quaternion r2 just
                // assigned, negated and scaled by characterRotationRatio, used as degrees.
                character.transform.localRotation = Quaternion.Euler( 0, -character.transform.localRotation.y * characterRotationRatio, 0 );
            }

            if ( fxList != null )
            {
                for ( var i = 0; i < fxList.Count; ++i )
                {
                    var fx = fxList[i];
                    if ( fx == null )
                    {
                        continue;
                    }

                    var offset = fxOffsets[i];
                    // Displacement adds to the character's movement: 0 moves an effect like the
                    // character, and 1 moves it twice as far.
                    var disp   = fxDataList[i].Displacement + 1;
                    fx.Offset = xy * characterRatio * disp + offset;
                }
            }

            if ( background != null )
            {
                // The background moves from its own base offset by xy times backgroundRatio.
                background.Offset =  backgroundOffset + xy * backgroundRatio;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle( Open msg )
        {
            isOpen = true;

            cardSprite      = msg.CardSprite;
            background      = cardSprite.transform.FindChildByPath<RemapImage>( "BackGroup/BG" );
            character       = cardSprite.transform.FindChildByPath<MaskedImage>( "CharacterGroup/Character" );
            // All MaskedImage children under "FxRoot" become the effect layers.
            fxList          = cardSprite.transform.FindChildByName( "FxRoot" ).FindChilds<MaskedImage>();
            fxDataList      = new List<CardViewFx>();
            // Base offsets are saved at open so the parallax is always added to the card's own
            // layout.
            backgroundOffset = background.Offset;
            characterOffset = character.Offset;
            fxOffsets       = new List<Vector2>();

            // Offsets and effect data are added in fxList order, which keeps the three lists
            // aligned by index.
            foreach ( var fx in fxList )
            {
                fxOffsets.Add( fx.Offset );
                fxDataList.Add( fx.GetComponent<CardViewFx>() );
            }

            // Holds the gyro camera so that, while the card is open, only the card reacts to tilt.
            new GyroscopeCamera.HoldCall().Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle( Close msg )
        {
            // The rotation is not reset here, so the next Open starts from the last damped
            // rotation.
            isOpen = false;

            background = null;
            character  = null;
            fxList     = null;
            cardSprite = null;
            new GyroscopeCamera.ResumeCall().Dispatch();
        }

        public partial class Open : MessageBase
        {
            /// <summary>
            /// Root of the card view; Open looks up the card's image layers by path under it.
            /// </summary>
            public readonly GameObject CardSprite;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Open( GameObject cardSprite )
            {
                CardSprite = cardSprite;
            }
        }

        public class Close : MessageBase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Close()
            {
            }
        }
    }
}
