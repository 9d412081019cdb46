using System.Net;
using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// Failure carried by a Response. ErrorCode identifies the failure (see Errors); StatusCode
    /// is the HTTP status the server answered with.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(FacebookError))]
    public class Error
    {
        public Error() { }

        public Error(int errorCode, string message)
        {
            ErrorCode = errorCode;
            Message = message;
        }

        [ProtoMember(1)] public int ErrorCode { get; set; }
        [ProtoMember(2)] public HttpStatusCode StatusCode { get; set; }
        [ProtoMember(3)] public string Message { get; set; }
        [ProtoMember(4)] public string StackTrace { get; set; }

        public override string ToString()
        {
            return $"[Error ErrorCode={ErrorCode} StatusCode={StatusCode} Message={Message}]";
        }
    }
}
