/*
 * Makes a WCF service host build its service objects through one static Unity container, so
 * service classes can take their dependencies as constructor parameters. The container maps
 * IServiceBContract to ServiceB and builds IServiceC by wrapping a new ServiceC in
 * PolicyInjection.Wrap, so calls through it run the call handlers marked on ServiceC's methods.
 * Once the host applies this behavior, ApplyDispatchBehavior gives every endpoint a
 * UnityInstanceProvider for the service type, and each instance WCF then asks for is resolved from
 * the container.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Microsoft.Practices.EnterpriseLibrary.PolicyInjection;
using Unity;

namespace LanviNix.WCFUnity.Sample
{
    /// <summary>
    /// Has every service instance built by the container. App.config attaches it to both services.
    /// </summary>
    public class UnityServiceBehavior : BehaviorExtensionElement, IServiceBehavior
    {
        /// <summary>
        /// Static, so the providers of every host resolve from the same registrations.
        /// </summary>
        public static readonly IUnityContainer Container = new UnityContainer()
            .RegisterType<IServiceBContract, ServiceB>()
            .RegisterFactory<IServiceC>(c => PolicyInjection.Wrap<IServiceC>(new ServiceC()));

        public override Type BehaviorType
        {
            get { return typeof(UnityServiceBehavior); }
        }

        /// <summary>
        /// WCF configuration calls this to get the behavior object it adds to a service that names
        /// this element.
        /// </summary>
        protected override object CreateBehavior()
        {
            return new UnityServiceBehavior();
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
            {
                foreach (EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints)
                {
                    endpointDispatcher.DispatchRuntime.InstanceProvider = new UnityInstanceProvider(serviceDescription.ServiceType);
                }
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }
    }

    public class UnityInstanceProvider : IInstanceProvider
    {
        readonly Type serviceType;

        public UnityInstanceProvider(Type serviceType)
        {
            this.serviceType = serviceType;
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            // The concrete service type needs no registration: Unity builds it and fills its
            // constructor parameters from the registrations above, for example a ServiceC wrapped
            // by the factory wherever IServiceC is asked for.
            return UnityServiceBehavior.Container.Resolve(serviceType);
        }

        public object GetInstance(InstanceContext instanceContext, Message message)
        {
            return GetInstance(instanceContext);
        }

        /// <summary>
        /// Resolved instances are neither disposed nor handed back to the container here.
        /// </summary>
        public void ReleaseInstance(InstanceContext instanceContext, object instance) { }
    }
}
