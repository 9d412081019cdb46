using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// Values 0-5 are the ones the serializers write; the later ones follow in the order the client
    /// names them.
    /// </summary>
    [JsonNumeric]
    [ProtoContract]
    public enum TournamentType
    {
        [ProtoEnum]
        Free = 0,
        [ProtoEnum]
        Metered = 1,
        [ProtoEnum]
        Consolation = 2,
        [ProtoEnum]
        Challenge = 3,
        [ProtoEnum]
        Seasonal = 4,
        [ProtoEnum]
        Rematch = 5,
        [ProtoEnum]
        Daily = 6,
        [ProtoEnum]
        Weekly = 7,
        [ProtoEnum]
        Monthly = 8,
        [ProtoEnum]
        Featured = 9,
        [ProtoEnum]
        Premium = 10
    }
}
