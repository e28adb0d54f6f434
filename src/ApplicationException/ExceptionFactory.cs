using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Activation;

namespace HznXenIntegrationBroker.ApplicationException
{
    /// <summary>
    /// This class is to add a exceptionHandler into a ServiceHost
    /// </summary>
    public class ExceptionFactory : WebScriptServiceHostFactory
    {
        public ExceptionFactory()
        {
            
        }
        // Factory implementation
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            // The base factory builds the host and its endpoints first; the loop below can only
            // decorate endpoints that already exist. The Type overload is used because Mono does
            // not implement the string one.
            ServiceHostBase host = CreateServiceHost(Type.GetType(constructorString, true), baseAddresses);
            foreach (ServiceEndpoint ep in host.Description.Endpoints)
            {
                // Added to every endpoint so any fault on any endpoint is turned into the JSON
                // error reply.
                ep.Behaviors.Add(new WebHttpBehaviorEx());
            }
            return host;
        }
    }
}
