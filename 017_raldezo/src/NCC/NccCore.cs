/*
 * Adapts a ClientRaw so it can be used through the cgmserver invoker, login-info and configuration
 * interfaces it implements. Identity and connection values are read from Inner or Inner.Core on
 * every access. HTTP request settings (method, content type, Accept, timeout, headers,
 * authorization) are kept on this object and default to JSON sent by POST.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using valvivex.lib;
using valvivex.lib.cgmserver;
using valvivex.lib.cgmserver.post;
using valvivex.lib.service;
using Newtonsoft.Json.Linq;

namespace raldezo.NCC
{
	[ComVisible(false)]
	[Guid("7DFDEF87-0497-4D46-B277-6E0475ACA49A")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	internal class NccCore
		: ICgmserverInvokerCore3,
		ICgmserverInvokerCore2,
		ICgmserverInvokerCore,
		ILoginInfo,
		ILoginInfoGlobal,
		IGlobalApplicationConfiguration,
		ICgmserverInvokerExtendedCore1,
		ICgmserverInvokerExtendedCore2,
		ICgmserverInvokerExtendedCore3,
		ICgmserverInvokerExtendedCore4,
		IDisposable
	{
		public ClientRaw Inner { get; private set; }

		public string HttpMethod { get; set; } = WebRequestMethods.Http.Post;

		public string ContentType { get; set; } = "application/json; charset=utf-8";

		/// <summary>
		/// Created once and returned by reference from Headers, so callers add or change request
		/// headers by mutating this dictionary.
		/// </summary>
		private IDictionary<string, string> _headers { get; } = new Dictionary<string, string>();

		public string ResponseAccept { get; set; } = "application/json";
		
		public int Timeout { get; set; } = 30000;



		public NccCore(ClientRaw com)
		{
			Inner = com;
		}

		/// <summary>
		/// Only drops the reference to the ClientRaw. Every property that reads through Inner
		/// dereferences it, so none of them may be used after Dispose.
		/// </summary>
		public void Dispose()
		{
			Inner = null;
		}



		public string AisAuthUserId { get { return Inner.Core.AisAuthUserId; } }

		public Guid AisDbId { get { return Inner.Core.AisDbId; } }

		public int AisUserId { get { return Inner.Core.AisUserId; } }

		public string ClientId { get { return Inner.Core.ClientId; } }

		/// <summary>
		/// Always an empty string; not taken from Inner.
		/// </summary>
		public string ClientVer { get { return "";} }

		/// <summary>
		/// Unlike the other pass-through values, the computer name goes through
		/// Tools.WithoutDiacritics before it is returned.
		/// </summary>
		public string CompName { get { return Tools.WithoutDiacritics(Inner.Core.CompName); } }

		public string G2ExtendedInfo { get { return Inner.Core.G2ExtendedInfo; } }

		public string ServerName { get { return Inner.ServerName; } }

		public string ServerPort { get { return Inner.ServerPort; } }

		public string AisType { get { return Inner.Core.AisType; } }

		public string AisUrl
		{
			get
			{
				return Inner.Core.AisUrl;
			}
		}
		public string ValvivexServerUrl
		{
			get
			{
				return Inner.ValvivexServerUrl;
			}
		}


		public IDictionary<string, string> Headers { get { return _headers; } }

		public string WebExceptionResponseBody
		{
			get
			{
				return bodyResponse;
			}
			set
			{
				bodyResponse = value;
			}
		}
		string bodyResponse;

		#region auth

		public string BaseAuthorization { get; set; }

		#endregion

	}
}
