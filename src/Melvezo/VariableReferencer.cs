/*
 * Gives typed read and write access to one field, whatever the field's own type is. The
 * constructor captures the field and its target in getter and setter closures. Each of the bool,
 * int, float, string and enum views then branches on Type and converts between the requested type
 * and the stored one. IsSupportedType lists the field types these conversions are written for:
 * bool, int, float, string and enums.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Melvezo
{
    public class VariableReferencer
    {
        private Action<object> setter;
        private Func<object> getter;

        public Type Type { get; private set; }

        /// <summary>
        /// Reads and writes the field of obj (a static field when obj is null).
        /// </summary>
        public VariableReferencer(object obj, FieldInfo fieldInfo)
        {
            Type = fieldInfo.FieldType;
            // Both closures capture obj and fieldInfo; with a null obj they act on the static
            // field. Every access goes through reflection.
            getter = () => fieldInfo.GetValue(obj);
            setter = value => fieldInfo.SetValue(obj, value);
        }

        public bool IsBool => Type == typeof(bool);
        public bool IsInt => Type == typeof(int);
        public bool IsFloat => Type == typeof(float);
        public bool IsString => Type == typeof(string);
        public bool IsEnum => Type.IsEnum;
        public static bool IsSupportedType(FieldInfo fieldInfo)
        {
            var type = fieldInfo.FieldType;

            return type == typeof(bool) || type == typeof(int) || type == typeof(float) || type == typeof(string)
#pragma warning disable 612
                   || type.IsEnum;
#pragma warning restore 612
        }

        public bool BoolValue
        {
            get
            {
                // Numbers map to true when nonzero, so 0.5f and -1 both give true. Strings go
                // through IsBoolTrueString, and enums always read as false.
                return Type == typeof(bool) ? (bool) getter()
                    : Type == typeof(int) ? (int) getter() != 0
                    : Type == typeof(float) ? (float) getter() != 0.0f
                    : Type == typeof(string) ? ((string) getter()).IsBoolTrueString() : false;
            }

            set
            {
                if (Type == typeof(bool))
                {
                    setter(value);
                }
                else if (Type == typeof(int))
                {
                    setter(value ? 1 : 0);
                }
                else if (Type == typeof(float))
                {
                    setter(value ? 1 : 0);
                }
                else if (Type == typeof(string))
                {
                    // Writes the same "True" and "False" strings that the StringValue getter
                    // produces for bools.
                    setter(value ? "True" : "False");
                }
                else
                {
                    setter(null);
                }
            }
        }

        public int IntValue
        {
            get
            {
                // A float field truncates toward zero, so 2.9f gives 2 and -2.9f gives -2. An enum
                // value is unboxed straight to int, which requires an int underlying type.
                return Type == typeof(int) ? (int) getter()
                    : Type == typeof(bool) ? ((bool) getter() ? 1 : 0)
                    : Type == typeof(float) ? (int) (float) getter()
                    : Type == typeof(string) ? ((string) getter()).ToInt()
#pragma warning disable 612
                    : (int) getter();
#pragma warning restore 612
            }

            set
            {
                if (Type == typeof(int))
                {
                    setter(value);
                }
                else if (Type == typeof(bool))
                {
                    setter(value != 0);
                }
                else if (Type == typeof(float))
                {
                    setter(value);
                }
                else if (Type == typeof(string))
                {
                    setter(value.ToString());
                }
                else
                {
#pragma warning disable 612
                    // Builds a boxed value of the enum type from the number, even for numbers no
                    // member names.
                    setter(Enum.ToObject(Type, value));
#pragma warning restore 612
                }
            }
        }

        public float FloatValue
        {
            get
            {
                // A bool reads as 1 or 0, and an enum always reads as 0f.
                return Type == typeof(float) ? (float) getter()
                    : Type == typeof(bool) ? ((bool) getter() ? 1 : 0)
                    : Type == typeof(int) ? (int) getter()
                    : Type == typeof(string) ? ((string) getter()).ToFloat() : 0f;
            }

            set
            {
                if (Type == typeof(float))
                {
                    setter(value);
                }
                else if (Type == typeof(bool))
                {
                    setter(value != 0.0f);
                }
                else if (Type == typeof(int))
                {
                    // The cast truncates toward zero, so 3.7f stores 3.
                    setter((int) value);
                }
                else if (Type == typeof(string))
                {
                    setter(value.ToString());
                }
                else
                {
                    setter(null);
                }
            }
        }

        public string StringValue
        {
            get
            {
                // Bools yield "True" or "False", numbers use default ToString formatting under the
                // current culture, and enums fall through to their ToString.
                if (Type == typeof(string))
                {
                    return (string) getter();
                }
                else if (Type == typeof(bool))
                {
                    return (bool) getter() ? "True" : "False";
                }
                else if (Type == typeof(int))
                {
                    return ((int) getter()).ToString();
                }
                else if (Type == typeof(float))
                {
                    return ((float) getter()).ToString();
                }
#pragma warning disable 612
                return getter().ToString();
#pragma warning restore 612
            }

            set
            {
                if (Type == typeof(string))
                {
                    setter(value);
                }
                else if (Type == typeof(bool))
                {
                    setter(value.IsBoolTrueString());
                }
                else if (Type == typeof(int))
                {
                    setter(value.ToInt());
                }
                else if (Type == typeof(float))
                {
                    setter(value.ToFloat());
                }
                else
                {
#pragma warning disable 612
                    // Enum.Parse is case-sensitive and accepts member names or numeric text; it
                    // throws ArgumentException for anything else.
                    setter(Enum.Parse(Type, value));
#pragma warning restore 612
                }
            }
        }

        [SuppressMessage("ReSharper", "CoVariantArrayConversion")]
        public object EnumValue
        {
            get
            {
                // An enum or int field returns its boxed value and bool or float returns null. Any
                // other type is treated as string text and parsed by EnumEx.Parse.
                return IsEnum ? getter()
                    : Type == typeof(bool) ? null
                    : Type == typeof(int) ? getter()
                    : Type == typeof(float) ? (object) null
#pragma warning disable 612
                    : EnumEx.Parse(Type, (string) getter(), false);
#pragma warning restore 612
            }

            set
            {
                // Only enum and string fields keep the given value. Bool, int and float fields are
                // reset to false or 0 instead.
                if (IsEnum)
                {
                    setter(value);
                }
                else if (Type == typeof(bool))
                {
                    setter(false);
                }
                else if (Type == typeof(int))
                {
                    setter(0);
                }
                else if (Type == typeof(float))
                {
                    setter(0);
                }
                else
                {
                    setter(value.ToString());
                }
            }
        }
    }
}
