/*
 * Exception that uses the shared default message unless a specific message is passed to its second
 * constructor.
 */
using System;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class InvalidServerVersionException : Exception
    {
        public InvalidServerVersionException()
            : base(Common.Const.INVALID_SERVER_VERSION_EXCEPTION_MESSAGE)
        {
          
        }

        public InvalidServerVersionException(string message)
            : base(message)
        {
        }
    }
}
