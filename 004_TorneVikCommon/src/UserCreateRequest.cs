/*
 * Extends the login request with a name, a display name and an auto-name flag for account
 * creation. Guest status is derived from the inherited credentials.
 */
using System.ComponentModel.DataAnnotations;
using ProtoBuf;
using System.Diagnostics.CodeAnalysis;


namespace TorneVik.Common {
[ProtoContract]
public class UserCreateRequest : UserLoginRequest
{
	public UserCreateRequest() {}

	[ProtoMember(1)]
	public string Name {get; set;}

	[ProtoMember(2)]
	public string DisplayName {get; set;}

	[ProtoMember(3)]
	public bool AutoGenerateName {get; set;}

	/// <summary>
	/// True only when Email is empty and none of the Facebook, Google, Amazon, Game Center or
	/// Google Play Games checks hold; the Password value plays no part.
	/// </summary>
	public bool IsGuest {
		get { return string.IsNullOrEmpty (Email) && !IsFacebook && !IsGoogle && !IsAmazon && !IsGameCenter && !IsGooglePlayGame; }
	}

	public override string ToString ()
	{
		// Note that the password and token are masked in this string.
		return string.Format ("[UserCreateRequest Name={0} DisplayName={1} AutoGenerateName={2} Email={3} Password={4} SsoToken={5} SsoType={6} GameCenterAuthRequest={7}]", Name, DisplayName, AutoGenerateName, Email, string.IsNullOrEmpty (Password) ? "" : "***", string.IsNullOrEmpty (SsoToken) ? "" : "***", SsoType, GameCenterAuthRequest);
	}
}

} // namespace
