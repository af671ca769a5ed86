using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class SetPropertyGraphic
{
  // Overrides applied on top of the graphic's material, by property name.
  private readonly Dictionary<string, float> propertyFloat = new Dictionary<string, float>();
  private readonly Dictionary<string, Color> propertyColor = new Dictionary<string, Color>();
  private Graphic targetGraphic;
  private Material modifiedMaterial;
  private bool needsToSetMaterialDirty;
}
