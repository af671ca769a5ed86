using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
	//
	// NormalMapSpriteRenderer와 호환되도록 만든 UI.Image.
	//
	[ExecuteInEditMode]
	public class UINormalMap : Image
	{
		/// <summary>
		/// Shader property id for the light direction, set in OnEnable before any Update writes to
		/// the material.
		/// </summary>
		private int spLightDirection;

		protected override void OnEnable()
		{
			// A missing or default material is replaced with the normal-map UI material so the
			// light direction property can be set on it.
			if (material == null ||
				material == defaultMaterial)
			{
				material = BundleResources.Load<Material>("Materials/UI_Default_Normal");
			}

			spLightDirection = Shader.PropertyToID("_LightDirection");
			
			base.OnEnable();
		}

		[Melvezo.UnityHandler]
		void Update()
		{
			// 기본적인 상태는 원점 부근에 있으며 폰을 움직일 때 LightDirection 값이 변경된다고 가정.
			Vector3 accel = Vector3.zero;

			for (var i = 0; i < Input.accelerationEventCount; ++i)
			{
				var evt = Input.GetAccelerationEvent(i);
				// Each event's acceleration is weighted by its own interval, so the sum is roughly
				// the velocity change over the frame rather than a raw reading.
				accel += evt.acceleration * evt.deltaTime;
			}

			if (Input.accelerationEventCount > 0 && accel.sqrMagnitude > 0)
			{
				var mod = accel;
				// The light points opposite to the motion; a frame with no events or a zero sum
				// falls back to the orbit below.
				this.material.SetVector(spLightDirection, -mod); // float4
			}
			else
			{
				// Accelerometer 이 작동하지 않을 경우는 공전을 반복하는 방식으로 하겠다.
				this.material.SetVector(spLightDirection, new Vector3(Mathf.Cos(Time.realtimeSinceStartup), Mathf.Sin(Time.realtimeSinceStartup), 1.0f).normalized);
			}
		}

	}
}
