/*
 * Exception with two constructors: one takes its message from the shared constants, the other
 * passes the given text to Exception.
 */
using System;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class InvalidNetScalerURLException : Exception
    {
        public InvalidNetScalerURLException()
            : base(Common.Const.INVALID_NETSCALER_URL_EXCEPTION_MESSAGE)
        {
        }

        public InvalidNetScalerURLException(string message)
            : base(message)
        {
        }


    }
}
