/*
 * Wraps one reflected field as an editable developer variable. The constructor builds its names,
 * wraps the field in a VariableReferencer and reads the bind and separator marker attributes. It
 * then fits any range attribute into SliderInfo to suit the field's type. Serialize turns the
 * result into one line of fields separated by pipes.
 */
using System.Reflection;
using UnityEngine;

namespace Melvezo
{
    public class DevVariable
    {
        public string Name;
        public string FullName;

        public VariableReferencer Reference;
        public SliderDesc SliderInfo;

        public bool ShouldScreenBinded;
        public bool IsSeparatorRequired;

        public bool Dirty;

        /// <summary>
        /// A tunable field of obj (static when obj is null), listed under group as name (the
        /// field's name when null).
        /// </summary>
        public DevVariable(object obj, FieldInfo fieldInfo, string group, string name)
        {
            Name = name ?? fieldInfo.Name;
            // Group "Camera" with name "Fov" gives "Camera.Fov"; a null or empty group leaves just
            // "Fov".
            FullName = group.IsNullOrEmpty() ? Name : group + "." + Name;
            Reference = new VariableReferencer(obj, fieldInfo);
            ShouldScreenBinded = fieldInfo.GetAttribute<DevVariableBindAttribute>(false) != null;
            IsSeparatorRequired = fieldInfo.GetAttribute<DevVariableSeparatorAttribute>(false) != null;
            // This call must come after Reference is assigned, because ParseSliderInfo reads
            // Reference.IsFloat and Reference.IsInt.
            ParseSliderInfo(fieldInfo);
        }

        public string Serialize()
        {
            // The ten fields come in a fixed order and are not escaped: full name, type name
            // (namespace-qualified for enums, short such as Single or Int32 otherwise), value
            // text, the three int slider values, the three float slider values, then the separator
            // flag.
            return string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}",
                FullName,
                Reference.IsEnum ? Reference.Type.FullName : Reference.Type.Name,
                Reference.StringValue,
                SliderInfo.IntMin,
                SliderInfo.IntMax,
                SliderInfo.IntStep,
                SliderInfo.FloatMin,
                SliderInfo.FloatMax,
                SliderInfo.FloatStep,
                IsSeparatorRequired);
        }

        private void ParseSliderInfo(FieldInfo fieldInfo)
        {
            var range = fieldInfo.GetAttribute<DevVariableRangeAttribute>(false);
            if (range == null)
            {
                SliderInfo = new SliderDesc();
                return;
            }

            // SliderInfo takes the attribute's own descriptor object, not a copy, so the
            // conversions below write into that object.
            SliderInfo = range.Desc;

            // An int-literal range on a float field is moved into the float slots. For example,
            // (0, 10) with step 1 becomes FloatMin 0, FloatMax 10, FloatStep 1, and zeroing the
            // int bounds makes IsIntRanged false.
            if (Reference.IsFloat && SliderInfo.IsIntRanged)
            {
                SliderInfo.FloatMin = SliderInfo.IntMin;
                SliderInfo.FloatMax = SliderInfo.IntMax;
                SliderInfo.FloatStep = SliderInfo.IntStep;
                SliderInfo.IntMax = SliderInfo.IntMin = 0;
            }
            else if (Reference.IsInt)
            {
                if (SliderInfo.IsFloatRanged)
                {
                    UnityEngine.Debug.Log(string.Format(
                        "DevVariable.ParseSliderInfo(): {0} is int type but ranged by float", FullName));
                    // The casts truncate toward zero, so 0.5 to 9.9 by 0.5 becomes 0 to 9 by 0.
                    // Zeroing the float bounds afterwards leaves only the int range.
                    SliderInfo.IntMin = (int) SliderInfo.FloatMin;
                    SliderInfo.IntMax = (int) SliderInfo.FloatMax;

                    SliderInfo.IntStep = (int) SliderInfo.FloatStep;

                    SliderInfo.FloatMax = SliderInfo.FloatMin = 0;
                }
            }
        }

        public class SliderDesc
        {
            public int IntMin, IntMax, IntStep;
            public float FloatMin, FloatMax, FloatStep;

            public string FormatString = "F";

            /// <summary>
            /// A range whose min equals its max counts as unranged, and that includes the all-zero
            /// default.
            /// </summary>
            public bool IsIntRanged => IntMin != IntMax;
            public bool IsFloatRanged => FloatMin != FloatMax;

            public bool IsRanged => IsIntRanged || IsFloatRanged;
        }
    }
}
