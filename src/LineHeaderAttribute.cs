using System;
using UnityEngine;

/// <summary>
/// AllowMultiple lets several headers stack on one field.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public class LineHeaderAttribute : PropertyAttribute
{
    public readonly string Header;
    public readonly bool Upper;
    public readonly string TextColor;
    public readonly string LineColor;

    /// <summary>
    /// Colors are HTML color strings; null keeps the inspector's default colors.
    /// </summary>
    public LineHeaderAttribute(string header, bool upper = true, string textColor = null, string lineColor = null)
    {
        Header = header;
        Upper = upper;
        TextColor = textColor;
        LineColor = lineColor;
    }
}
