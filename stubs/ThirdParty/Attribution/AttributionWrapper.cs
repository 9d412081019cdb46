// Stand-in for the platform SDK's install-attribution wrapper (global AttributionWrapper), which hands
// installs, logins, purchases and profile data to the attribution services. There is no attribution
// service here: nothing is sent.
using System;

public class AttributionWrapper
{
    private static readonly AttributionWrapper _instance = new AttributionWrapper();

    private AttributionWrapper()
    {
    }

    public static AttributionWrapper Instance
    {
        get { return _instance; }
    }

    public bool TrackIapWithAdjust { get; set; }

    public bool TrackIapWithMat { get; set; }

    /// <param name="attributionConfig">The platform SDK's attribution settings.</param>
    /// <param name="combinedUserIdDeviceToken">The platform SDK's setting of that name.</param>
    public void Initialize(object attributionConfig, object combinedUserIdDeviceToken)
    {
    }

    public void SetTitanDeviceToken(string deviceToken)
    {
    }

    public void SetAppVersion(string version)
    {
    }

    public void SetAge(int age)
    {
    }

    public void SetGender(Enum gender)
    {
    }

    public void SetUserId(string userId)
    {
    }

    public void SetUserName(string userName)
    {
    }

    public void SetUserEmail(string email)
    {
    }

    public void SetFacebookId(string facebookId)
    {
    }

    public void TrackLogin(string loginType)
    {
    }

    public void TrackNewAccountCreated()
    {
    }

    public void TrackTutorialComplete()
    {
    }

    public void TrackLevelUp(string previousLevel, string level)
    {
    }

    public void TrackIap(string currency, string storeSku, int amount, string currencyType)
    {
    }

    public void TrackLocation(double latitude, double longitude, double altitude)
    {
    }

    public void TrackSentFacebookInvite()
    {
    }

    public void TrackSentSmsInvite()
    {
    }
}
