/*
 * Lists the events of an HTTP request sender: cancel, error, success, failure, before-send,
 * after-send and remote certificate validation.
 */
using valvivex.HttpServiceEvents;
using valvivex.HttpServiceTools;

using System;

namespace Galnobex.Tools.Commons.HttpService.Interfaces
{
	/// <summary>
	/// Internal, so only this assembly sees it, though the public Eventer implements it.
	/// </summary>
	internal interface IHttpClientSenderEvents
	{
		event EventHandler<HttpClientCancelEvent> OnCancel;
		event EventHandler<EventArgs> OnError;
		event EventHandler<EventArgs> OnSuccess;
		event EventHandler<EventArgs> OnFailed;
		event EventHandler<HttpClientRequestEvent> OnBeforeSend;
		event EventHandler<HttpClientResponseEvent> OnAfterSend;
		event EventHandler<ValidateRemoteCertificate> OnValidateRemoteCertificate;
	}
}
