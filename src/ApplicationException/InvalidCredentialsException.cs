/*
 * Exception that defaults to a shared constant message when built without arguments, or keeps a
 * caller-supplied message instead.
 */
using System;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class InvalidCredentialsException : Exception
    {
        public InvalidCredentialsException()
            : base(Common.Const.INVALID_CREDENTIALS_EXCEPTION_MESSAGE)
        {
          
        }

        public InvalidCredentialsException(string message)
            : base(message)
        {
        }
    }
}
