/*
 * Exception for an invalid resource URL, carrying either a shared constant message or one supplied
 * by the caller.
 */
using System;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class InvalidResourceURLException : Exception
    {
        public InvalidResourceURLException() : base(Const.INVALID_RESOURCE_URL_EXCEPTION_MESSAGE)
        {
            
        }

        public InvalidResourceURLException(string message) : base(message)
        {
         
        }
    }
}
