/*
 * Declares attributes for fields and properties that carry settings: names, labels, numeric
 * ranges, collection limits, resource types with file extensions, foldout defaults and
 * toggle-group markers. Each one stores its constructor arguments in properties with private
 * setters, so they are fixed once the attribute is built; the markers with no members carry
 * meaning by being present. None of these classes reads or checks its values; code that looks the
 * attributes up by reflection decides what they do.
 */
namespace IxmeZa
{
    using System;

    /// <summary>
    /// AllowMultiple is true here only, so one member can carry several VisibleAttribute instances,
    /// each with its own Name; Inherited lets overridden properties pick them up.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class VisibleAttribute : Attribute
    {
        public string Name { get; private set; }

        public VisibleAttribute(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Unlike VisibleAttribute, at most one PrevisibleAttribute can be applied to a member.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class PrevisibleAttribute : Attribute
    {
        public string Name { get; private set; }

        public PrevisibleAttribute(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Marker with no data; presence alone is what matters.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class EnumMaskAttribute : Attribute
    {
    }

    /// <summary>
    /// Pairs a Type with a file extension string; both are stored exactly as passed, including
    /// null.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ResourcePathAttribute : Attribute
    {
        public Type ResourceType { get; private set; }
        public string FileExtension { get; private set; }

        public ResourcePathAttribute(Type resourceType, string fileExtension)
        {
            ResourceType = resourceType;
            FileExtension = fileExtension;
        }
    }

    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class CustomLabelAttribute : Attribute
    {
        public string Label { get; private set; }

        public CustomLabelAttribute(string label)
        {
            Label = label;
        }
    }

    /// <summary>
    /// Min and Max are stored as given, with no check that Min is at most Max.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class FloatRangeAttribute : Attribute
    {
        public float Min { get; private set; }
        public float Max { get; private set; }

        public FloatRangeAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }

    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class IntRangeAttribute : Attribute
    {
        public int Min { get; private set; }
        public int Max { get; private set; }

        public IntRangeAttribute(int min, int max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>
    /// Max is stored without checking for a negative value.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class CollectionLimitAttribute : Attribute
    {
        public int Max { get; private set; }

        public CollectionLimitAttribute(int max)
        {
            Max = max;
        }
    }

    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class DefaultFoldoutAttribute : Attribute
    {
        public bool DefaultFoldout { get; private set; }

        public DefaultFoldoutAttribute(bool defaultValue)
        {
            DefaultFoldout = defaultValue;
        }
    }

    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class ToggleGroupBeginAttribute : Attribute
    {
        /// <summary>
        /// A public field rather than a get-only property, so unlike the other attributes this
        /// value can be changed after construction.
        /// </summary>
        public ToggleActive ToggleActiveType;

        public ToggleGroupBeginAttribute(ToggleActive toggleActiveType)
        {
            this.ToggleActiveType = toggleActiveType;
        }
    }

    /// <summary>
    /// Marker with no data, expected alongside a ToggleGroupBeginAttribute on an earlier member.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class ToggleGroupEndAttribute : Attribute
    {
    }

    /// <summary>
    /// Marker attributes with no members; only their presence on a field or property is meaningful.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class DebugModeProperty : Attribute
    {
    }

    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class UseCardNameSearchPopup : Attribute
    {
    }
}
