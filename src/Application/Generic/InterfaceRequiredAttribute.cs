/*
 * An attribute for fields only, carrying an interface Type that is read back through
 * InterfaceType.
 */
using System;

namespace Kingdom.Application.Generic
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InterfaceRequiredAttribute : Attribute
    {
        public InterfaceRequiredAttribute(Type type)
        {
            InterfaceType = type;
        }

        public Type InterfaceType { get; }
    }
}
