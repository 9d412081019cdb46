using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common.Modules
{
    public class LeanPlum
    {
        /// <summary>
        /// The experiment variables and user attributes the client reports.
        /// </summary>
        [ProtoContract]
        public class ClientAttributesRequest
        {
            [ProtoMember(1)] public IDictionary<string, string> Variables { get; set; }
            [ProtoMember(2)] public IDictionary<string, string> UserAttributes { get; set; }
        }
    }
}
