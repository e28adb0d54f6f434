/*
 * Exception whose message is either the predefined constant text or whatever string the thrower
 * passes in.
 */
using System;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class InvalidResourceException : Exception
    {
        public InvalidResourceException()
            : base(Common.Const.INVALID_RESOURCE_EXCEPTION_MESSAGE)
        {
          
        }

        public InvalidResourceException(string message)
            : base(message)
        {
        }
    }
}
