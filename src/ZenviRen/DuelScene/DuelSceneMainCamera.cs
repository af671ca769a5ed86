/*
 * Orbits this camera around Target: Distance, Azimuth and Elevation give a point on a sphere, and
 * the camera looks back at Target with an up vector shifted by Tilt. The field of view widens on
 * screens narrower than 9:16. Setters only clamp and store values; UpdateValues applies position,
 * rotation and FOV. When syncing is on, child cameras copy this camera's fieldOfView.
 */
using UnityEngine;

namespace ZenviRen.DuelScene
{
	[ExecuteInEditMode]
	public partial class DuelSceneMainCamera : MonoBehaviour
	{
		private Camera cameraComponent;
		private Camera[] childrenCameras;
		[SerializeField] private bool syncFovInChildrenCamera = true;
		[SerializeField] private float _distance = 15f;
		[SerializeField] private float _azimuth;
		[SerializeField] private float _elevation = 45f;
		[SerializeField] private float _tilt;
		[SerializeField] private float _fov = 30f;
		[SerializeField] private Vector3 _target;
		[SerializeField] private float initDistance = 15f;
		[SerializeField] private float initAzimuth;
		[SerializeField] private float initElevation = 45f;
		[SerializeField] private float initTilt;
		[SerializeField] private float initFOV = 30f;
		[SerializeField] private Vector3 initTarget;

		//카메라 컴포넌트
		private Camera CameraComponent
		{
			get
			{
				if (cameraComponent == null)
				{
					cameraComponent = gameObject.GetComponent<Camera> ();
				}

				return this.cameraComponent;
			}

			set { this.cameraComponent = value; }
		}

		/// <summary>
		/// Z축
		/// </summary>
		public float Distance
		{
			get { return this._distance; }

			set { this._distance = Mathf.Clamp (value, 5f, 25f); }
		}

		/// <summary>
		/// 카메라 좌우 회전각 (단위: degree)
		/// </summary>
		public float Azimuth
		{
			get { return this._azimuth; }

			// Wraps into [0, 360): 370 becomes 10 and -30 becomes 330.
			set { this._azimuth = Mathf.Repeat (value, 360f); }
		}

		/// <summary>
		/// 카메라 상하 회전각 (단위: degree)
		/// </summary>
		public float Elevation
		{
			get { return this._elevation; }

			// Staying above 0 keeps the angle to world up under 90°, so the cosine CalcRotation
			// divides by never reaches zero.
			set { this._elevation = Mathf.Clamp (value, 0.1f, 89.9f); }
		}

		/// <summary>
		/// 카메라 Z축 회전각 (단위: degree)
		/// </summary>
		public float Tilt
		{
			get { return this._tilt; }

			set { this._tilt = Mathf.Clamp (value, -1, 1f); }
		}

		/// <summary>
		/// 화각 (단위: degree)
		/// </summary>
		public float FOV
		{
			get { return this._fov; }

			set
			{
				this._fov = Mathf.Clamp (value, 1f, 179f);
				this.SyncFov ();
			}
		}

		/// <summary>
		/// 추적 타겟
		/// </summary>
		public Vector3 Target
		{
			get { return this._target; }

			set { this._target = value; }
		}

		public bool SyncFovInChildrenCamera
		{
			get
			{
				return this.syncFovInChildrenCamera;
			}

			set
			{
				// Syncs only when switching from off to on; turning syncing off leaves children at
				// their last FOV.
				bool tempValue = this.syncFovInChildrenCamera;
				this.syncFovInChildrenCamera = value;

				if (tempValue == false)
				{
					this.SyncFov ();
				}
			}
		}

		public void OnInitButtonPressed ()
		{
			// Goes through the setters, so init values are clamped and FOV syncs children;
			// position and rotation change only on the next UpdateValues.
			this.Distance = this.initDistance;
			this.Azimuth = this.initAzimuth;
			this.Elevation = this.initElevation;
			this.Tilt = this.initTilt;
			this.FOV = this.initFOV;
			this.Target = this.initTarget;
		}

