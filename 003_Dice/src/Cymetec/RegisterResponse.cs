namespace Cymetec
{
    /// <summary>
    /// Body of a successful device registration with the analytics collector.
    /// </summary>
    public class RegisterResponse
    {
        public string DeviceToken { get; set; }
    }
}
