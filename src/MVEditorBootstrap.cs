/*
 * Overrides module initialization only to defer entirely to the base bootstrap.
 */
using UnityEngine;

public class MVEditorBootstrap : MVBootstrap
{
    public override void InitializeModule()
    {
        base.InitializeModule();
    }
}