		public void UpdateValues (bool isUseCamAspect = false)
		{
			// Rotation reads the new position, so CalcPosition must run first.
			this.CalcPosition ();
			this.CalcRotation ();
			this.CalcFOV (isUseCamAspect);
		}

		private void CalcPosition ()
		{
			// Converts spherical to Cartesian: Distance 15, Elevation 45 and Azimuth 0 give about
			// (10.61, 10.61, 0) from Target.
			float horizontal = this.Distance * Mathf.Cos (this.Elevation * Mathf.Deg2Rad);
			float y = this.Distance * Mathf.Sin (this.Elevation * Mathf.Deg2Rad);
			float x = horizontal * Mathf.Cos (this.Azimuth * Mathf.Deg2Rad);
			float z = horizontal * Mathf.Sin (this.Azimuth * Mathf.Deg2Rad);
			var pos = new Vector3 (x, y, z) + this.Target;
			transform.position = pos;
		}

		/// <summary>
		/// 생각해보니 Tilt는 Roll 속성을 세계 기준으로 프로그래밍하여 마치 배가 세우 흔들리는 상황에 적합한 UI이다.
		/// </summary>
		private void CalcRotation ()
		{
			var targetDir = transform.position - this.Target;

			var rightAngle = Vector3.Angle (targetDir, Vector3.up);
			// Scales world up so that up minus targetDir is perpendicular to targetDir, giving an
			// up vector in the vertical plane through Target.
			var up = Vector3.up * (targetDir.magnitude / Mathf.Cos (rightAngle * Mathf.Deg2Rad));
			var upDir = up - targetDir;
			upDir = upDir.normalized;

			upDir += Vector3.left * this.Tilt;
			transform.LookAt (this.Target, upDir);
		}

		private void CalcFOV (bool isUseCamAspect = false)
		{
			// Compares height/width with 16/9: 1080x2400 gives 2.22, so a 30° FOV becomes about
			// 37.5°. This reads the cameraComponent field directly, so Start or SyncFov must have
			// assigned it.
			var standardFov = 16f / 9f;

			if (isUseCamAspect && Camera.main != null)
			{
				var mainCamFov = 1f / Camera.main.aspect;
				if (mainCamFov > standardFov)
				{
					this.cameraComponent.fieldOfView = mainCamFov / standardFov * this._fov;
				}
				else
				{
					this.cameraComponent.fieldOfView = this._fov;
				}
			}
			else
			{
				var mainCamFov = (float) Screen.height / (float) Screen.width;
				if (mainCamFov > standardFov)
				{
					this.cameraComponent.fieldOfView = mainCamFov / standardFov * this._fov;
				}
				else
				{
					this.cameraComponent.fieldOfView = this._fov;
				}
			}
		}

		private void SyncFov ()
		{
			if (this.syncFovInChildrenCamera == false)
				return;

			if (this.cameraComponent == null)
				this.cameraComponent = this.GetComponent<Camera> ();

			if (this.childrenCameras == null)
			{
				// Includes this camera and inactive children. The result is cached on first use,
				// so cameras added later are not picked up.
				this.childrenCameras = this.GetComponentsInChildren<Camera> (true);
			}

			if (this.childrenCameras == null || this.childrenCameras.Length == 0)
			{
				return;
			}

			foreach (var camera in this.childrenCameras)
			{
				// Copies the fieldOfView that CalcFOV last set, not _fov.
				camera.fieldOfView = this.cameraComponent.fieldOfView;
			}
		}

		private void Start ()
		{
			this.cameraComponent = this.GetComponent<Camera> ();
			this.CalcFOV ();
			this.SyncFov ();
		}

		#region UNITY_EDITOR
		private void Update ()
		{
			// Outside play mode, FOV is recomputed every frame so editor changes show at once.
			if (Application.isPlaying == false)
			{
				this.CalcFOV ();
				this.SyncFov ();
				return;
			}

			this.SyncFov ();
		}
		#endregion
	}
}
