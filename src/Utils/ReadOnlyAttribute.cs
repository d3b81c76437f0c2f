/*
 * Empty marker attribute that can be applied to fields only, more than once.
 */
using UnityEngine;

namespace Utils
{
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    public sealed class ReadOnlyAttribute : PropertyAttribute
    {

    }
}
