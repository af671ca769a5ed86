/*
 * Abstract UI meter contract. Implementations hold a value, its min and max range and a step, and
 * can set the value and range together.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
	/// <summary>
	/// 미터 UI 공용 인터페이스 / 추상클래스
	/// </summary>
	public abstract class MeterBase : UIBehaviour
	{
		public abstract float Value { get; set; }
		public abstract float ValueMin { get; set; }
		public abstract float ValueMax { get; set; }
		public abstract float ValueStep { get; set; }

		public abstract void SetValueAndRange(float value_, float valueMin_, float valueMax_);
	}
}
