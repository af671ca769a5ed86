/*
 * Exposes the device gyroscope through query handlers and keeps it in step with the Gyro graphics
 * setting. On registration it caches Input.gyro only if the device supports one; otherwise gyro
 * stays null, EnableSensor reads false and both queries answer false. Turning the sensor off, at
 * start or on a config change, dispatches a hold call to GyroscopeCamera, and turning it on
 * dispatches a resume call.
 */
using ZenviRen.DuelScene;
using Melvezo;
using System;
using UnityEngine;

namespace ZenviRen
{
	internal class GyroModule : Module
	{
		Gyroscope gyro;

		public class GyroQuery : QueryBase
		{
			public Quaternion Rotation;
			public float	Speed;

			[QueryReply]
			public Quaternion UpdatedRotation;
			[QueryReply]
			public Vector3 RotationRate;
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GyroModule()
		{
		}

		/// <summary>
		/// 자이로 센서 동작 여부
		/// </summary>
		public bool EnableSensor
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return this.gyro != null && this.gyro.enabled; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// With no gyroscope, writes are ignored, so the setting cannot turn the sensor on.
				if( this.gyro == null )
					return;

				this.gyro.enabled	= value;
			}
		}

		// ====================
		//		EVENTS
		// ====================


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void OnRegistered()
		{
			if(SystemInfo.supportsGyroscope == true)
			{
				gyro	= Input.gyro;

				bool enableGyro	= GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.Gyro).GetValueBool();
				this.EnableSensor	= enableGyro;

				// Reads the property back rather than the config value, so a sensor that refuses
				// to enable still holds the camera.
				if(this.EnableSensor == false) {
					new GyroscopeCamera.HoldCall().Dispatch();
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void OnUnregistering()
		{
			if( this.gyro != null ) {
				this.gyro.enabled	= false;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Handler]
		bool OnQuery( GyroQuery query )
		{
			if( this.EnableSensor == false )
				return false;
			if( this.gyro == null )
				return false;

			// 57.29578 converts radians to degrees, since Quaternion.Euler takes degrees; Speed
			// acts as a time step, e.g. a rate of (0, 1, 0) with Speed 0.016 turns the rotation by
			// about 0.92° about Y.
			query.UpdatedRotation = query.Rotation * Quaternion.Euler( this.gyro.rotationRate * 57.29578f * query.Speed );
			query.RotationRate = this.gyro.rotationRate;

			return true;
		}

		public class DampFunctionQuery : QueryBase
		{
			public float HardMax;
			public float Max;
			public float ReturnSpeed;
			public float OverMaxReturnSpeed;

			[QueryReply]
			public Func<float, Quaternion, Quaternion> DampFunction;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Handler]
		bool OnQuery( DampFunctionQuery query )
		{
			if( this.gyro == null )
				return false;

			// The closure captures the query, so later edits to its fields change how the returned
			// function damps.
			query.DampFunction	= ( dSpeed, rotation ) => {
				rotation.ToAngleAxis( out float angle, out Vector3 axis );
				float absAngle	= Mathf.Abs( angle );
				float side	= Mathf.Sign( angle );

				// Example with Max 10, HardMax 30, OverMaxReturnSpeed 1, ReturnSpeed 0.5 and
				// dSpeed 0.1: an angle of 40 clamps to 30, an angle of 20 becomes 18, and an angle
				// of 5 becomes 4.75.
				if(absAngle > query.HardMax)
				{
					angle	= side * query.HardMax;
				}
				else if(absAngle > query.Max )
				{
					// 감쇠 처리
					angle	+= side * -dSpeed * query.OverMaxReturnSpeed * absAngle;
					// Over-max damping snaps to Max instead of passing it, so one large step
					// cannot drop below Max.
					if( Mathf.Abs( angle ) < query.Max ) {
						angle	= side * query.Max;
					}
				}
				else
				{
					angle	+= side * -dSpeed * query.ReturnSpeed * absAngle;
				}

				return Quaternion.AngleAxis( angle, axis );
			};

			return true;
		}



		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Handler]
		void OnHandle( GraphicsConfigModule.GraphicsConfigChangedBroadcast msg )
		{
			if( msg.ConfigType != GraphicsConfigModule.ConfigType.Gyro )
				return;

			// Only Gyro config changes reach this line, and the hold or resume call follows the
			// value the sensor actually took.
			this.EnableSensor	= msg.ConfigValue.GetValueBool();

			if( this.EnableSensor == false ) {
				new GyroscopeCamera.HoldCall().Dispatch();
			}
			else {
				new GyroscopeCamera.ResumeCall().Dispatch();
			}

		}
	}
}
