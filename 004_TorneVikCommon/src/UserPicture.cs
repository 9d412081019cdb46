/*
 * Holds five picture strings for a user, Small through XXLarge, written by protobuf-net as fields
 * 1 to 5. The class only stores values; no setter checks or converts them.
 */
using ProtoBuf;
using System.Diagnostics;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class UserPicture
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _small;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _medium;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _large;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _xLarge;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _xxLarge;

        /// <summary>
        /// The ProtoMember numbers, not the property names, identify each size on the wire, so
        /// renumbering them breaks reading data written earlier.
        /// </summary>
        [ProtoMember(1)]
        public string Small
        {
            get { return _small; }
            set { _small = value; }
        }

        [ProtoMember(2)]
        public string Medium
        {
            get { return _medium; }
            set { _medium = value; }
        }

        [ProtoMember(3)]
        public string Large
        {
            get { return _large; }
            set { _large = value; }
        }

        [ProtoMember(4)]
        public string XLarge
        {
            get { return _xLarge; }
            set { _xLarge = value; }
        }

        [ProtoMember(5)]
        public string XXLarge
        {
            get { return _xxLarge; }
            set { _xxLarge = value; }
        }
    }
}
