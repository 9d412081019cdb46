using System;

namespace TorneVik.Common
{
    /// <summary>
    /// Use this attribute in conjuncation with [ProtoContract] for classes to apply protobuf-net's generic type resolution for proto serialization.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class ProtobufGenericTypeAttribute : Attribute
    {
        /// <summary>
        /// AllowMultiple lets one class carry several of these, one per generic type.
        /// </summary>
        public ProtobufGenericTypeAttribute(Type type)
        {
            GenericBaseType = type;
        }

        public Type GenericBaseType { get; set; }
    }

}
