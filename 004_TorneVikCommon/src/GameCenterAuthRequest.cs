/*
 * Carries a Game Center identity claim as a protobuf message. It also offers a completeness check,
 * an email-style identifier derived from the player id, and a readable dump of its fields.
 */
using System;
using ProtoBuf;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common {
	[ProtoContract]
	public class GameCenterAuthRequest
	{
		/// <summary>
		/// Setting the Obsolete error flag to true makes any direct call a compile error, while
		/// construction by reflection stays possible.
		/// </summary>
		[Obsolete("For serializer use only", true)]
		public GameCenterAuthRequest ()
		{
		}

		public GameCenterAuthRequest (string publicKeyUrl, string playerId, string playerName
			, string bundleIdentifier
			, string signature, string salt, long timestamp)
		{
			PublicKeyUrl = publicKeyUrl;
			PlayerId = playerId;
			PlayerName = playerName;
			BundleIdentifier = bundleIdentifier;
			Signature = signature;
			Salt = salt;
			Timestamp = timestamp;
		}

		/// <summary>
		/// The ProtoMember numbers fix each field's wire identity, independent of declaration or
		/// constructor order; PlayerName is 7 even though the constructor takes it third.
		/// </summary>
		[ProtoMember (1)]
		public string PublicKeyUrl { get; set;}
		[ProtoMember (2)]
		public string PlayerId { get; set;}
		[ProtoMember (3)]
		public string BundleIdentifier { get; set;}
		[ProtoMember (4)]
		public string Signature { get; set;}
		[ProtoMember (5)]
		public string Salt { get; set;}
		[ProtoMember (6)]
		public long Timestamp { get; set;}
		[ProtoMember (7)]
		public string PlayerName { get; set;}

		/// <summary>
		/// True only when the five strings other than PlayerName are non-empty and Timestamp is
		/// above zero; PlayerName may be null or empty.
		/// </summary>
		public bool IsValid() {
			return !string.IsNullOrEmpty (PublicKeyUrl) && !string.IsNullOrEmpty (PlayerId) &&
				!string.IsNullOrEmpty (BundleIdentifier) && !string.IsNullOrEmpty (Signature) &&
				!string.IsNullOrEmpty (Salt) && (Timestamp > 0);
		}

		/// <summary>
		/// Applies the Sha1 extension to PlayerId and appends a fixed domain suffix, so the same
		/// player id always yields the same identifier.
		/// </summary>
		public string GameCenterEmail() {
			return PlayerId.Sha1 () + "@gc.com";
		}

		public override string ToString ()
		{
			// Prints six fields; PlayerName is not included.
			return string.Format ("pluginKeyUrl: {0}\nplayerId: {1}\nbundleIdentifier: {2}\nsignature: {3}\nsalt: {4}\ntimestamp: {5}", PublicKeyUrl, PlayerId, BundleIdentifier, Signature, Salt, Timestamp);
		}
	}
}
