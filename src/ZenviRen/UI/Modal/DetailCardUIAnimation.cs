using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace ZenviRen.UI.Modal
{
	/// <summary>
	/// Animates the card in from a given point back to its recorded resting position, and out to
	/// that same point again.
	/// </summary>
	public class DetailCardUIAnimation : UIBehaviour
	{
		[SerializeField]
		Transform card;

		Vector3 defaultPosition;
		Vector3 startPosition;

		protected override void Awake()
		{
			base.Awake();

			if (card != null)
			{
				UpdateDefaultPosition();
			}
		}

		public Tween Show(Vector3 position = default(Vector3))
		{
			// Kills any running show or hide for this component without its callbacks, so a
			// cancelled hide cannot deactivate a card being shown.
			ActiveTweenPool.Instance.Kill(this.GetHashCode());

			// The point is converted into the card's parent space; z is zeroed so only the flat
			// offset drives rotation and distance.
			startPosition = card.parent.InverseTransformPoint(position);
			startPosition.z = 0;

			//점 위치(position)과 스크립트가 달려있는 객체 위치의 차이를 계산
			Vector3 ArrivalValue = startPosition - defaultPosition;

			// 등장 연출 시 회전
			// ㅁ ◁ㅁ ▷ㅁ 와 같이 UI가 흔들리는 것을 방지하기 위해 지역축을 사용하지 않는다
			float x = ArrivalValue.y * 0.09f;
			float y = ArrivalValue.x * 0.05f;

			//5는 오브젝트간 거리가 가까울 때 z축 과도한 회전을 방지하는 상수
			//추가적으로 부호 교정
			float z = ArrivalValue.x * 0.012f * -ArrivalValue.y * 0.012f + 5 * (ArrivalValue.x > 0 ? 1 : -1);

			// Example: an offset of (300, 400) gives a distance of 500, so MoveTime = min(1.0,
			// 0.35) = 0.35 seconds.
			float distance = Mathf.Abs(Mathf.Sqrt(ArrivalValue.x * ArrivalValue.x + ArrivalValue.y * ArrivalValue.y));

			//등장 연출 속도를 배율에따라서 변경해주는 변수
			//지금은 전체 이동길이/500으로 만들었음 - 실험적으로 나온 값
			//0.35는 최대 애니메이션 시간
			float MoveTime = Mathf.Min(distance / 500f, 0.35f);

			card.gameObject.SetActive(true);

			card.localRotation = Quaternion.Euler(x, y, z);
			card.localPosition = startPosition;
			card.localScale = new Vector3(0.3f, 0.3f, 1);
			// The start pose is applied while active, then the card is hidden until the sequence
			// actually starts.
			card.gameObject.SetActive(false);

			Sequence sequence = DOTween.Sequence();
			sequence.OnStart(() => card.gameObject.SetActive(true));
			sequence.Join(card.DOLocalRotate(Vector3.zero, duration: MoveTime).SetEase(Ease.OutBack));
			sequence.Join(card.DOLocalMove(defaultPosition, duration: MoveTime).SetEase(Ease.OutBack));
			sequence.Join(card.DOScale(Vector3.one, duration: MoveTime * 0.9f).SetEase(Ease.OutBack));
			// The identity quaternion is used as the final rotation once the tween completes.
			sequence.OnComplete(() => card.localRotation = Quaternion.identity);
			sequence.Play();
			ActiveTweenPool.Instance.Add(this.GetHashCode(), sequence);
			return sequence;
		}

		public Tween Hide()
		{
			ActiveTweenPool.Instance.Kill(this.GetHashCode());

			float x = 0.09f;
			float y = 0.05f;

			float z = 0.012f;

			// Reuses the offset from the last Show, so Hide before any Show returns toward a zero
			// start position.
			Vector3 distance = startPosition - defaultPosition;

			float x_ = distance.y * x;
			float y_ = distance.x * y;
			float z_ = distance.x * z * -distance.y * z;

			Sequence sequence = DOTween.Sequence();
			sequence.Join(card.DOLocalRotateQuaternion(Quaternion.Euler(x_, y_, z_), duration: 0.2f).SetEase(Ease.InCubic));
			sequence.Join(card.DOLocalMove(startPosition, duration: 0.2f).SetEase(Ease.InCubic));
			sequence.Join(card.DOScale(new Vector3(0.3f, 0.3f, 1), duration: 0.2f).SetEase(Ease.InCubic));
			sequence.OnComplete(() => card.gameObject.SetActive(false));
			sequence.Play();
			ActiveTweenPool.Instance.Add(this.GetHashCode(), sequence);
			return sequence;
		}

		public void SetCard(Transform target)
		{
			card = target;
			UpdateDefaultPosition();
		}

		/// <summary>
		/// Records the card's current local position as the resting target; call this again
		/// whenever the layout moves the card.
		/// </summary>
		public void UpdateDefaultPosition()
		{
			defaultPosition = card.localPosition;
			defaultPosition.z = 0;
		}
	}
}
