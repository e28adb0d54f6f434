/*
 * Exception for an exceeded session limit, built from a constant default message or a caller
 * message; the wrapping form stores the com.citrix.wing exception privately and passes no message
 * to the base.
 */
using System;
using HznXenIntegrationBroker.Common;
using com.citrix.wing;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class SessionLimitExceededException : Exception
    {
        private com.citrix.wing.SessionLimitExceededException ex;

        public SessionLimitExceededException()
            : base(Const.SESSION_LIMIT_REACHED_EXCEPTION_MESSAGE)
        {
            
        }

        public SessionLimitExceededException(com.citrix.wing.SessionLimitExceededException ex)
        {
            this.ex = ex;
        }

        public SessionLimitExceededException(string message) : base(message)
        {
            
        }
    }
}
