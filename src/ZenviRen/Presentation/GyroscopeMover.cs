/*
 * Gives UI layers a tilt parallax driven by the device accelerometer. On each LateUpdate, the X
 * and Y acceleration readings are clamped and smoothed by a ten-sample moving average, then scaled
 * into angles bounded by maxRadian. Each CutboxDepth receives these angles and moves its
 * RectTransform around its cached starting position in proportion to its Depth, optionally
 * squashing its scale. Start runs Initialize on the entries before any position update.
 */
using System.Linq;
using UnityEngine;

namespace ZenviRen.Presentation
{
    public partial class GyroscopeMover : MonoBehaviour
    {
        public float MaxDegree = 60f;
        public System.Collections.Generic.List<CutboxDepth> CutboxDepthList = new System.Collections.Generic.List<CutboxDepth>();
        private readonly MoveAverage xValue = new MoveAverage();
        private readonly MoveAverage yValue = new MoveAverage();
        private float maxRadian;
        private float setaX;
        private float setaY;

        [System.Serializable]
        public class VanishingPoint
        {
        }

        [System.Serializable]
        public partial class CutboxDepth
        {
            public GameObject Object;
            public float Depth;
            public bool DistortionByAngle;
            private RectTransform transform;
            private float initX;
            private float initY;

            public CutboxDepth()
            {
                DistortionByAngle = true;
            }
            
            public void Initialize()
            {
                if (!this.Object)
                {
                    return;
                }

                this.transform = this.Object.GetComponent<RectTransform>();
                this.initX = this.transform.anchoredPosition.x;    
                
                this.initY = this.transform.anchoredPosition.y;
            }

            public void UpdatePosition(float setaX, float setaY)
            {
                if (!this.transform)
                {
                    return;
                }

                // At zero angles the layer sits at its initial position. With Depth 100, initX 0
                // and setaX at about 0.5236 radians, x becomes -50, so a larger Depth shifts a
                // layer further.
                var anchoredPositionX = Mathf.Sin(setaX) * -1 * this.Depth + Mathf.Cos(setaX) * this.initX;
                var anchoredPositionY = Mathf.Sin(setaY) * -1 * this.Depth + Mathf.Cos(setaY) * this.initY;
                this.transform.anchoredPosition = new Vector2(anchoredPositionX, anchoredPositionY);

                if (this.DistortionByAngle)
                {
                    // At setaX near 0.5236 the X scale is cos(1.466), about 0.10, so layers shrink
                    // sharply toward the tilt limit.
                    this.transform.localScale = new Vector2(Mathf.Cos(setaX * 2.8f), Mathf.Cos(setaY * 2.8f));
                }
            }
        }

        public partial class MoveAverage
        {
            // 이동 평균 창: 크기가 고정되어 있으므로 0으로 채워 시작한다
            private readonly System.Collections.Generic.List<float> moveList = new System.Collections.Generic.List<float>(new float[10]);

            public float GetCurrentMoveAverage(float newValue)
            {
                if (newValue > 1)
                {
                    newValue = 1;
                }

                newValue = newValue < -1 ? -1 : newValue;

                this.moveList.RemoveAt(0);
                this.moveList.Add(newValue);

                // Because the window starts filled with zeros, the first call with an input of 1
                // returns 0.1, and a steady input of 1 reaches 1 only after ten calls.
                return this.moveList.Average();
            }
        }

        private void Start()
        {
            foreach (var cutboxDepth in this.CutboxDepthList)
            {
                cutboxDepth.Initialize();
            }

            this.setaX = 0.0f;
            this.setaY = 0.0f;

            // Divides by 360 rather than 180, so a MaxDegree of 60 gives π/6, about 0.5236
            // radians, which is 30 degrees.
            this.maxRadian = MaxDegree * Mathf.PI / 360.0f;

            Input.gyro.updateInterval = 0.5f;
        }

        private void LateUpdate()
        {
            this.setaX = this.maxRadian * this.xValue.GetCurrentMoveAverage(Input.acceleration.x * 2.0f);
            // The X reading is doubled and the Y reading is offset by 0.8. Both are then clamped
            // to [-1, 1] inside the average, which bounds each angle to ±maxRadian.
            this.setaY = this.maxRadian * this.yValue.GetCurrentMoveAverage(Input.acceleration.y + 0.8f);

            foreach (var cutboxDepth in this.CutboxDepthList)
            {
                cutboxDepth.UpdatePosition(this.setaX, this.setaY);
            }
        }
    }
}
