// Stands in for Odin Inspector's attributes (Sirenix.OdinInspector): editor markings that keep what they are given and do nothing in a player.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Declares Odin-style inspector attribute types that mostly just keep their constructor
    /// arguments in public fields for reflection to read; group attributes share one base that
    /// stores the full group path and takes the part after its last slash as the group name, and
    /// parameterless group constructors fill in fixed default group IDs.
    /// </summary>
    public enum ButtonSizes { Small = 0, Medium = 22, Large = 31, Gigantic = 62 }
    public enum TitleAlignments { Left, Centered, Right, Split }
    public enum InfoMessageType { None, Info, Warning, Error }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public abstract class PropertyGroupAttribute : Attribute
    {
        public string GroupID;
        public string GroupName;
        public float Order;
        public string VisibleIf;
        protected PropertyGroupAttribute(string groupId, float order = 0f)
        {
            GroupID = groupId;
            Order = order;
            int slash = groupId == null ? -1 : groupId.LastIndexOf('/');
            GroupName = slash >= 0 ? groupId.Substring(slash + 1) : groupId;
        }
    }

    public class ButtonAttribute : Attribute
    {
        public string Name;
        public int ButtonHeight;
        public ButtonAttribute() { }
        public ButtonAttribute(ButtonSizes size) { ButtonHeight = (int)size; }
        public ButtonAttribute(int buttonSize) { ButtonHeight = buttonSize; }
        public ButtonAttribute(string name) { Name = name; }
        public ButtonAttribute(string name, ButtonSizes buttonSize) { Name = name; ButtonHeight = (int)buttonSize; }
        public ButtonAttribute(string name, int buttonSize) { Name = name; ButtonHeight = buttonSize; }
    }

    public class LabelTextAttribute : Attribute { public string Text; public LabelTextAttribute(string text) { Text = text; } }
    public class LabelWidthAttribute : Attribute { public float Width; public LabelWidthAttribute(float width) { Width = width; } }
    public class ShowInInspectorAttribute : Attribute { }
    public class HideLabelAttribute : Attribute { }
    public class DisplayAsStringAttribute : Attribute { }
    public class DisableInEditorModeAttribute : Attribute { }
    public class DisableInPlayModeAttribute : Attribute { }
    public class ReadOnlyAttribute : Attribute { }
    public class AssetsOnlyAttribute : Attribute { }
    public class DelayedAttribute : Attribute { }
    public class EnumToggleButtonsAttribute : Attribute { }
    public class FolderPathAttribute : Attribute { public bool AbsolutePath; public string ParentFolder; }
    public class TableListAttribute : Attribute { }
    public class IndentAttribute : Attribute { public int IndentLevel; public IndentAttribute(int indentLevel = 1) { IndentLevel = indentLevel; } }
    public class PropertyOrderAttribute : Attribute { public float Order; public PropertyOrderAttribute(float order) { Order = order; } }
    public class ValueDropdownAttribute : Attribute { public string ValuesGetter; public ValueDropdownAttribute(string valuesGetter) { ValuesGetter = valuesGetter; } }
    public class CustomValueDrawerAttribute : Attribute { public string Action; public CustomValueDrawerAttribute(string action) { Action = action; } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class OnInspectorGUIAttribute : Attribute { public string Action; public OnInspectorGUIAttribute(string action) { Action = action; } }
    public class InlineButtonAttribute : Attribute
    {
        public string Action, Label;
        public InlineButtonAttribute(string action, string label = null) { Action = action; Label = label; }
    }
    public class OnValueChangedAttribute : Attribute
    {
        public string Action; public bool IncludeChildren;
        public OnValueChangedAttribute(string action, bool includeChildren = false) { Action = action; IncludeChildren = includeChildren; }
    }
    public class ShowIfAttribute : Attribute
    {
        public string Condition; public object Value; public bool Animate = true;
        public ShowIfAttribute(string condition, bool animate = true) { Condition = condition; Animate = animate; }
        public ShowIfAttribute(string condition, object optionalValue, bool animate = true) { Condition = condition; Value = optionalValue; Animate = animate; }
    }
    public class EnableIfAttribute : Attribute
    {
        public string Condition; public object Value;
        public EnableIfAttribute(string condition) { Condition = condition; }
        public EnableIfAttribute(string condition, object optionalValue) { Condition = condition; Value = optionalValue; }
    }
    public class GUIColorAttribute : Attribute
    {
        public float R, G, B, A;
        public GUIColorAttribute(float r, float g, float b, float a = 1f) { R = r; G = g; B = b; A = a; }
    }
    public class MinMaxSliderAttribute : Attribute
    {
        public float MinValue, MaxValue; public bool ShowFields;
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { MinValue = minValue; MaxValue = maxValue; ShowFields = showFields; }
    }
    public class TitleAttribute : Attribute
    {
        public string Title, Subtitle; public TitleAlignments TitleAlignment; public bool HorizontalLine, Bold;
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true)
        { Title = title; Subtitle = subtitle; TitleAlignment = titleAlignment; HorizontalLine = horizontalLine; Bold = bold; }
    }
    public class InfoBoxAttribute : Attribute
    {
        public string Message; public InfoMessageType InfoMessageType = InfoMessageType.Info; public string VisibleIf;
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info, string visibleIfMemberName = null)
        { Message = message; InfoMessageType = infoMessageType; VisibleIf = visibleIfMemberName; }
    }
    public class ListDrawerSettingsAttribute : Attribute
    {
        public bool HideAddButton, HideRemoveButton, DraggableItems = true, Expanded, ShowIndexLabels, IsReadOnly, ShowPaging;
        public int NumberOfItemsPerPage;
        public string OnBeginListElementGUI, OnEndListElementGUI, OnTitleBarGUI, CustomAddFunction, ListElementLabelName;
    }

    public class HorizontalGroupAttribute : PropertyGroupAttribute
    {
        public float Width; public int MarginLeft, MarginRight;
        public HorizontalGroupAttribute(string group, float width = 0f, int marginLeft = 0, int marginRight = 0, float order = 0f) : base(group, order)
        { Width = width; MarginLeft = marginLeft; MarginRight = marginRight; }
        public HorizontalGroupAttribute(float width = 0f, int marginLeft = 0, int marginRight = 0, float order = 0f) : this("_DefaultHorizontalGroup", width, marginLeft, marginRight, order) { }
    }
    public class VerticalGroupAttribute : PropertyGroupAttribute
    {
        public VerticalGroupAttribute(string groupId, float order = 0f) : base(groupId, order) { }
        public VerticalGroupAttribute(float order = 0f) : this("_DefaultVerticalGroup", order) { }
    }
    public class FoldoutGroupAttribute : PropertyGroupAttribute
    {
        public bool Expanded;
        public FoldoutGroupAttribute(string groupName, float order = 0f) : base(groupName, order) { }
        public FoldoutGroupAttribute(string groupName, bool expanded, float order = 0f) : base(groupName, order) { Expanded = expanded; }
    }
    public class BoxGroupAttribute : PropertyGroupAttribute
    {
        public bool ShowLabel = true, CenterLabel;
        public BoxGroupAttribute(string group, bool showLabel = true, bool centerLabel = false, float order = 0f) : base(group, order) { ShowLabel = showLabel; CenterLabel = centerLabel; }
        public BoxGroupAttribute() : this("_DefaultBoxGroup", false) { }
    }
    public class TitleGroupAttribute : PropertyGroupAttribute
    {
        public string Subtitle;
        /// <summary>
        /// The alignment, horizontal-line, bold-title and indent arguments are dropped in this
        /// stub, whereas Odin's TitleGroupAttribute keeps them in fields of its own; only the
        /// subtitle is stored.
        /// </summary>
        public TitleGroupAttribute(string title, string subtitle = null, TitleAlignments alignment = TitleAlignments.Left, bool horizontalLine = true, bool boldTitle = true, bool indent = false, float order = 0f) : base(title, order)
        { Subtitle = subtitle; }
    }
    public class TabGroupAttribute : PropertyGroupAttribute
    {
        public string TabName;
        public TabGroupAttribute(string tab, bool useFixedHeight = false, float order = 0f) : this("_DefaultTabGroup", tab, useFixedHeight, order) { }
        /// <summary>
        /// useFixedHeight is ignored in this stub, unlike Odin's TabGroupAttribute, which stores it
        /// in a UseFixedHeight field.
        /// </summary>
        public TabGroupAttribute(string group, string tab, bool useFixedHeight = false, float order = 0f) : base(group, order) { TabName = tab; }
    }
    public class ButtonGroupAttribute : PropertyGroupAttribute
    {
        public ButtonGroupAttribute(string group = "_DefaultGroup", float order = 0f) : base(group, order) { }
    }
}
