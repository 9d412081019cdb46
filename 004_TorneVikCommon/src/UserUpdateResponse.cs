/*
 * Response to a user update, holding one InventoryAdjustmentDto as protobuf-net field 1, exposed
 * as FacebookConnectInventives.
 */
using ProtoBuf;
using System.Diagnostics;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class UserUpdateResponse
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        InventoryAdjustmentDto _inv;

        [ProtoMember(1)]
        public InventoryAdjustmentDto FacebookConnectInventives
        {
            get { return this._inv; }
            set { this._inv = value; }
        }
    }
}
