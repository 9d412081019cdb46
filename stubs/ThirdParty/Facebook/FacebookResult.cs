// Stand-in for the Facebook SDK's result interfaces (Facebook.Unity.IResult and the per-call results the
// game reads) and one plain result object that carries a cancel or an error.
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }

        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        IEnumerable<string> To { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    internal sealed class FacebookResult : ILoginResult, IAppLinkResult, IAppRequestResult, IGraphResult, IPayResult
    {
        internal FacebookResult(string error, bool cancelled)
        {
            Error = error;
            Cancelled = cancelled;
            ResultDictionary = new Dictionary<string, object>();
            To = Enumerable.Empty<string>();
        }

        public string Error { get; private set; }

        public bool Cancelled { get; private set; }

        /// <summary>
        /// RawResult is never set, so it stays null here, and so do Url and RequestID; in the
        /// Facebook SDK, RawResult holds the call's raw response text.
        /// </summary>
        public string RawResult { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public string Url { get; private set; }

        public string RequestID { get; private set; }

        public IEnumerable<string> To { get; private set; }
    }
}
