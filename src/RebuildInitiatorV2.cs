/*
 * An empty class declaration that holds no state and no behavior.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class RebuildInitiatorV2
{
}
