using System;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using ETrzbyServer.Properties;
using VALVIVEX.Tools.Exceptions;

namespace ETrzbyServer.ErrorHandling
{
    /// <summary>
    /// Turns the exceptions of a web method into SOAP faults. A <see cref="UserException"/> keeps its message as
    /// the fault reason and its help parameter as the fault code ("UserException" when it has none), so that the
    /// client can show it; any other exception becomes an "InternalServiceFault" whose reason tells the exception
    /// and its inner exceptions (<see cref="Resources.SFxExceptionDetailFormat"/>).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    internal sealed class ETrzbyWebExceptionHandlingBehaviorAttribute : Attribute, IOperationBehavior
    {
        internal const string USER_EXCEPTION_CODE = "UserException";
        internal const string INTERNAL_FAULT_CODE = "InternalServiceFault";

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            var channelDispatcher = dispatchOperation.Parent.ChannelDispatcher;
            if (channelDispatcher != null && !channelDispatcher.ErrorHandlers.OfType<ErrorHandler>().Any())
                channelDispatcher.ErrorHandlers.Add(new ErrorHandler());
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        /// <summary>
        /// Gives the fault that is sent for the exception.
        /// </summary>
        internal static FaultException CreateFault(Exception error)
        {
            var userException = error as UserException;
            if (userException != null)
            {
                return new FaultException(new FaultReason(userException.Message),
                    new FaultCode(string.IsNullOrWhiteSpace(userException.HelpParam) ? USER_EXCEPTION_CODE : userException.HelpParam, ETrzbyWebService.NAMESPACE));
            }

            return new FaultException(new FaultReason(FormatExceptionDetail(error)),
                new FaultCode(INTERNAL_FAULT_CODE, ETrzbyWebService.NAMESPACE));
        }

        internal static string FormatExceptionDetail(Exception error)
        {
            string inner = string.Empty;
            if (error.InnerException != null)
                inner = FormatExceptionDetail(error.InnerException) + Environment.NewLine + Resources.SFxExceptionDetailEndOfInner;

            return string.Format(CultureInfo.CurrentCulture, Resources.SFxExceptionDetailFormat,
                DateTime.Now,
                error.GetType().FullName,
                error.Message,
                error.StackTrace,
                inner);
        }

        private sealed class ErrorHandler : IErrorHandler
        {
            public bool HandleError(Exception error)
            {
                if (!(error is UserException) && !(error is FaultException))
                {
                    try
                    {
                        EventLogger.LogException(error);
                    }
                    catch (Exception)
                    {
                        // the log must not hide the fault
                    }
                }
                return true;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                if (error is FaultException)
                    return;

                var faultException = CreateFault(error);
                fault = Message.CreateMessage(version, faultException.CreateMessageFault(), faultException.Action);
            }
        }
    }
}
