/*
 * Login result that adds a nullable first-login flag and connection incentives to the inherited
 * device user data; it is registered as a Response payload.
 */
using ProtoBuf;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common {
[ProtoContract]
[ProtobufGenericType(typeof(Response<>))]
public class UserLoginResponse : DeviceUserDto
{
	public UserLoginResponse() {}

	[ProtoMember(1)]
	public bool? FirstLoginForGame{get; set;}

	[ProtoMember(2)]
	public InventoryAdjustmentDto FacebookConnectIncentives { get; set; }
}

} // namespace
