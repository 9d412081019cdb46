/*
 * Bundles a set of tags and a string-to-string map as protobuf-net fields 1 and 2.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class HelpShiftUserMetadata
    {
        /// <summary>
        /// Both collections start empty rather than null, so callers can add to them at once; as a
        /// HashSet, Tags keeps only one copy of a repeated tag.
        /// </summary>
        public HelpShiftUserMetadata()
        {
            Tags = new HashSet<string>();
            Metadata = new Dictionary<string, string>();
        }

        private HashSet<string> _tags;

        [ProtoMember(1)]
        public HashSet<string> Tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
            }
        }

        private Dictionary<string, string> _metadata;

        [ProtoMember(2)]
        public Dictionary<string, string> Metadata
        {
            get
            {
                return _metadata;
            }
            set
            {
                _metadata = value;
            }
        }
    }
}
