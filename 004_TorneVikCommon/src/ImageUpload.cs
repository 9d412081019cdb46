/*
 * Carries an image as a raw byte array in protobuf-net field 1 of a Request-derived message.
 */
using System.ComponentModel.DataAnnotations;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class ImageUpload : Request
    {
        private byte[] _imageStream;

        [ProtoMember(1)]
        public byte[] ImageStream
        {
            get { return this._imageStream; }
            set { this._imageStream = value; }
        }
    }
}
