/*
 * Feeds a specular-lighting material on a UI card image with a tilt rotation, a camera position
 * and a light position. OnEnable reads gyroscope settings from the presentation data, builds an
 * optional damping function, resets the rotation and pushes the first values. Each frame, Update
 * lazily resolves the image, light and camera transforms and asks GyroQuery for an updated
 * rotation. If the query succeeds, it rewrites the material and then damps the stored rotation for
 * the next frame. If the query fails, the material is rewritten only after one of the three
 * transforms reports a change.
 */
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.GyroModule;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// A supports for specular reflection of light from the surface of the card.
    /// </summary>
    [RequireComponent(typeof(Image))]
    [AddComponentMenu("Presentation/UI Card BG Specular Reflection Supports")]
    public partial class UICardBGSpecularReflectionSupports : MonoBehaviour
    {
        /// <summary>
        /// Distance of the light from the card: the light is placed this many units from the card
        /// along the direction to the light source.
        /// </summary>
        [SerializeField] private float lightDistance = 1f;
        /// <summary>
        /// Fraction of the card-to-camera vector used for the eye position; 1 puts the eye at the
        /// camera and 0.5 puts it halfway.
        /// </summary>
        [SerializeField] private float eyeDistance = 1f;
        private Image target;
        private Transform myTransform;
        private Transform lightTransform;
        private Transform camTransform;
        /// <summary>
        /// Accumulated tilt carried between frames and passed as the starting rotation to each
        /// GyroQuery.
        /// </summary>
        private Quaternion rotation = Quaternion.identity;
        private float speed;
        private System.Func<float, Quaternion, Quaternion> dampFunc;

        /// <summary>
        /// Called when enabled.
        /// </summary>
        [UnityHandler]
        private void OnEnable()
        {
            GyroscopePresentationData gyroData = DB.PresentationDataRepository.Data.Gyroscope;
            speed = gyroData.Speed;

            float detailMax = gyroData.DetailMax;
            float detailHardMax = gyroData.DetailHardMax;
            float detailOverMaxReturnSpeed = gyroData.DetailOverMaxReturnSpeed;
            float detailReturnSpeed = gyroData.DetailReturnSpeed;

            // Every enable starts from an untilted card, whatever rotation the previous session
            // ended with.
            rotation = Quaternion.identity;

            DampFunctionQuery df = new DampFunctionQuery()
            {
                HardMax = detailHardMax,
                Max = detailMax,
                OverMaxReturnSpeed = detailOverMaxReturnSpeed,
                ReturnSpeed = detailReturnSpeed
            };
            // The damping function is stored only when the query succeeds; otherwise dampFunc
            // keeps its previous value (null on the first enable) and Update skips damping.
            if (df.Query(null))
            {
                dampFunc = df.DampFunction;
            }

            // Resolving the caches first lets the immediate refresh below use the light and camera
            // if they already exist.
            this.UpdateCahces();
            this.UpdateByRotation();
        }

        /// <summary>
        /// Update the cahces of the caches.
        /// </summary>
        private void UpdateCahces()
        {
            // Each reference is resolved only while it is still missing, so this runs every frame
            // and picks up the light or camera once they appear.
            if (this.myTransform == null)
            {
                this.myTransform = this.transform;
            }
            if (this.lightTransform == null)
            {
                GameObject lightObject = GameObject.Find("Root/Light");
                if (lightObject != null)
                {
                    this.lightTransform = lightObject.transform;
                }
            }
            if (this.target == null)
            {
                this.target = this.GetComponent<Image>();

                if (this.target == null)
                {
                    Debug.LogError("Require Image component.");
                }
            }
            // The camera is available only once the image sits on a canvas with a world camera;
            // until then camTransform stays null and a default eye position is used.
            if ((this.target != null) && (this.camTransform == null) && (this.target.canvas != null) && (this.target.canvas.worldCamera != null))
            {
                this.camTransform = this.target.canvas.worldCamera.transform;
            }
        }
        
        /// <summary>
        /// Update is called once per frame.
        /// </summary>
        [UnityHandler]
        private void Update()
        {
            this.UpdateCahces();

            if (this.target == null)
            {
                return;
            }

            // Speed is per second; for example, Speed 2 over a 0.016 s frame gives 0.032 for this
            // frame's query and damping step.
            float deltaSpeed = this.speed * Time.deltaTime;

            GyroQuery q = new GyroQuery
            {
                Rotation = this.rotation,
                Speed = deltaSpeed,
            };

            if (q.Query(null))
            {
                this.rotation = q.UpdatedRotation;
                // Right-multiplies by (0, 0, -z, 1), built from the updated rotation; for
                // rotations near identity the resulting z part is about z(1 - w), so most roll
                // about the view axis is cancelled and mainly tilt remains.
                this.rotation *= new Quaternion(0.0f, 0.0f, -rotation.z, 1.0f);
                this.UpdateByRotation();

                // Damping runs after the material update, so it shapes the rotation that next
                // frame's query starts from rather than the one shown now.
                if (this.dampFunc != null)
                {
                    this.rotation = dampFunc(deltaSpeed, this.rotation);
                }
            }
            else if (this.myTransform.hasChanged ||
                (this.lightTransform != null && this.lightTransform.hasChanged) ||
                (this.camTransform != null && this.camTransform.hasChanged))
            {
                // Without gyro input the material changes only with geometry, when the card, light
                // or camera moves.
                this.UpdateByRotation();
            }
        }
        
        /// <summary>
        /// Update rotation by it.
        /// </summary>
        private void UpdateByRotation()
        {
            if (this.target == null)
            {
                return;
            }
            if (this.target.canvas == null)
            {
                return;
            }

            // Values are written to the material the image actually renders with, so any material
            // modifiers on it are included.
            Material mat = this.target.materialForRendering;

            if ((this.target.canvas.worldCamera != null) && this.target.canvas.worldCamera.orthographic)
            {
                // With an orthographic world camera, the object-to-world matrix is scaled by the
                // orthographic size; for example, size 5 multiplies every axis by 5.
                Matrix4x4 objToWorldMatrix = this.myTransform.localToWorldMatrix * Matrix4x4.Scale(Vector3.one * this.target.canvas.worldCamera.orthographicSize);
                mat.SetMatrix("_UIObjectToWorld", objToWorldMatrix);
            }
            else
            {
                mat.SetMatrix("_UIObjectToWorld", this.myTransform.localToWorldMatrix);
            }
            
            Vector3 pos = this.myTransform.position;
            // Without a camera, the eye defaults to one unit toward negative z from the world
            // origin.
            Vector3 cameraPosition = this.camTransform == null ? new Vector3(0.0f, 0.0f, -1.0f) : this.camTransform.position;
            Vector3 toCamera = cameraPosition - pos;

            // The eye position is rotated by the tilt while the light below uses the inverse, so
            // tilting moves the two in opposite directions relative to the card.
            mat.SetVector("_CameraPosition", this.rotation * (pos + toCamera * this.eyeDistance));

            Vector3 lightPosition;
            if (this.lightTransform != null)
            {
                lightPosition = this.lightTransform.position;
            }
            else
            {
                // Fallback light position, used when no object is found at "Root/Light".
                lightPosition = new Vector3(130.0f, -30f, -30f);
            }
            
            Vector3 toLight = lightPosition - pos;
            // Only the direction to the light is kept; for example, a light 200 units away with
            // lightDistance 1 is placed 1 unit from the card along that direction.
            Vector3 toLightNormalized = toLight.normalized;
            mat.SetVector("_LightPosition", Quaternion.Inverse(this.rotation) * (pos + toLightNormalized * this.lightDistance));
        }
    }
}
