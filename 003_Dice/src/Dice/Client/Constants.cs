/*
 * Holds the privacy policy and terms of service web addresses as static strings.
 */
namespace Dice.Client
{
	public class Constants
	{
		public static readonly string privacyPolicyURL = "http://cymetec.com/privacy";

		public static readonly string termsOfServiceURL = "http://cymetec.com/tos";
	}
}
