/*
 * Exception with no default text; every instance carries the message given by its creator.
 */
using System;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class InvalidConfigurationException : Exception
    {
        public InvalidConfigurationException(string message): base(message)
        {

        }
         
    }
}
