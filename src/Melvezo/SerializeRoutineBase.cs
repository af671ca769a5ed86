/*
 * Empty class implementing ITagSerializeRoutine, declaring no members of its own.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public class SerializeRoutineBase : ITagSerializeRoutine
    {
    }
}
