using System.Runtime.InteropServices;

namespace Galnobex.Tools.logger
{
	/// <summary>
	/// Reprezentuje jeden parametr, na základě, kterého se mohou prezentovat vlastnosti
	/// </summary>
	[ComVisible(false)]
	public class LoggerParams
	{
		public string name { get; set; } = "";
		public object value { get; set; }
		public LoggerParams(string name, object o)
		{
			this.name = name;
			this.value = o;
		}
	}
}
