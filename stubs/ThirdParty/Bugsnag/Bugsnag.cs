// Stand-in for the Bugsnag error-reporting SDK's static entry point (global namespace). There is no
// reporting service here: nothing is sent.
public static class Bugsnag
{
    public static void LeaveBreadcrumb(string message)
    {
    }

    public static void SetUser(string id, string name, string email)
    {
    }
}
