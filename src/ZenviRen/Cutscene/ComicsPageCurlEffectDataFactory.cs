using System;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
	public class ComicsPageCurlEffectDataFactory
	{
		public ZenviRen.Presentation.Transition.EffectData Create() {
			var data = new ComicsPageCurlEffectData();
			// 각 연출의 연출 시간은 별도로 설정을 진행해야 한다
			data.Timing = Presentation.Transition.TimingType.Cross;
			data.Duration = 0.5f;
			data.InversePrevNextOrder = true;
			data.BgImageInitColor = Color.white;
			data.PrevImageInitColor = Color.white;
			data.NextImageInitColor = Color.white;

			data.UseNextImageCapture = true;

			// 우측 페이지로 넘어가는 페이지 커얼 연출
			data.BeginTransit = delegate(RawImage prevImage, RawImage nextImage, Action onUpdate, Action onComplete, float initProgress)
			{
				// Properties are cloned per run so the Y-driven ConeApexEnd and SkewBias edits
				// during tracking do not accumulate in the global defaults.
				data.PageCurlProperties = GlobalComicsPageProperties.PageCurlProperties.Clone();
				ComicsPageCurlProperties pageCurlProperties = data.PageCurlProperties;
				{
					// The duration set above is replaced here by the configured page-curl
					// duration.
					data.Duration = pageCurlProperties.PageCurlDuration;
					var easeType = pageCurlProperties.PageCurlEaseType;
					var easedProgress = 0f;

					var tween =	DOTween.To(() => easedProgress, (v) => easedProgress = v, 1, data.Duration).SetEase(easeType);
					// Jumps the tween to the current touch progress so an automatic turn continues
					// from where the drag left off.
					tween.Goto(data.CurrentProgress * data.Duration, true);

					// NOTE: issue에 작성된 것처럼 항상 카메라의 값을 바인딩 해줘야 한다
					EnsureEnoughCameraFrustumDistance();
					
					var pageCurlEffectImage = new ComicsPageCurlEffectAppliedImage(prevImage, data);
					onUpdate?.Invoke();

					tween.OnUpdate(() =>
					{
						pageCurlEffectImage.Progress = easedProgress;
						onUpdate?.Invoke();
					});
					tween.OnComplete(() =>
					{
						// NOTE: 생성해둔 assets들을 삭제해 준다
						pageCurlEffectImage.DestroySelf();
						onComplete?.Invoke();
					});
				}
				// 넘기는 소리
				Sound.SoundModule.PlaySoundGroup("UI_Comicbook_LtoR", 1.0f);
			};
			
			data.OnTouchBegin = delegate(RawImage prevImage, RawImage nextImage, Vector2 touchPos)
			{
				data.TouchStartPosition = touchPos;
				data.TouchPrevPosition = touchPos;
		
				EnsureEnoughCameraFrustumDistance();

				data.PageCurlProperties = GlobalComicsPageProperties.PageCurlProperties.Clone();
				data.TouchTrackingProperties = GlobalComicsPageProperties.TouchTrackingProperties.Clone();

				var pageCurlEffectImage = new ComicsPageCurlEffectAppliedImage(prevImage, data);
				pageCurlEffectImage.Progress = 0f;
			};
			
			data.OnTouchTracking = delegate(RawImage prevImage, RawImage nextImage, Vector2 touchPos, Action sendForceReleaseTouchSignal)
			{
				/// X, Y 위치 정보에 전적으로 의존한다
				/// 여기서 주의해야 할 것은, 모든 좌표는 PrevImage의 UI 좌표 스페이스에 기반한다
				var pageCurlEffect = prevImage.GetComponent<Presentation.SceneTransitionMesh>();
				if (pageCurlEffect != null)
				{
					var directionVector = touchPos - data.TouchPrevPosition;
					data.TouchPrevPosition = touchPos;
					data.PrevDeltaPosition = directionVector;
					
					// 시작점에서 멀어질 수록 넘기는 연출을 선형보다 적게 하기 위한 캘리브레이션 값이다
					// [작용] 강도를 높여서 손으로 접는 연출이 효과는 값을 높일 수 있다
					// [반작용] 화면 우측 끝에 닿았을 때 거의 돌아가는 효과가 없어진다
					var startFinger =
						Mathf.Min(data.TouchStartPosition.x / Screen.width, 0.8f);
					// With the start clamped to 0.8, the base is at least 0.2, so touches begun
					// near the right edge still move the page. A higher calibration exponent damps
					// progress more for starts further right.
					var alignSlowAtTheEnd = Mathf.Pow(
						1f - startFinger,
						data.TouchTrackingProperties.TouchStartPositionRelativeCalibration);
					
					// [0.0 ~ 1.0] 터치 이동에 따라 변하는 수직, 수평 저항 계수. 페이지가 넘어간 작업물과 우측 끝에 도달했을 때를 대비해 마진처리 진행
					var touchMovementX = touchPos.x / Screen.width;
					var horizontalMoveFrictionFactor = 1f - 0.5f * data.TouchTrackingProperties.HorizontalFriction * touchMovementX;
					var touchMovementY = touchPos.y / Screen.height;
					var verticalMoveFrictionFactor = 1f - 0.5f * data.TouchTrackingProperties.VerticalFriction * touchMovementY;
	
					// 터치 수평 이동량이 감도율, 수평, 수직 저항 계수를 곱해진 실제 UGUI PageCurlEffect의 수평 이동량
					data.CurrentProgress -= directionVector.x / Screen.width * alignSlowAtTheEnd *
						horizontalMoveFrictionFactor *
						verticalMoveFrictionFactor *
						data.TouchTrackingProperties.TouchTrackiingSensitivity;
					
					// Upper bound shrinks as the finger moves right: at x=0 the cap is 0.66, at
					// x=0.5 it is 0.66-0.17+0.01=0.50, at x=1 it is 0.0. Progress can never go
					// below 0.
					data.CurrentProgress = Mathf.Clamp(data.CurrentProgress, 0, 0.66f - 0.68f * touchMovementX * touchMovementX + 0.02f * touchMovementX);

					pageCurlEffect.Progress = data.CurrentProgress;

					// 추가 연출
					data.PageCurlProperties.ConeApexEnd -= directionVector.y / Screen.height * data.TouchTrackingProperties.BendingMildnessAlongYOffset;
					data.PageCurlProperties.SkewBias += directionVector.y / Screen.height * data.TouchTrackingProperties.SkewFactorAlongYOffset;
				}
				else
				{
					sendForceReleaseTouchSignal();
				}

				// This runs even after the mesh lookup failed, so a release may be signalled twice
				// in one call.
				if (data.CurrentProgress > data.TouchTrackingProperties.ForcePageTurnThreshold)
				{
					sendForceReleaseTouchSignal();
				}
			};

			data.OnTouchReleased = delegate(RawImage prevImage, RawImage nextImage, Action<bool> sendAllowedToMoveToNextPageSignal)
			{	
				// 마지막까지 넘겼다면 다음 페이지로 넘어가도 좋다
				var judgeAsTurnToNextPageJudgeAsTurnToNextPage = data.CurrentProgress >= data.TouchTrackingProperties.JudgeAsPageTurnThreshold;

				// 삐끗한 상황에서 최대한 빠른 감도로 다시 돌아가기
				var velocityXAbs = Mathf.Abs(data.PrevDeltaPosition.x / Screen.width);

				var leftDirection = data.PrevDeltaPosition.x < 0;
				// A fast final swipe to the left counts as a turn even if the progress threshold
				// was not reached.
				var movementXBassedOnPlayer = velocityXAbs >= data.TouchTrackingProperties.JudgeAsSlidedThreshold &&
				                              leftDirection;

				// 어느 하나라도 충족시키면 된다
				var allowedToMoveNextPage = judgeAsTurnToNextPageJudgeAsTurnToNextPage || movementXBassedOnPlayer;

				if (allowedToMoveNextPage)
				{
					sendAllowedToMoveToNextPageSignal(true);
				}
				else
				{
					/// NOTE: 완료 조건을 충족시키지 못했으므로 원래대로 되돌아가기 처리 진행
					{
						// Each release call divides progress by the rollback speed, so rollback is
						// geometric and only reaches zero through the snap threshold below. A
						// speed of 1 or less never shrinks the value.
						data.CurrentProgress = data.CurrentProgress / data.TouchTrackingProperties.PageRollbackSpeed;
						if (data.CurrentProgress < data.TouchTrackingProperties.PageRollbackSnapThreshold)
						{
							data.CurrentProgress = 0;
						}

						var pageCurlEffect = prevImage.GetComponent<Presentation.SceneTransitionMesh>();
						if (pageCurlEffect != null)
						{
							pageCurlEffect.Progress = data.CurrentProgress;
						}

						// The false signal is sent only once the page has fully returned; until
						// then the caller must keep invoking this handler.
						var approximately = data.CurrentProgress.Approximately(0);
						if (approximately)
						{
							sendAllowedToMoveToNextPageSignal(false);
						}
					}
				}
			};
			return data;
		}

		/// <summary>
		/// [10.2] 연출에서 버그 연출이 발생하는 문제점 수정
		/// </summary>
		private void EnsureEnoughCameraFrustumDistance() {
			if (Camera.main != null) {
				// A negative near plane keeps geometry in front of the camera from being clipped
				// while the page bends toward it.
				Camera.main.nearClipPlane = -1000f;
			}
		}
	}
}
