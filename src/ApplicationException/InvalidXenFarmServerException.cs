/*
 * Exception whose parameterless constructor supplies a constant default message, while the string
 * overload forwards the given message unchanged.
 */
using System;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class InvalidXenFarmServerException : Exception
    {
        public InvalidXenFarmServerException()
            : base(Common.Const.INVALID_XENFARM_SERVER_EXCEPTION_MESSAGE)
        {
          
        }

        public InvalidXenFarmServerException(string message)
            : base(message)
        {
        }
    }
}
