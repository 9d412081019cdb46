namespace Cymetec
{
    /// <summary>
    /// The analytics service that AnalyticsService.Instantiate adds; it stores pending batches
    /// with the Android repository.
    /// </summary>
    public class AnalyticsServiceAndroid : AnalyticsService
    {
        protected override void CreateBatchRepository()
        {
            batchRepository = new AndroidEventBatchRepository();
        }
    }
}
