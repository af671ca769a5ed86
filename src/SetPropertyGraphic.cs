/*
 * Lets scripts override float and color material properties on a UI graphic. The setters record
 * values and raise a flag, Update turns that flag into a single material-dirty mark, and the UI
 * then calls GetModifiedMaterial, which applies every recorded override to a cached copy of the
 * base material.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using System.Runtime.CompilerServices;

[RequireComponent(typeof(Graphic))]
[ExecuteInEditMode]
public partial class SetPropertyGraphic : MonoBehaviour, IMaterialModifier
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	void Update()
	{
	  // Several setter calls in one frame lead to only one dirty mark.
	  if (needsToSetMaterialDirty && targetGraphic != null)
    {
      targetGraphic.SetMaterialDirty();
      needsToSetMaterialDirty = false;
    }
	}

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void SetFloat(string propertyName, float value)
  {
    if (targetGraphic == null)
      targetGraphic = GetComponent<Graphic>();

    // A float only triggers a rebuild when it is new or differs from the stored value.
    if (false == propertyFloat.ContainsKey(propertyName))
      needsToSetMaterialDirty = true;

    else if (false == propertyFloat[propertyName].Approximately(value))
      needsToSetMaterialDirty = true;

    propertyFloat.AddOrUpdate(propertyName, value); ;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void SetColor(string propertyName, Color value)
  {
    if (targetGraphic == null)
      targetGraphic = GetComponent<Graphic>();

    // Unlike SetFloat, a color always flags a rebuild, even if it is unchanged.
    needsToSetMaterialDirty = true;

    propertyColor.AddOrUpdate(propertyName, value);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public Material GetModifiedMaterial(Material baseMaterial)
  {
    // The copy is created once and reused on later calls.
    if (modifiedMaterial == null)
      modifiedMaterial = new Material(baseMaterial);

    // Base properties are copied again on each call, so the overrides always sit on top of the
    // current base values.
    modifiedMaterial.CopyPropertiesFromMaterial(baseMaterial);

    foreach(var pair in propertyFloat)
      modifiedMaterial.SetFloat(pair.Key, pair.Value);

    foreach (var pair in propertyColor)
      modifiedMaterial.SetColor(pair.Key, pair.Value);

    return modifiedMaterial;
  }
}
