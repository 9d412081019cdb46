namespace Cymetec.Platform
{
    /// <summary>
    /// Messages of the analytics collector.
    /// </summary>
    public class Analytics
    {
        /// <summary>
        /// Body of a failed collector request.
        /// </summary>
        public class Response
        {
            public string ErrorMessage { get; set; }
        }
    }
}
