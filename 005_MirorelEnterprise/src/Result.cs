/*
 * Error code plus payload. ToString embeds the payload's own text unquoted, for example
 * {"errcode":0,"message":null}.
 */
namespace Mirorel.Enterprise
{
	public class Result<T>
	{
		public uint ErrorCode { get; set; }
		public T Message { get; set; }

		public override string ToString()
		{
			return "{\"errcode\":" + this.ErrorCode + ",\"message\":" + (this.Message == null ? "null" : this.Message.ToString()) + "}";
		}
    }
}
