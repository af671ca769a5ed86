/*
 * Builds DOTween sequences that move a card's holder transform between the player's library, a
 * point in front of the game camera, and a hand slot. LibraryToCenter and HandToCenter both move
 * the holder along the camera-relative Bezier path from PathToCenter. CenterToMyHand then tweens
 * each axis and the scale toward the hand slot. Throughout these moves a dummy transform copies
 * the holder's pose and stands in for the hidden face until past the halfway point. LibraryToHand
 * skips the center entirely, and ChangingEffect swaps a detail object for a hand object under an
 * effect. All durations and eases are read from PresentationDataRepository.Data.
 */
using System;
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using IxmeZa;

namespace ZenviRen.DuelScene
{
    static class HandSequence
    {
        /// <summary>
        /// Places the holder on the library's top card at 1% of its scale, with both children
        /// turned 180° about Y. It then joins the path to the camera, a rotation of the holder to
        /// zero and a delayed -180° additive spin of both children. If there is no
        /// BattlefieldModule or no library, it returns an empty sequence and the holder is left
        /// untouched.
        /// </summary>
        public static Sequence LibraryToCenter(UnityEngine.Transform holder, UnityEngine.Transform dummy, UnityEngine.Transform parent)
        {
            var seq = DOTween.Sequence();
            var battleModule = GameSystem.FindModule<BattlefieldModule>();
            if (battleModule == null)
                return seq;

            var library = GameSystem.FindModule<BattlefieldModule>().MyLibrary;
            if (library == null)
                return seq;

            var sourceTransform = library.GetTopTransform();
            // The holder is parented to the library so the top card's local pose can be copied
            // over directly; SetParent keeps the world pose by default, so after reparenting to
            // parent below the holder still starts on the deck.
            holder.SetParent(library.transform);

            holder.localPosition = sourceTransform.localPosition;
            holder.localRotation = sourceTransform.localRotation;
            holder.localScale = sourceTransform.localScale * 0.01f;
            var face = holder.GetChild(0);
            face.localPosition = UnityEngine.Vector3.zero;
            face.localRotation = UnityEngine.Quaternion.Euler(0, 180, 0);

            var detailCard = holder.GetChild(1);
            detailCard.localPosition = UnityEngine.Vector3.zero;
            detailCard.localRotation = UnityEngine.Quaternion.Euler(0, 180, 0);
            bool isActivated = false;
            dummy.SetAsFirstSibling();
            dummy.GetChild(0).localPosition = UnityEngine.Vector3.zero;

            float positionDuration = PresentationDataRepository.Data.PlayerHand.CenterPositionDuration;
            Ease positionEase = PresentationDataRepository.Data.PlayerHand.CenterPositionEase;
            float rotationDuration = PresentationDataRepository.Data.PlayerHand.CenterRotationDuration;
            Ease rotationEase = PresentationDataRepository.Data.PlayerHand.CenterRotationEase;
            float rotationDelay = PresentationDataRepository.Data.PlayerHand.CenterRotationStartDelay;

            // The face stays hidden for this whole sequence; only CenterToMyHand turns
            // holder.GetChild(0) back on, once it passes its halfway point.
            face.gameObject.SetActive(false);
            dummy.gameObject.SetActive(false);
            holder.SetParent(parent);
            seq.Join(PathToCenter(holder));
            seq.Join(holder.transform.DOLocalRotate(UnityEngine.Vector3.zero, positionDuration, RotateMode.Fast).SetEase(positionEase));
            // LocalAxisAdd adds -180° to the 180° set above, so both children end at 0° about Y;
            // SetDelay holds back the start of each spin by CenterRotationStartDelay inside the
            // joined sequence.
            seq.Join(face.DOLocalRotate(new UnityEngine.Vector3(0, -180, 0), rotationDuration, RotateMode.LocalAxisAdd).SetEase(rotationEase).SetDelay(rotationDelay));
            seq.Join(detailCard.DOLocalRotate(new UnityEngine.Vector3(0, -180, 0), rotationDuration, RotateMode.LocalAxisAdd).SetEase(rotationEase).SetDelay(rotationDelay));

            // Holder and dummy are switched on at the first update rather than at once, so neither
            // shows before the sequence runs; each update then copies the holder's pose and
            // detailCard's rotation and scale onto the dummy, so it traces the flip.
            seq.OnUpdate(() =>
            {
                if (!isActivated)
                {
                    holder.gameObject.SetActive(true);
                    dummy.gameObject.SetActive(true);
                    isActivated = true;
                }

                if (dummy == null)
                    return;

                dummy.localPosition = holder.localPosition;
                dummy.localRotation = holder.localRotation;
                dummy.localScale = holder.localScale;

                dummy.GetChild(0).localRotation = detailCard.localRotation;
                dummy.GetChild(0).localScale = detailCard.localScale;
            });
            return seq;
        }

