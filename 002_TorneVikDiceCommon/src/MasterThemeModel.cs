/*
 * Three background colours for a master's theme. They are stored as strings with no format checks.
 */
namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    public class MasterThemeModel
    {
        [ProtoBuf.ProtoMember(1)]
        public string BackgroundTopColor { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public string BackgroundBottomColor { get; set; }

        [ProtoBuf.ProtoMember(3)]
        public string BackgroundStrokeColor { get; set; }
    }
}
