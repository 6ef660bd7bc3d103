using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;

namespace ETrzbyServer.Authentication
{
    /// <summary>
    /// The work of <see cref="ETrzbyWebServiceAuthenticationManager"/> for Mono, whose WCF has neither
    /// ServiceAuthenticationManager nor a per-call ServiceSecurityContext (its ServiceSecurityContext.Current is
    /// a static field that it never sets, and its PrimaryIdentity an empty identity). Each operation's invoker of the
    /// service's endpoints (not of the metadata the host serves) is wrapped: before the call it resolves the tenant
    /// and the user (<see cref="CallerAuthentication"/>), makes a
    /// ServiceSecurityContext whose authorization context holds "Tenant", "Principal" and "Identities" and whose
    /// primary identity is the user's, makes it Mono's current one and the principal the thread's, and undoes
    /// both after the call. Because Mono keeps the current context in one static field, the calls run one at a time.
    /// It also gives Mono's HTTP listener the host's credentials, without which it refuses HTTP Basic callers, and
    /// runs the message inspectors (the client-contract gate) inside the invoker, where Mono makes their refusal a fault.
    /// </summary>
    public class ETrzbyWebServiceAuthenticationBehavior : IServiceBehavior
    {
        private static readonly object _callLock = new object();

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcherBase channelDispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                var channelDispatcher = channelDispatcherBase as ChannelDispatcher;
                if (channelDispatcher == null) continue;

                // Mono's HTTP listener never gets the host's credentials, and so answers every call with HTTP Basic
                // credentials 401 (it has no token authenticator for them): hand it the host's.
                var listener = channelDispatcher.Listener;
                var tokenManagerProperty = listener == null ? null : listener.GetType().GetProperty("SecurityTokenManager", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (tokenManagerProperty != null && tokenManagerProperty.CanWrite && tokenManagerProperty.GetValue(listener) == null)
                    tokenManagerProperty.SetValue(listener, serviceHostBase.Credentials.CreateSecurityTokenManager());

                foreach (EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints)
                {
                    // the host's own endpoints (the metadata that HTTP GET serves) name no tenant and are left as they are
                    if (!serviceDescription.Endpoints.Any(E => !E.IsSystemEndpoint && E.Contract.Name == endpointDispatcher.ContractName && E.Contract.Namespace == endpointDispatcher.ContractNamespace))
                        continue;

                    var runtime = endpointDispatcher.DispatchRuntime;
                    var deferredInspectors = new List<IDispatchMessageInspector>();
                    foreach (DispatchOperation operation in runtime.Operations)
                    {
                        if (operation.Invoker != null && !(operation.Invoker is AuthenticatingInvoker))
                            operation.Invoker = new AuthenticatingInvoker(operation.Invoker, deferredInspectors);
                    }

                    // Mono turns no exception of a message inspector (the client-contract gate) into a fault, but answers
                    // with an empty reply: once all behaviors have added theirs, the inspectors run inside the invoker.
                    serviceHostBase.Opened += (sender, e) =>
                    {
                        foreach (var inspector in runtime.MessageInspectors.ToArray())
                        {
                            deferredInspectors.Add(inspector);
                            runtime.MessageInspectors.Remove(inspector);
                        }
                    };
                }
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        private sealed class AuthenticatingInvoker : IOperationInvoker
        {
            private static readonly FieldInfo _currentField = typeof(ServiceSecurityContext).GetField("current", BindingFlags.Static | BindingFlags.NonPublic);
            private static readonly FieldInfo _primaryIdentityField = typeof(ServiceSecurityContext).GetField("primary_identity", BindingFlags.Instance | BindingFlags.NonPublic);

            private readonly IOperationInvoker _inner;
            private readonly List<IDispatchMessageInspector> _inspectors;

            public AuthenticatingInvoker(IOperationInvoker inner, List<IDispatchMessageInspector> inspectors)
            {
                _inner = inner;
                _inspectors = inspectors;
            }

            public bool IsSynchronous => true;

            public object[] AllocateInputs() => _inner.AllocateInputs();

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                var operationContext = OperationContext.Current;
                Tenant tenant;
                IPrincipal principal;
                try
                {
                    tenant = CallerAuthentication.ResolveTenant(operationContext.IncomingMessageProperties, operationContext.IncomingMessageHeaders);
                    principal = CallerAuthentication.AuthenticateUser(tenant, operationContext.IncomingMessageProperties, null);

                    var request = operationContext.RequestContext != null ? operationContext.RequestContext.RequestMessage : null;
                    if (request != null)
                    {
                        foreach (var inspector in _inspectors)
                            inspector.AfterReceiveRequest(ref request, null, operationContext.InstanceContext);
                    }
                }
                catch (Exception ex)
                {
                    // Mono makes a fault (through the error handlers) only of what the operation throws, which reaches it
                    // wrapped as from a reflected call
                    throw new TargetInvocationException(ex);
                }

                var policy = new TenantAuthorizationPolicy(tenant, principal);
                var properties = new Dictionary<string, object>();
                var evaluationContext = new PropertiesEvaluationContext(properties);
                object state = null;
                policy.Evaluate(evaluationContext, ref state);

                var securityContext = new ServiceSecurityContext(new PropertiesAuthorizationContext(properties),
                    new ReadOnlyCollection<IAuthorizationPolicy>(new IAuthorizationPolicy[] { policy }));
                _primaryIdentityField?.SetValue(securityContext, principal.Identity);

                lock (_callLock)
                {
                    var previousPrincipal = Thread.CurrentPrincipal;
                    _currentField?.SetValue(null, securityContext);
                    Thread.CurrentPrincipal = principal;
                    try
                    {
                        return _inner.Invoke(instance, inputs, out outputs);
                    }
                    finally
                    {
                        _currentField?.SetValue(null, null);
                        Thread.CurrentPrincipal = previousPrincipal;
                    }
                }
            }

            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
            {
                throw new NotSupportedException();
            }

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
            {
                throw new NotSupportedException();
            }
        }

        private sealed class PropertiesAuthorizationContext : AuthorizationContext
        {
            private readonly IDictionary<string, object> _properties;

            public PropertiesAuthorizationContext(IDictionary<string, object> properties)
            {
                _properties = properties;
            }

            public override string Id => "ETrzbyServer";
            public override ReadOnlyCollection<ClaimSet> ClaimSets => new ReadOnlyCollection<ClaimSet>(new ClaimSet[0]);
            public override DateTime ExpirationTime => DateTime.MaxValue;
            public override IDictionary<string, object> Properties => _properties;
        }

        private sealed class PropertiesEvaluationContext : EvaluationContext
        {
            private readonly IDictionary<string, object> _properties;
            private readonly List<ClaimSet> _claimSets = new List<ClaimSet>();

            public PropertiesEvaluationContext(IDictionary<string, object> properties)
            {
                _properties = properties;
            }

            public override ReadOnlyCollection<ClaimSet> ClaimSets => _claimSets.AsReadOnly();
            public override int Generation => 0;
            public override IDictionary<string, object> Properties => _properties;
            public override void AddClaimSet(IAuthorizationPolicy policy, ClaimSet claimSet) => _claimSets.Add(claimSet);
            public override void RecordExpirationTime(DateTime expirationTime) { }
        }
    }
}
