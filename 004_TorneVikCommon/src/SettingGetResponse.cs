/*
 * Returns settings as a string-to-string map plus an optional HelpShiftUserMetadata block, as
 * protobuf-net fields 1 and 2.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtobufGenericType(typeof(Response<>))]
    [ProtoContract]
    public class SettingGetResponse
    {
        /// <summary>
        /// Settings starts empty so it is never null on a fresh object, while HelpShiftMetadata
        /// stays null until set; once created, that object's own constructor gives it empty tags
        /// and metadata.
        /// </summary>
        public SettingGetResponse()
        {
            Settings = new Dictionary<string, string>();
        }

        private Dictionary<string, string> _settings;

        [ProtoMember(1)]
        public Dictionary<string, string> Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
            }
        }

        private HelpShiftUserMetadata _helpShiftMetadata;

        [ProtoMember(2)]
        public HelpShiftUserMetadata HelpShiftMetadata
        {
            get
            {
                return _helpShiftMetadata;
            }
            set
            {
                _helpShiftMetadata = value;
            }
        }
    }
}
