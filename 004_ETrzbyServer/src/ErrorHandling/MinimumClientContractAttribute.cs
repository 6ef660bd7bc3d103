/*
 * Enforces a minimum client contract version, read from an HTTP request header, for individual WCF
 * operations. When the attribute is on an operation, ApplyDispatchBehavior registers a message
 * inspector tied to that operation's request action. The inspector ignores messages with other
 * actions. For its own action it reads the version through GetClientContractVersion and throws a
 * UserException if the version is below the minimum.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using VALVIVEX.Tools.Exceptions;

namespace ETrzbyServer.ErrorHandling
{
    /// <summary>
    /// Rejects a WCF operation when the calling client does not disclose a
    /// client-contract version of at least <see cref="_minimumVersion"/> via
    /// the HTTP header named by <see cref="HEADER_NAME"/>.
    /// </summary>
    [System.AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    internal sealed class MinimumClientContractAttribute : Attribute, IOperationBehavior
    {
        internal const string HEADER_NAME = "X-VALVIVEX-ETRZBY-CONTRACT-VERSION";

        private readonly int _minimumVersion;

        public MinimumClientContractAttribute(int minimumVersion)
        {
            // Requiring at least 1 means the fallback version 0, used when the header is absent or
            // invalid, can never satisfy the check.
            if (minimumVersion < 1)
                throw new ArgumentOutOfRangeException(
                    "minimumVersion",
                    "must be > 0");

            _minimumVersion = minimumVersion;
        }

        public void AddBindingParameters(
            OperationDescription operationDescription,
            BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(
            OperationDescription operationDescription,
            ClientOperation clientOperation)
        {
        }

        public void ApplyDispatchBehavior(
            OperationDescription operationDescription,
            DispatchOperation dispatchOperation)
        {
            if (operationDescription.Messages.Count < 1)
                throw new InvalidOperationException(
                    "The operation does not define a request message.");

            // Messages[0] is taken as the request message, and its action is what the inspector
            // later matches against.
            string action = operationDescription.Messages[0].Action;

            // The inspector goes into the endpoint-wide dispatch runtime, so it sees every
            // operation's messages; that is why it carries the action to filter on.
            dispatchOperation.Parent.MessageInspectors.Add(
                new MinimumClientContractMessageInspector(action, _minimumVersion));
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        internal static int GetClientContractVersion(Message request)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            object httpRequestMessage;

            if (!request.Properties.TryGetValue(
                    HttpRequestMessageProperty.Name,
                    out httpRequestMessage))
                return 0;

            var httpRequest = httpRequestMessage as HttpRequestMessageProperty;
            if (httpRequest == null)
                return 0;

            int value;
            // NumberStyles.None accepts digits only, so "+3", " 3", a null header or a value
            // beyond int.MaxValue all fail and fall back to 0.
            if (!int.TryParse(
                    httpRequest.Headers[HEADER_NAME],
                    style: NumberStyles.None,
                    provider: CultureInfo.InvariantCulture,
                    result: out value))
                return 0;

            return value;
        }

        private sealed class MinimumClientContractMessageInspector
            : IDispatchMessageInspector
        {
            private readonly string _action;
            private readonly int _minimumVersion;

            public MinimumClientContractMessageInspector(
                string action,
                int minimumVersion)
            {
                _action = action;
                _minimumVersion = minimumVersion;
            }

            public object AfterReceiveRequest(
                ref Message request,
                IClientChannel channel,
                InstanceContext instanceContext)
            {
                // Ordinal comparison means the action must match exactly, including case; other
                // operations pass through unchecked.
                if (!string.Equals(
                        request.Headers.Action,
                        _action,
                        System.StringComparison.Ordinal))
                    return null;

                // With a minimum of 3, a header of "2" or no header at all throws, while "3" or
                // higher lets the call proceed.
                if (GetClientContractVersion(request) < _minimumVersion)
                    throw new UserException(
                        Properties.Resources.CLIENT_CONTRACT_VERSION_TOO_OLD);

                return null;
            }

            public void BeforeSendReply(
                ref Message reply,
                object correlationState)
            {
            }
        }
    }
}