        /// <summary>
        /// Each axis has its own duration and ease, so the card curves toward its hand slot rather
        /// than moving in a straight line. Scale goes to (cardScale, cardScale, 1) and the sequence
        /// lasts as long as its longest joined tween.
        /// </summary>
        public static Sequence CenterToMyHand(UnityEngine.Transform holder, UnityEngine.Transform dummy, UnityEngine.Vector3 targetPosition)
        {
            float xDuration = PresentationDataRepository.Data.PlayerHand.HandPositionDurationX;
            float yDuration = PresentationDataRepository.Data.PlayerHand.HandPositionDurationY;
            float zDuration = PresentationDataRepository.Data.PlayerHand.HandPositionDurationZ;

            Ease xEase = PresentationDataRepository.Data.PlayerHand.HandPositionEaseX;
            Ease yEase = PresentationDataRepository.Data.PlayerHand.HandPositionEaseY;
            Ease zEase = PresentationDataRepository.Data.PlayerHand.HandPositionEaseZ;

            float cardScale = PresentationDataRepository.Data.PlayerHand.CardScale;
            float scaleDuration = PresentationDataRepository.Data.PlayerHand.HandScaleDuration;
            Ease scaleEase = PresentationDataRepository.Data.PlayerHand.HandScaleEase;

            var seq = DOTween.Sequence();
            seq.Join(holder.DOLocalMoveX(targetPosition.x, xDuration, false).SetEase(xEase));
            seq.Join(holder.DOLocalMoveY(targetPosition.y, yDuration, false).SetEase(yEase));
            seq.Join(holder.DOLocalMoveZ(targetPosition.z, zDuration, false).SetEase(zEase));
            seq.Join(holder.DOScale(new UnityEngine.Vector3(cardScale, cardScale, 1), scaleDuration).SetEase(scaleEase));
            return seq.OnUpdate(() =>
            {
                dummy.localPosition = holder.localPosition;
                dummy.localRotation = holder.localRotation;
                dummy.localScale = holder.localScale;
                // The activeSelf check makes the swap run once. For example, with axis durations
                // of 0.4, 0.6 and 0.5 seconds the sequence lasts 0.6 seconds, so the real face
                // replaces the dummy at about 0.3 seconds.
                if (seq.ElapsedPercentage() > 0.5f && dummy.gameObject.activeSelf)
                {
                    holder.GetChild(0).gameObject.SetActive(true);
                    dummy.gameObject.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Moves the holder straight from the deck to the hand slot, with the face visible from the
        /// start and the dummy hidden. The holder turns to 180° about Y while the face turns from
        /// 180° back to 0° locally. Its rotations borrow CenterRotationDuration, and only the scale
        /// gets an explicit ease.
        /// </summary>
        public static Sequence LibraryToHand(UnityEngine.Transform holder, UnityEngine.Transform dummy, UnityEngine.Transform parent, UnityEngine.Vector3 targetPosition)
        {
            var seq = DOTween.Sequence();

            var battleModule = GameSystem.FindModule<BattlefieldModule>();
            if (battleModule == null)
                return seq;

            var library = GameSystem.FindModule<BattlefieldModule>().MyLibrary;
            if (library == null)
                return seq;

            var sourceTransform = library.GetTopTransform();
            holder.SetParent(library.transform);
            holder.localPosition = sourceTransform.localPosition;
            holder.localRotation = sourceTransform.localRotation;
            holder.localScale = sourceTransform.localScale * 0.01f;
            var face = holder.GetChild(0);
            face.localPosition = UnityEngine.Vector3.zero;
            face.localRotation = UnityEngine.Quaternion.Euler(0, 180, 0);
            holder.gameObject.SetActive(true);
            holder.GetChild(0).gameObject.SetActive(true);
            dummy.gameObject.SetActive(false);
            holder.SetParent(parent);

            float xDuration = PresentationDataRepository.Data.PlayerHand.HandPositionDurationX;
            float yDuration = PresentationDataRepository.Data.PlayerHand.HandPositionDurationY;
            float zDuration = PresentationDataRepository.Data.PlayerHand.HandPositionDurationZ;
            float rotationDuration = PresentationDataRepository.Data.PlayerHand.CenterRotationDuration;
            float cardScale = PresentationDataRepository.Data.PlayerHand.CardScale;

            float scaleDuration = PresentationDataRepository.Data.PlayerHand.HandScaleDuration;
            Ease scaleEase = PresentationDataRepository.Data.PlayerHand.HandScaleEase;

            var moveX = holder.DOLocalMoveX(targetPosition.x, xDuration);
            var moveY = holder.DOLocalMoveY(targetPosition.y, yDuration);
            var moveZ = holder.DOLocalMoveZ(targetPosition.z, zDuration);
            var rotateHolder = holder.DOLocalRotate(new UnityEngine.Vector3(0, 180, 0), rotationDuration);
            var rotateFace = face.DOLocalRotate(new UnityEngine.Vector3(0, 0, 0), rotationDuration);
            var scaleTween = holder.DOScale(new UnityEngine.Vector3(cardScale, cardScale, 1), scaleDuration).SetEase(scaleEase);
            seq.Join(moveX);
            seq.Join(moveY);
            seq.Join(moveZ);
            seq.Join(rotateHolder);
            seq.Join(rotateFace);
            seq.Join(scaleTween);
            return seq;
        }

        /// <summary>
        /// Flies a hand card along the path to the camera while spinning it -180° about Y. After
        /// ShowCenterCardWaitDuration it fades out through a CanvasGroup, which is added if the
        /// holder has none. When the sequence completes, the holder's GameObject is destroyed, so
        /// callers must not reuse the holder afterwards.
        /// </summary>
        public static Sequence HandToCenter(UnityEngine.Transform holder)
        {
            Sequence sequence = DOTween.Sequence();
            Tween tween = PathToCenter(holder);
            tween.SetEase(PresentationDataRepository.Data.PlayerHand.CenterPositionEase);
            Tweener tweener = holder.DOLocalRotate(new UnityEngine.Vector3(0, -180, 0), PresentationDataRepository.Data.PlayerHand.CenterPositionDuration, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad);
            sequence.Join(tween);
            sequence.Join(tweener);
            UnityEngine.CanvasGroup canvasGroup = holder.GetOrAddComponent<UnityEngine.CanvasGroup>();
            sequence.AppendIntervalFix(PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration);
            sequence.Append(ShortcutExtensions46.DOFade(canvasGroup, 0f, PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration));
            return sequence.OnComplete(() =>
            {
                UnityEngine.Object.Destroy(holder.gameObject);
            });
        }

        /// <summary>
        /// Turns the effect on at time zero and swaps detail for hand after ChangeToHandCardDelay,
        /// so the sequence's total length is ChangeToHandCardEffectDuration. For example, a delay
        /// of 0.2 and a duration of 0.5 swap at 0.2 s and complete at 0.5 s. onComplete may be
        /// null.
        /// </summary>
        public static Sequence ChangingEffect(UnityEngine.GameObject detail, UnityEngine.GameObject hand, UnityEngine.GameObject effect, Action onComplete)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.AppendCallbackFix(() =>
            {
                effect.SetActive(true);
            });
            sequence.AppendIntervalFix(PresentationDataRepository.Data.PlayerHand.ChangeToHandCardDelay);
            sequence.AppendCallbackFix(() =>
            {
                detail.SetActive(false);
                hand.SetActive(true);
            });
            sequence.AppendIntervalFix(PresentationDataRepository.Data.PlayerHand.ChangeToHandCardEffectDuration - PresentationDataRepository.Data.PlayerHand.ChangeToHandCardDelay);
            sequence.OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete.Invoke();
                }
            });
            return sequence;
        }

