/*
 * Holds an HTTP response code and body; both stay null until set.
 */
using System.Runtime.InteropServices;

namespace Galnobex.Tools.logger
{
	[ComVisible(false)]
	public class ResponseData
	{
		public int? ResponseCode { get; set; } = null;

		public string ResponseBody { get; set; } = null;
	}
}
