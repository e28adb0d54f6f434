/*
 * Exception for a resource that does not exist, built from a constant default message, a caller
 * message, or by wrapping the com.citrix.wing exception of the same name.
 */
using System;
using HznXenIntegrationBroker.Common;
using com.citrix.wing;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class NoSuchResourceException : Exception
    {
        private com.citrix.wing.NoSuchResourceException ex;

        public NoSuchResourceException()
            : base(Const.NO_SUCH_RESOURCE_EXCEPTION_MESSAGE)
        {
            
        }

        public NoSuchResourceException(com.citrix.wing.NoSuchResourceException ex)
        {
            this.ex = ex;
        }

        public NoSuchResourceException(string message) : base(message)
        {
            
        }

    }
}
