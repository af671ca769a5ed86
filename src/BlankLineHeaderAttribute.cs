/*
 * Declares an empty marker attribute that may be applied several times to one field.
 */
using UnityEngine;
using UnityEngine.UI;
[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
public class BlankLineHeaderAttribute : PropertyAttribute
{
}
