/*
 * Turns the direction from one point to another, taken in a chosen plane, into an angle in degrees
 * and writes it into one local Euler component of this transform. CalculateAngle flattens both
 * points into the plane and measures the angle between their direction and the reference axis from
 * GetAxis. It then uses CalculateDirection to decide which side of that axis the direction lies
 * on, which widens the result to 0–360. Process chains CalculateAngle and Apply, and one overload
 * lets the caller reshape the angle before it is applied.
 */
using Melvezo;
using UnityEngine;

namespace ZenviRen.Presentation
{
    [System.Serializable]
    public partial class EffectRotationHelper : MonoBehaviour
    {
        public enum TargetFieldEnum { XZ, XY, YZ }
        public enum RotationEnum { Clockwise, Anticlockwise }
        public enum ApplyTargetEnum { LocalAngleX, LocalAngleY, LocalAngleZ }

        public TargetFieldEnum TargetField;
        public RotationEnum RotationType;
        public ApplyTargetEnum ApplyTarget = ApplyTargetEnum.LocalAngleY;

        public void Process(Vector3 startPos, Vector3 endPos)
        {
            var angle = this.CalculateAngle(startPos, endPos, this.GetAxis());
            this.Apply(angle);
        }

        /// <summary>
        /// interruptAction receives the computed angle in degrees, and only its return value is
        /// applied.
        /// </summary>
        public void Process(Vector3 startPos, Vector3 endPos, System.Func<float, float> interruptAction)
        {
            var angle = this.CalculateAngle(startPos, endPos, this.GetAxis());
            this.Apply(interruptAction(angle));
        }

        public Vector3 GetAxis()
        {
            switch (this.TargetField)
            {
                case TargetFieldEnum.XZ:
                    return new Vector3(0, 0, 1);
                case TargetFieldEnum.XY:
                    return new Vector3(0, 1, 0);
                case TargetFieldEnum.YZ:
                    return new Vector3(0, 1, 0);
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        private float CalculateDirection(Vector3 unitVector, Vector3 axis)
        {
            // The cross product of the axis and the direction lies along the plane normal, and its
            // sign shows which side of the axis the direction is on. Anticlockwise flips that
            // sign.
            var normal = Vector3.Cross(axis, unitVector).normalized;
            var symbol = this.RotationType != RotationEnum.Anticlockwise ? 1 : -1;
            switch (this.TargetField)
            {
                case TargetFieldEnum.XZ:
                    return symbol * normal.y;
                case TargetFieldEnum.XY:
                    return symbol * normal.z;
                case TargetFieldEnum.YZ:
                    return symbol * normal.x;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        private Vector3 IgnoreIrrelevantAxisValue(Vector3 value)
        {
            switch (this.TargetField)
            {
                case TargetFieldEnum.XZ:
                    return value.OverrideY(0);
                case TargetFieldEnum.XY:
                    return value.OverrideZ(0);
                case TargetFieldEnum.YZ:
                    return value.OverrideX(0);
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        private void Apply(float angle)
        {
            // Reads the current local Euler angles so that the two components not targeted keep
            // their values.
            var rotation = this.transform.localEulerAngles;
            switch (this.ApplyTarget)
            {
                case ApplyTargetEnum.LocalAngleX:
                    this.transform.localEulerAngles = rotation.OverrideX(angle);
                    break;
                case ApplyTargetEnum.LocalAngleY:
                    this.transform.localEulerAngles = rotation.OverrideY(angle);
                    break;
                case ApplyTargetEnum.LocalAngleZ:
                    this.transform.localEulerAngles = rotation.OverrideZ(angle);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public float CalculateAngle(Vector3 startPos, Vector3 endPos, Vector3 axis)
        {
            startPos = this.IgnoreIrrelevantAxisValue(startPos);
            endPos = this.IgnoreIrrelevantAxisValue(endPos);
            var normal = endPos - startPos;
            var unit = normal.normalized;
            // Acos of the dot product of two unit vectors only covers 0 to 180 degrees, so the
            // side test below is needed to reach the other half of the circle.
            var angle = Mathf.Acos(Vector3.Dot(unit, axis));
            var result = angle * Mathf.Rad2Deg;
            var _dir = this.CalculateDirection(unit, axis);
            // In XZ with Clockwise and axis (0,0,1), start (0,0,0) and end (1,0,0) give 90 degrees
            // and a cross of (0,1,0), so 90 stays. End (-1,0,0) gives a cross of (0,-1,0), so the
            // result becomes 270. Equal points give a zero vector, which yields 90 with no flip.
            if (_dir < 0)
            {
                result = 360 - result;
            }

            return result;
        }
    }
}
