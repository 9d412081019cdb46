/*
 * Protocol Buffers request carrying storefront variable values as string-to-string pairs.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class StorefrontVariablesRequest : Request
    {
        [ProtoMember(1)]
        public Dictionary<string, string> StorefrontVariableValues { get; set; }
    }
}
