/*
 * Keeps a UI particle effect in proportion as its canvas moves nearer to or farther from the
 * camera. Start snapshots the particle system's size- and speed-related settings.
 * OnDistanceChanged then rescales them by the current camera distance divided by a basis distance.
 * Scaling always starts from the snapshots, so repeated calls from Update replace earlier results
 * instead of compounding them; Update makes these calls only when dynamicDistanceChanging is set.
 * Reset records the basis distance and takes the particles out of UI raycasting.
 */
using System;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using UiParticles;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Fix appearance of UI particles.
    /// </summary>
    [RequireComponent(typeof(UiParticles.UiParticles))]
    [DisallowMultipleComponent]
    public partial class UiParticlesFix : MonoBehaviour
    {
        private UiParticles.UiParticles uip;
        private ParticleSystem ps;
        /// <summary>
        /// Distance at which the particle settings apply as authored; the scale is measured against
        /// it, and it stays 1 unless Reset sets it.
        /// </summary>
        private float distanceBasis = 1.0f;
        /// <summary>
        /// When set, the scaling is recomputed every frame instead of only at Start.
        /// </summary>
        [SerializeField] private bool dynamicDistanceChanging;
        /// <summary>
        /// The fields below hold the values read in Start; OnDistanceChanged always scales these
        /// rather than the live settings.
        /// </summary>
        private Vector3 oldShapeScale;
        private float oldNoiseFrequency;
        private ParticleSystem.MinMaxCurve oldStartSpeed;
        private ParticleSystem.MinMaxCurve oldVelocityOverLifetimeX;
        private ParticleSystem.MinMaxCurve oldVelocityOverLifetimeY;
        private ParticleSystem.MinMaxCurve oldVelocityOverLifetimeZ;
        private ParticleSystem.MinMaxCurve oldLimitVelocityOverLifetime;
        private ParticleSystem.MinMaxCurve oldLimitVelocityOverLifetimeX;
        private ParticleSystem.MinMaxCurve oldLimitVelocityOverLifetimeY;
        private ParticleSystem.MinMaxCurve oldLimitVelocityOverLifetimeZ;
        private ParticleSystem.MinMaxCurve oldNoiseStrength;
        private ParticleSystem.MinMaxCurve oldNoiseStrengthX;
        private ParticleSystem.MinMaxCurve oldNoiseStrengthY;
        private ParticleSystem.MinMaxCurve oldNoiseStrengthZ;
        private ParticleSystem.MinMaxCurve oldNoiseScrollSpeed;

        /// <summary>
        /// Get the distance from it to camera.
        /// </summary>
        private float GetDistanceFromCamera(UiParticles.UiParticles uip)
        {
            // Each case with no usable distance returns 1, so the computed scale becomes 1 /
            // distanceBasis.
            if (uip == null)
            {
                return 1.0f;
            }

            if (uip.canvas == null)
            {
                return 1.0f;
            }

            if (uip.canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                // A Screen Space - Camera canvas sits at planeDistance from its camera, so that
                // value is used directly.
                return uip.canvas.planeDistance;
            }

            if ((uip.canvas.renderMode == RenderMode.WorldSpace) && (uip.canvas.worldCamera != null))
            {
                // For a world-space canvas, the straight-line distance from the camera to this
                // object is used; for example, a camera at (0, 0, -10) and an object at the origin
                // give 10.
                return Vector3.Distance(uip.canvas.worldCamera.transform.position, this.gameObject.transform.position);
            }

            return 1.0f;
        }

        /// <summary>
        /// Called when distance changed.
        /// </summary>
        private void OnDistanceChanged()
        {
            // Example: distance 20 with basis 10 gives scale 2, which doubles speeds, shape size
            // and noise strength and halves noise frequency.
            float scale = this.GetDistanceFromCamera(this.uip) / this.distanceBasis;
            // A scale within this tolerance of 1 leaves every setting as it is and skips all
            // module writes.
            if (Mathf.Abs(scale - 1.0f) < 1.4e-43f)
            {
                return;
            }

            // MinMaxCurve is a struct, so c is a copy and the snapshot field passed in stays
            // unscaled.
            Func<ParticleSystem.MinMaxCurve, ParticleSystem.MinMaxCurve> scaleMinMaxCurve = c =>
            {
                // Constant modes scale their values directly; curve modes scale only the
                // multiplier, so a multiplier of 3 at scale 2 becomes 6 while the curve's shape
                // stays the same.
                if (c.mode == ParticleSystemCurveMode.Constant)
                {
                    c.constant *= scale;
                }
                else if (c.mode == ParticleSystemCurveMode.TwoConstants)
                {
                    c.constantMin *= scale;
                    c.constantMax *= scale;
                }
                else
                {
                    c.curveMultiplier *= scale;
                }

                return c;
            };

            // Module properties return handles onto the system, so assigning through these locals
            // changes the live particle system.
            var main = this.ps.main;
            main.startSpeed = scaleMinMaxCurve.Invoke(this.oldStartSpeed);

            var shape = this.ps.shape;
            // Disabled modules are skipped, although their values were still captured in Start.
            if (shape.enabled)
            {
                shape.scale = this.oldShapeScale * scale;
            }

            var velocity = this.ps.velocityOverLifetime;
            if (velocity.enabled)
            {
                velocity.x = scaleMinMaxCurve.Invoke(this.oldVelocityOverLifetimeX);
                velocity.y = scaleMinMaxCurve.Invoke(this.oldVelocityOverLifetimeY);
                velocity.z = scaleMinMaxCurve.Invoke(this.oldVelocityOverLifetimeZ);
            }

            var limitVelocity = this.ps.limitVelocityOverLifetime;
            if (limitVelocity.enabled)
            {
                // Only the limit fields that the current axis mode reads are written.
                if (limitVelocity.separateAxes)
                {
                    limitVelocity.limitX = scaleMinMaxCurve.Invoke(this.oldLimitVelocityOverLifetimeX);
                    limitVelocity.limitY = scaleMinMaxCurve.Invoke(this.oldLimitVelocityOverLifetimeY);
                    limitVelocity.limitZ = scaleMinMaxCurve.Invoke(this.oldLimitVelocityOverLifetimeZ);
                }
                else
                {
                    limitVelocity.limit = scaleMinMaxCurve.Invoke(this.oldLimitVelocityOverLifetime);
                }
            }

            var noise = this.ps.noise;
            if (noise.enabled)
            {
                // Strength goes to the single or the per-axis fields to match the axis mode.
                if (!noise.separateAxes)
                {
                    noise.strength = scaleMinMaxCurve.Invoke(this.oldNoiseStrength);
                }
                else
                {
                    noise.strengthX = scaleMinMaxCurve.Invoke(this.oldNoiseStrengthX);
                    noise.strengthY = scaleMinMaxCurve.Invoke(this.oldNoiseStrengthY);
                    noise.strengthZ = scaleMinMaxCurve.Invoke(this.oldNoiseStrengthZ);
                }
                // Frequency is divided rather than multiplied so the noise pattern grows with the
                // effect; for example, frequency 0.5 at scale 2 becomes 0.25.
                noise.frequency = this.oldNoiseFrequency / scale;
                noise.scrollSpeed = scaleMinMaxCurve.Invoke(this.oldNoiseScrollSpeed);
            }
        }
        
        /// <summary>
        /// Called when reset the values.
        /// </summary>
        private void Reset()
        {
            // Unity calls Reset when the component is added or reset in the editor, so the basis
            // is the distance at that moment.
            UiParticles.UiParticles uiParticles = this.GetComponent<UiParticles.UiParticles>();
            this.distanceBasis = this.GetDistanceFromCamera(uiParticles);
            // Turning off raycast target keeps the particle graphic from receiving UI pointer
            // hits.
            uiParticles.raycastTarget = false;
        }

        /// <summary>
        /// Start is called before the first frame update.
        /// </summary>
        [UnityHandler]
        private void Start()
        {
            this.ps = this.GetComponent<ParticleSystem>();
            this.uip = this.GetComponent<UiParticles.UiParticles>();

            // The snapshots must be taken before the first OnDistanceChanged call, which reads
            // them.
            this.oldShapeScale = this.ps.shape.scale;

            this.oldStartSpeed = this.ps.main.startSpeed;

            this.oldVelocityOverLifetimeX = this.ps.velocityOverLifetime.x;
            this.oldVelocityOverLifetimeY = this.ps.velocityOverLifetime.y;
            this.oldVelocityOverLifetimeZ = this.ps.velocityOverLifetime.z;

            // Both the single and the per-axis limits are stored so that either axis mode can be
            // rescaled later.
            this.oldLimitVelocityOverLifetime = this.ps.limitVelocityOverLifetime.limit;
            this.oldLimitVelocityOverLifetimeX = this.ps.limitVelocityOverLifetime.limitX;
            this.oldLimitVelocityOverLifetimeY = this.ps.limitVelocityOverLifetime.limitY;
            this.oldLimitVelocityOverLifetimeZ = this.ps.limitVelocityOverLifetime.limitZ;

            this.oldNoiseFrequency = this.ps.noise.frequency;
            this.oldNoiseStrength = this.ps.noise.strength;
            this.oldNoiseStrengthX = this.ps.noise.strengthX;
            this.oldNoiseStrengthY = this.ps.noise.strengthY;
            this.oldNoiseStrengthZ = this.ps.noise.strengthZ;
            this.oldNoiseScrollSpeed = this.ps.noise.scrollSpeed;
            
            // Applies the scale once at start, whether or not dynamic updating is on.
            this.OnDistanceChanged();
        }

        /// <summary>
        /// Update is called once per frame.
        /// </summary>
        [UnityHandler]
        private void Update()
        {
            if (this.dynamicDistanceChanging)
            {
                this.OnDistanceChanged();
            }
        }
    }
}
