/*
 * Exception for an unavailable desktop, built from a constant default message, a caller message,
 * or by wrapping the com.citrix.wing exception of the same name.
 */
using System;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class DesktopUnavailableException : Exception
    {
        private com.citrix.wing.DesktopUnavailableException ex;

        public DesktopUnavailableException() : base(Const.DESKTOP_UNAVAILABLE_EXCEPTION_MESSAGE)
        {
            
        }

        /// <summary>
        /// The SDK exception is held in a private field and no message is passed to the base.
        /// </summary>
        public DesktopUnavailableException(com.citrix.wing.DesktopUnavailableException ex)
        {
            this.ex = ex;
        }

        public DesktopUnavailableException(string message) : base(message)
        {
            
        }

    }
}
