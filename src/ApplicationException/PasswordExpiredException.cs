/*
 * Exception for an expired password, built from a constant default message, a caller message, or
 * by wrapping the com.citrix.wing exception of the same name.
 */
using System;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class PasswordExpiredException : Exception
    {
        private com.citrix.wing.PasswordExpiredException ex;

        public PasswordExpiredException() : base(Const.PASSWORD_EXPIRED_EXCEPTION_MESSAGE)
        {
            
        }

        public PasswordExpiredException(com.citrix.wing.PasswordExpiredException ex)
        {
            this.ex = ex;
        }

        public PasswordExpiredException(string message) : base(message)
        {
            
        }
    }
}
