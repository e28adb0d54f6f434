/*
 * Exception for a resource already in use, built from a constant default message, a caller
 * message, or by wrapping the matching com.citrix.wing exception.
 */
using System;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class ResourceUseException : Exception
    {
        private com.citrix.wing.ResourceUseException ex;

        public ResourceUseException() : base(Const.RESOURCE_IN_USE_EXCEPTION_MESSAGE)
        {
            
        }

        public ResourceUseException(com.citrix.wing.ResourceUseException ex)
        {
            this.ex = ex;
        }

        public ResourceUseException(string message) : base(message)
        {
            
        }

    }
}
