/*
 * Defines a protobuf-serializable response whose payload is a list of raw byte arrays.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using TorneVik.Common;
using ProtoBuf;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common {
[ProtoContract]
public class BatchedResponse : Response<List<byte[]>>
{
}

} // namespace
