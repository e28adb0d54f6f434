/*
 * Exception built either with the default message held in the shared constants or with a message
 * supplied at the throw site.
 */
using System;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class InvalidXenFarmNameException : Exception
    {
        public InvalidXenFarmNameException()
            : base(Common.Const.INVALID_XENFARM_NAME_EXCEPTION_MESSAGE)
        {
          
        }

        public InvalidXenFarmNameException(string message)
            : base(message)
        {
        }
    }
}
