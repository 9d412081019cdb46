using ProtoBuf;

namespace TorneVik.Common
{
	/// <summary>
	/// Data uses tag 101, clear of the base Response's tags 1 to 3, as the shipped serializers write it.
	/// </summary>
	[ProtoContract]
	public class Response<T> : Response
	{
		public Response()
		{
		}
		
		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		/// <value>The data.</value>
		[ProtoMember(101)]
		public T Data
		{
			get;
			set;
		}
		
		/// <summary>
		/// Converting a failed response yields its Data, which is usually the default value, so
		/// check IsSuccess first.
		/// </summary>
		public static implicit operator T(Response<T> instance)
        {
             return instance.Data;
        }

        public static implicit operator Response<T>(T instance)
        { 
            return Response.Success(instance);
        }

		public static implicit operator Response<T>(Error e)
        {
             return Response.Failure<T>(e);
        }

		public Response ToResponse()
		{
			// Decides by whether Error is set, not by IsSuccess, so a failure without an error
			// becomes a success.
			return this.Error != null ? Response.Failure(this.Error) : Response.Success();
		}
		
		public override string ToString()
		{
			return string.Format("[Response Error={0} Data={1}]",this.Error,this.Data);
		}
	}
}
