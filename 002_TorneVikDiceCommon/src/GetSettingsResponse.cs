/*
 * Response payload with settings: two text fields, an email provider and an integer session
 * threshold.
 */
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class GetSettingsResponse
    {
        [ProtoMember(1)]
        public string TextYourTurn { get; set; }

        [ProtoMember(2)]
        public string EmailProvider { get; set; }

        [ProtoMember(3)]
        public string TextLogin { get; set; }

        [ProtoMember(4)]
        public int ABBrollinboxSessionThreshold { get; set; }

        /// <summary>
        /// Includes only EmailProvider and leaves the other fields out of the text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[SettingsResponse EmailProvider = {0}", EmailProvider);
        }
    }
}
