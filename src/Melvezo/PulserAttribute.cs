/*
 * Marker attribute for fields and properties; it holds no data.
 */
using System;
using JetBrains.Annotations;

namespace Melvezo
{
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public			class			PulserAttribute			: Attribute
{
}
}
