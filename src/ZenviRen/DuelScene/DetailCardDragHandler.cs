/*
 * Lets the player drag a hand card by starting a drag on the open detail-card view. A begin-drag
 * on the "DetailCard" channel looks up the hand card that matches the shown card id and records
 * where the pointer and the card started, which moves the state from Neutral to Ready. Once the
 * pointer has moved 100 units, the detail view closes, the card scales up and the state becomes
 * Dragging. From then on, Update moves the card each frame until the button is released or the
 * turn/phase no longer allows it. Initialize must run before any handler fires.
 */
namespace ZenviRen.DuelScene
{
    using DG.Tweening;
    using Melvezo;
    using static ZenviRen.Data.DB;
    using DuelScene;
    using ZenviRen.UI;
    using static MVUIInputModule;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    internal class DetailCardDragHandler : MonoBehaviour
    {
        /// <summary>
        /// Camera of the "Front Layers" canvas, used to turn screen points into local points of
        /// this object's rect.
        /// </summary>
        private Camera worldCamera;

        private HandCardBehaviour      handCardBehaviour;
        private DetailCardModule       detailCard;
        private DuelSceneMainModule    main;
        private MyPlayerHandModule     myHand;
        private UnityEngine.RectTransform    selectedRect;
        private UnityEngine.RectTransform    rect;
        /// <summary>
        /// Anchored position of the hand card when the drag began, passed to SimulateDrag on every
        /// drag frame.
        /// </summary>
        private UnityEngine.Vector2          handOrigin;
        /// <summary>
        /// Pointer position at begin-drag; the 100-unit threshold in the MVUIDrag handler is
        /// measured from here.
        /// </summary>
        private UnityEngine.Vector2          startPosition;

        private State state;

        public enum State
        {
            Neutral,
            Ready,
            Dragging,
            End,
        }

        /// <summary>
        /// Resolves the modules, this object's rect and the canvas camera, and resets the state to
        /// Neutral.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public void Initialize()
        {
            main = GameSystem.FindModule<DuelSceneMainModule>();
            detailCard = GameSystem.FindModule<DetailCardModule>();
            myHand = GameSystem.FindModule<MyPlayerHandModule>();

            state     = State.Neutral;
            rect      = GetComponent<UnityEngine.RectTransform>();
            worldCamera = GameObjectEx.Find<Canvas>( "Front Layers" ).worldCamera;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private void Awake()
        {
            GameSystem.RegisterObject( this );
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private void Update()
        {
            // Only Dragging needs per-frame work; Ready waits for MVUIDrag messages instead.
            if ( state == State.Dragging )
            {
                // The drag continues only while the left button is held and the player still has
                // the turn and phase.
                if ( Input.GetMouseButton( 0 ) && myHand.IsMyTurnAndPhase )
                {
                    Drag();
                    return;
                }

                // Otherwise a pointer-up on the hand card's hit box is sent on the "CardSprite"
                // channel, so the hand-card handlers see the release there.
                new MVUIUp()
                    {
                        GameObject = handCardBehaviour.HitBox,
                    }
                    .Dispatch( "CardSprite" );
                
                state = State.Neutral;
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private void Drag()
        {
            // The card follows the pointer: the screen position, converted into this rect's local
            // space, becomes the card's anchored position.
            var m         = Input.mousePosition;
            var nowOffset = ScreenPointToLocalPoint( m );
            selectedRect.anchoredPosition = nowOffset;

            handCardBehaviour.SimulateDrag( handOrigin );

            new DragByDetail()
            {
                GameObject = handCardBehaviour.HitBox,
            }.Dispatch();
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private UnityEngine.Vector2 ScreenPointToLocalPoint( UnityEngine.Vector2 currentPosition )
        {
            UnityEngine.Vector2 outPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle( rect, currentPosition, worldCamera, out outPosition );
            return outPosition;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        [Handler( "DetailCard" )]
        private void OnHandle( MVUIBeginDrag msg )
        {
            if ( myHand.IsObserveMode )
            {
                return;
            }

            // Only a drag that starts from Neutral is accepted, so a second begin-drag during
            // Ready or Dragging is ignored.
            if ( state != State.Neutral )
            {
                return;
            }
            
            if ( detailCard == null )
            {
                return;
            }

            var cardId = detailCard.GetCardId();
            if ( myHand == null )
            {
                return;
            }

            // The card shown in detail must be in the player's hand; otherwise the drag never
            // starts.
            if ( myHand.GetCard( cardId ) == null )
            {
                return;
            }
            
            handCardBehaviour = myHand.GetHandCardBehaviour( cardId );
            if ( handCardBehaviour == null )
            {
                return;
            }

            selectedRect = handCardBehaviour.GetComponent<UnityEngine.RectTransform>();
            if ( selectedRect == null )
            {
                return;
            }

            // Both start points are stored before the state changes, because the MVUIDrag handler
            // and Drag read them.
            startPosition = msg.Origin;
            handOrigin    = selectedRect.anchoredPosition;

            state = State.Ready;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        [Handler( "DetailCard" )]
        private void OnHandle( MVUIDrag msg )
        {
            if ( myHand.IsObserveMode )
            {
                return;
            }

            if ( state != State.Ready )
            {
                return;
            }

            // Both points are widened to Vector3 with z = 0. For example, start (200,300) and now
            // (260,370) give about 92.2, which is still below the threshold; (260,380) gives
            // exactly 100, which passes.
            var distance = UnityEngine.Vector3.Distance( startPosition, msg.Origin );
            if ( distance < 100 )
            {
                return;
            }

            // The card id is read before the detail view is closed.
            var cardId = detailCard.GetCardId();
            detailCard.Close();
            main.UpdateRecommendSlot( cardId );
            // Scales the card to SelectCardScale on x and y, with z kept at 1, over
            // SelectCardDuration using SelectCardEase.
            handCardBehaviour.transform.DOScale( new UnityEngine.Vector3( PresentationDataRepository.Data.PlayerHand.SelectCardScale, PresentationDataRepository.Data.PlayerHand.SelectCardScale, 1f ), PresentationDataRepository.Data.PlayerHand.SelectCardDuration ).SetEase( PresentationDataRepository.Data.PlayerHand.SelectCardEase );
            // Snaps the card to the pointer right away, before the first Drag call in Update.
            selectedRect.anchoredPosition = ScreenPointToLocalPoint( msg.Origin );

            state = State.Dragging;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        [Handler( "DetailCard" )]
        private void OnHandle( MVUIUp msg )
        {
            // A pointer-up on the detail card resets the state from any state, which cancels a
            // Ready drag that never reached the threshold.
            state = State.Neutral;
        }
    }
}
