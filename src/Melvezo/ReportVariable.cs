/*
 * ReportVariable<T> holds a value together with a Dirty flag that is raised on construction and on
 * changes. The non-generic ReportVariable wraps one static field holding a bool, int, float or
 * string ReportVariable<T>. It records which of the four through VarType and forwards Dirty to
 * that instance. SerializeTo copies the name, type and raw value into a Serialized record and
 * clears Dirty. A caller can therefore poll Dirty and serialize only variables that changed since
 * the last call. IsReportableType is the check to pass before construction.
 */
using System;
using System.Reflection;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Rendering;

namespace Melvezo
{
    public class ReportVariable<T>
    {
        public T RawValue;
        public bool Dirty;

        /// <summary>
        /// A new instance starts dirty, so the first SerializeTo always reports it.
        /// </summary>
        public ReportVariable(T value)
        {
            RawValue = value;
            Dirty = true;
        }

        public T Value
        {
            get { return RawValue; }
            set
            {
                // Assigning an equal value leaves Dirty as it was. A null RawValue is compared
                // without being dereferenced.
                if (Equals(RawValue, value))
                    return;

                Dirty = true;
                RawValue = value;
            }
        }

        /// <summary>
        /// Unlike the Value setter, Set marks the variable dirty even when the value is unchanged,
        /// which forces it to be reported again.
        /// </summary>
        public void Set(T value)
        {
            RawValue = value;
            Dirty = true;
        }

        /// <summary>
        /// Reads RawValue without touching Dirty; a null wrapper throws NullReferenceException.
        /// </summary>
        public static implicit operator T(ReportVariable<T> v)
        {
            return v.RawValue;
        }
    }

    public class ReportVariable
    {
        public string Name;
        public string FullName;

        public VarType Type;

        public ReportVariable<bool> BoolVar;
        public ReportVariable<int> IntVar;
        public ReportVariable<float> FloatVar;
        public ReportVariable<string> StringVar;

        /// <summary>
        /// Reports the static ReportVariable field under group.
        /// </summary>
        public ReportVariable(FieldInfo field, string group)
        {
            Name = field.Name;
            FullName = group.IsNullOrEmpty() ? Name : group + "." + Name;
            // Passing null reads the static field, and the wrapper instance is captured at this
            // moment. If the field is later reassigned, this object keeps the old instance.
            var value = field.GetValue(null);
            // Any field type other than the first three falls to the string branch, where the cast
            // throws unless the field really is ReportVariable<string>.
            if (field.FieldType == typeof(ReportVariable<bool>)) { Type = VarType.Bool; BoolVar = (ReportVariable<bool>)value; }
            else if (field.FieldType == typeof(ReportVariable<int>)) { Type = VarType.Int; IntVar = (ReportVariable<int>)value; }
            else if (field.FieldType == typeof(ReportVariable<float>)) { Type = VarType.Float; FloatVar = (ReportVariable<float>)value; }
            else { Type = VarType.String; StringVar = (ReportVariable<string>)value; }
        }

        /// <summary>
        /// Only the member matching Type is assigned, so each branch reads the single wrapped
        /// instance.
        /// </summary>
        public bool Dirty
        {
            get
            {
                switch (Type)
                {
                    case VarType.Bool:
                        return BoolVar.Dirty;
                    case VarType.Int:
                        return IntVar.Dirty;
                    case VarType.Float:
                        return FloatVar.Dirty;
                    case VarType.String:
                        return StringVar.Dirty;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            set
            {
                switch (Type)
                {
                    case VarType.Bool:
                        BoolVar.Dirty = value;
                        break;
                    case VarType.Int:
                        IntVar.Dirty = value;
                        break;
                    case VarType.Float:
                        FloatVar.Dirty = value;
                        break;
                    case VarType.String:
                        StringVar.Dirty = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public static bool IsReportableType(FieldInfo field)
        {
            return field.FieldType == typeof(ReportVariable<bool>) ||
                   field.FieldType == typeof(ReportVariable<int>) ||
                   field.FieldType == typeof(ReportVariable<float>) ||
                   field.FieldType == typeof(ReportVariable<string>);
        }

        public enum VarType
        {
            Bool,
            Int,
            Float,
            String
        }

        public class Serialized
        {
            public string FullName;
            public VarType Type;

            public bool BoolValue;
            public int IntValue;
            public float FloatValue;
            public string StringValue;
        }

        /// <summary>
        /// Only the value field that matches Type is written. When one Serialized object is reused
        /// across variables, its other value fields keep earlier contents. The call also clears
        /// Dirty as a side effect.
        /// </summary>
        public void SerializeTo(Serialized data)
        {
            data.Type = Type;
            data.FullName = FullName;
            
            switch (Type)
            {
                case VarType.Bool:
                    data.BoolValue = BoolVar.RawValue;
                    BoolVar.Dirty = false;
                    break;
                case VarType.Int:
                    data.IntValue = IntVar.RawValue;
                    IntVar.Dirty = false;
                    break;
                case VarType.Float:
                    data.FloatValue = FloatVar.RawValue;
                    FloatVar.Dirty = false;
                    break;
                case VarType.String:
                    data.StringValue = StringVar.RawValue;
                    StringVar.Dirty = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Maps the four wrapper types the same way the constructor does and throws for any other
        /// type.
        /// </summary>
        private ReportVariable.VarType ToVarType(Type type)
        {
            if (type == typeof(ReportVariable<bool>))
                return VarType.Bool;
            if (type == typeof(ReportVariable<int>))
                return VarType.Int;
            if (type == typeof(ReportVariable<float>))
                return VarType.Float;
            if (type == typeof(ReportVariable<string>))
                return VarType.String;
            throw new Exception("Unreachable");
        }
    }
}
