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
}
