/*
 * Holds login credentials as a protobuf message: an email with a password, a single-sign-on token
 * with its provider type, or a Game Center proof. Flags classify which path a request uses, and
 * IsValid adds errors on top of the base validation.
 */
using System.ComponentModel.DataAnnotations;
using ProtoBuf;
using System.Diagnostics.CodeAnalysis;


namespace TorneVik.Common {
[ProtoContract]
public class UserLoginRequest : Request
{
	public UserLoginRequest() {}

	[ProtoMember(1)]
	public string Email {get; set;}

	[ProtoMember(2)]
	public string Password {get; set;}

	[ProtoMember(3)]
	public string SsoToken { get; set; }

	[ProtoMember(4)]
	public SsoType? SsoType { get; set; }

	[ProtoMember(5)]
	public GameCenterAuthRequest GameCenterAuthRequest { get; set; }

	public bool IsFacebook {
		get { return SsoType == TorneVik.Common.SsoType.Facebook && SsoType != null; }
	}

	public bool IsGameCenter {
		get { return GameCenterAuthRequest != null; }
	}

	public bool IsGoogle {
		// Both the Google and the GoogleNew types count as Google.
		get { return (SsoType == TorneVik.Common.SsoType.Google && SsoType != null) || (SsoType == TorneVik.Common.SsoType.GoogleNew && SsoType != null); }
	}

	public bool IsAmazon {
		get { return SsoType == TorneVik.Common.SsoType.Amazon && SsoType != null; }
	}

	public bool IsEmail {
		get { return !string.IsNullOrEmpty (Email); }
	}

	public bool IsGooglePlayGame {
		get { return SsoType == TorneVik.Common.SsoType.GooglePlayGame && SsoType != null; }
    }

	public override ValidationResult IsValid ()
	{
		// Errors are appended to the base result, so several can accumulate in one call.
		ValidationResult result = base.IsValid ();

		// An empty Email skips the format check.
		if (!string.IsNullOrEmpty (Email) && !Email.IsValidEmailAddress ()) {
			result.AddError (Errors.Users.InvalidEmailAddress);
		}

		// A provider type without a token is rejected, but a token without a type is not flagged.
		if (SsoType.HasValue && string.IsNullOrEmpty (SsoToken))
			result.AddError (Errors.Sessions.SsoTokenInvalid);

		// The nested proof must pass its own completeness check.
		if (GameCenterAuthRequest != null && !GameCenterAuthRequest.IsValid ())
			result.AddError (Errors.Users.InvalidGameCenterIdentity);

		return result;
	}
}

} // namespace
