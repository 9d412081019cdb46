/*
 * Protobuf contracts for opening a session. The request sends a push token and a Facebook access
 * token. The response returns a geolocation, a client update notice, a push-notification incentive
 * and a Pusher key. Only members carrying ProtoMember tags are serialized, so the untagged
 * obsolete response properties are never sent or read.
 */
using System;
using ProtoBuf;

namespace TorneVik.Common
{
	[ProtoContract]
	public class ClientUpdate
	{
		[ProtoMember(1)]
		public bool IsRequired {get;set;}
		[ProtoMember(2)]
		public string UpdateMessage {get;set;}
		[ProtoMember(3)]
		public string UpdateTitle {get;set;}
		[ProtoMember(4)]
		public string UpdateUrl {get;set;}
	}

	[ProtoContract]
	public class GeoLocation
	{
		/// <summary>
		/// Lat and Lng are plain doubles, and this class does no range check on them.
		/// </summary>
		[ProtoMember(1)]
		public double Lat {get;set;}
		[ProtoMember(2)]
		public double Lng {get;set;}
	}

	[ProtoContract]
	public class OpenRequest : Request
	{
		[ProtoMember(1)]
		public string PushToken {get;set;}
		[ProtoMember(2)]
		public string FacebookAccessToken {get;set;}
	}

	[ProtoContract]
	[ProtobufGenericType(typeof(Response<>))]
	public class OpenResponse
	{
		/// <summary>
		/// Tags 1 to 4 fix the wire layout, and changing them breaks messages already written by
		/// the other side.
		/// </summary>
		[ProtoMember(1)]
		public GeoLocation GeoLocation {get;set;}

		[ProtoMember(2)]
		public ClientUpdate ClientUpdate {get;set;}

		[ProtoMember(3)]
		public InventoryAdjustmentDto PushNotificationIncentive {get;set;}
		
		[ProtoMember(4)]
		public string PusherKey { get; set; }
		
		[Obsolete("Old analytic thing not used")]
		public string SessionId { get; set; }
		
		[Obsolete("Use GeoLocation")]
		public DemographicInfo Demographics { get; set; }

		/// <summary>
		/// This will be set when this Facebook-linked user has finally linked to the game.
		/// </summary>
		/// <value>The pubnub channel.</value>
		[Obsolete("Pubnub is only for facebook")]
		public string PubnubChannel { get; set; }

		[Obsolete]
		public DateTime? WhenUserLinkedToGame { get; set; }
	}
}
