// Stand-in for the Odin Serializer (Sirenix.Serialization): the attribute that marks a member for Odin serialization.
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OdinSerializeAttribute : Attribute
    {
    }
}
