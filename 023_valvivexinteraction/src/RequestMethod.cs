using System.ComponentModel;
using System.Runtime.InteropServices;

namespace valvivex.interaction
{
	/// <summary> Možnosti pro komunikaci COM daši eleketronické zprávou </summary>
	[ComVisible(false)]
	[Description("Nabidka dostupnych metod pro komunikaci s G3")]
	public enum RequestMethod
	{
		GET = 0,
		POST,
	}
}
