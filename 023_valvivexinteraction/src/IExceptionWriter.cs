/*
 * Describes an error that carries a numeric code and can render itself as a JObject.
 */
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;

namespace valvivex.interaction
{
	[ComVisible(false)]
	public interface IExceptionWriter
	{
		int ErrorCode { get; }

		JObject ToJson();
	}
}
