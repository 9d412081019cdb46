using ProtoBuf;

namespace TorneVik.Common
{
	/// <summary>
	/// Every message coming from the server will either be signaling success or failure.  In the case of success,
	/// the actual data payload will be a subclass of <see cref="Response"/>, that is endpoint-specific.
	/// </summary>
	[ProtoContract]
	public class Response
	{
		/// <summary>
		/// A new response defaults to success, so it must be set to false explicitly to report
		/// failure.
		/// </summary>
		public Response()
		{
			this.IsSuccess = true;
		}
		
		/// <summary>
		/// The error that occurred on the server, if any.
		/// </summary>
		/// <value>The error.</value>
		[ProtoMember(1)]
		public Error Error
		{
			get;
			set;
		}

		[ProtoMember(2)]
		public bool IsSuccess
		{
			get;
			set;
		}

		[ProtoMember(3)]
		public string Trace {
			get;
			set;
		}

		/// <summary>
		/// On success the payload is dropped and Data is null; on failure only the error is carried
		/// across.
		/// </summary>
		public Response<T> Cast<T>() where T : class
		{
			if (IsSuccess) {
				return Success((T)null);
			}
			return Failure<T>(Error);
		}

		public static Response<T> Success<T>(T data)
		{
			// Success leaves Error null and IsSuccess true.
			var error = new Response<T>();
			error.Data = data;
			return error;
		}

		public static Response<T> Failure<T>(Error error)
		{
			var response = new Response<T>();
			response.Error = error;
			response.IsSuccess = false;
			return response;
		}

		/// <summary>
		/// Failure that still carries data, for callers needing partial results with the error.
		/// </summary>
		public static Response<T> Failure<T>(Error error, T data)
		{
			var response = new Response<T>();
			response.Error = error;
			response.Data = data;
			response.IsSuccess = false;
			return response;
		}

		public static Response Failure(Error error)
		{
			var response = new Response();
			response.Error = error;
			response.IsSuccess = false;
			return response;
		}

		public static Response Success()
		{
			return new Response();
		}

		/// <summary>
		/// Lets an Error be returned wherever a Response is expected, producing a failure.
		/// </summary>
		public static implicit operator Response(Error e)
        {
             return Failure(e);
        }
	}
}
