/*
 * Exception raised with either a fixed default message from the shared constants or a message
 * chosen by the thrower.
 */
using System;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class ForbiddenHostNameException : Exception
    {
        public ForbiddenHostNameException()
            : base(Common.Const.FORBIDDEN_HOSTNAME_EXCEPTION_MESSAGE)
        {
          
        }
        public ForbiddenHostNameException(string message)
            : base(message)
        {
        }
    }
}
