/*
 * Attaches to a field, possibly several times, with the name of another field and a bool value,
 * and only stores that pair.
 */
using UnityEngine;

namespace Utils
{
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    public sealed class ShowIfAttribute : PropertyAttribute
    {
        public readonly string fieldName;
        public readonly bool value;

        public ShowIfAttribute(string fieldName, bool value)
        {
            this.fieldName = fieldName;
            this.value = value;
        }
    }
}