        /// <summary>
        /// Tweens a parameter t from 0 to 1 over CenterPositionDuration and, on each step, sets the
        /// holder's world position from a cubic Bezier curve. The start point is the holder's
        /// initial world position; the other three control points are recomputed every step from
        /// the camera's current transform, so a moving camera bends the path while it plays.
        /// </summary>
        private static Tween PathToCenter(UnityEngine.Transform holder)
        {
            float t = 0;
            bool playedSound = false;

            UnityEngine.Camera gameCamera = Melvezo.GameObjectEx.Find<UnityEngine.Camera>("Root/GameCamera");
            CardView card = holder.GetComponentInChildren<CardView>(true);
            UnityEngine.RectTransform rect = card.GetComponent<UnityEngine.RectTransform>();
            float cardHeight = rect.GetWorldSize().y;
            const float MAX_ANGLE_STEP = 1;
            float cameraHalfFovAngle = gameCamera.fieldOfView * 0.5f; // deg
            // At this distance, half the visible height equals cardHeight. For example, a 60°
            // field of view gives tan(30°) ≈ 0.577, so a card of height 1 ends about 1.73 units in
            // front of the camera.
            float distanceToPathEnd = cardHeight / UnityEngine.Mathf.Tan(MAX_ANGLE_STEP * UnityEngine.Mathf.Deg2Rad * cameraHalfFovAngle);

            UnityEngine.Vector3 initialPosition = holder.position;

            UnityEngine.Vector3 initialRightVector = holder.right;
            UnityEngine.Vector3[] controlPoints = new UnityEngine.Vector3[4];
            controlPoints[0] = initialPosition;

            return DOTween.To(() => t, t_ =>
               {
                   t = t_;

                   // t is the eased value, so the draw sound plays once when the eased progress
                   // passes 0.4, unless the duel has DisableDrawSound set.
                   if (t > 0.4f && !playedSound)
                   {
                       DuelModule module = GameSystem.FindModule<DuelModule>();

                       if (!module.Duel.HasFlag(DuelFlag.DisableDrawSound))
                       {
                           SoundModule.PlaySoundGroup("Bf_Card_Draw_1", 1);
                       }
                       playedSound = true;
                   }

                   UnityEngine.Vector3 cameraToHolder = gameCamera.transform.position - initialPosition;

                   // distance is the start point's depth along the camera's forward axis; control
                   // point 2 sits on that axis at the same depth.
                   float distance = UnityEngine.Vector3.Dot(gameCamera.transform.forward, -cameraToHolder);
                   // k moves control point 1 along the holder's initial right axis until it has
                   // zero offset along the camera's right: Dot(P0 - k·right - camPos, camRight)
                   // works out to 0.
                   float k = UnityEngine.Vector3.Dot(gameCamera.transform.position - initialPosition, gameCamera.transform.right) / UnityEngine.Vector3.Dot(-initialRightVector, gameCamera.transform.right);

                   controlPoints[1] = initialPosition - (initialRightVector) * k;
                   controlPoints[2] = gameCamera.transform.position + gameCamera.transform.forward * distance;
                   // The end point lies on the camera axis at distanceToPathEnd, raised by an
                   // eighth of the card height.
                   controlPoints[3] = gameCamera.transform.position + gameCamera.transform.forward * distanceToPathEnd + gameCamera.transform.up * cardHeight / 8;

                   float u = (1 - t);
                   float tt = t * t;
                   float uu = u * u;
                   float uuu = uu * u;
                   float ttt = tt * t;

                   // Bernstein weights sum to 1, so the result is P0 at t=0 and P3 at t=1; at
                   // t=0.5 the weights are 0.125, 0.375, 0.375 and 0.125.
                   holder.position = uuu * controlPoints[0];
                   holder.position += 3 * uu * t * controlPoints[1];
                   holder.position += 3 * u * tt * controlPoints[2];
                   holder.position += ttt * controlPoints[3];
               }, 1, PresentationDataRepository.Data.PlayerHand.CenterPositionDuration).SetEase(PresentationDataRepository.Data.PlayerHand.CenterPositionEase);
        }
    }
}
