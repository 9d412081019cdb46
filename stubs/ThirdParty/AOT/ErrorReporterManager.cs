// Stand-in for the crash and error reporting wrapper the platform SDK keeps in the AOT namespace
// (AOT.ErrorReporterManager). There is no reporting service here: nothing is sent.
using System;

namespace AOT
{
    public class ErrorReporterManager
    {
        /// <param name="config">The platform SDK's configuration.</param>
        public ErrorReporterManager(object config)
        {
        }

        public void SetTitanToken(string token)
        {
        }

        public void Log(string message)
        {
        }

        public void ReportException(Exception exception)
        {
        }

        public void SetCustomData(string category, string attributeName, string attributeValue)
        {
        }

        public void SetUserName(string userName)
        {
        }
    }
}
