/*
 * Exception for an unavailable resource, built from a constant default message, a caller message,
 * or by wrapping the com.citrix.wing exception of the same name.
 */
using System;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class ResourceUnavailableException : Exception
    {
        private com.citrix.wing.ResourceUnavailableException ex;

        public ResourceUnavailableException() : base(Const.RESOURCE_UNAVAILABLE_EXCEPTION_MESSAGE)
        {
            
        }

        public ResourceUnavailableException(com.citrix.wing.ResourceUnavailableException ex)
        {
            this.ex = ex;
        }

        public ResourceUnavailableException(string message) : base(message)
        {
            
        }

    }
}
