/*
 * Declares the seven events of IHttpClientSenderEvents as field-like events; the class holds no
 * code that raises them, so handlers run only if other code invokes these events.
 */
using System;
using valvivex.HttpServiceEvents;
using valvivex.HttpServiceTools;
using Galnobex.Tools.Commons.HttpService.Interfaces;

namespace Galnobex.Tools.Commons.HttpService
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Eventer : IHttpClientSenderEvents
	{
		public event EventHandler<HttpClientCancelEvent> OnCancel;
		public event EventHandler<EventArgs> OnError;
		public event EventHandler<EventArgs> OnSuccess;
		public event EventHandler<EventArgs> OnFailed;

		public event EventHandler<HttpClientRequestEvent> OnBeforeSend;
		public event EventHandler<HttpClientResponseEvent> OnAfterSend;
		public event EventHandler<ValidateRemoteCertificate> OnValidateRemoteCertificate;

		/// <summary>
		/// The constructor has no body; each event starts with no subscribers.
		/// </summary>
		public Eventer()
		{ }
	}
}
