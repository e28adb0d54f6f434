/*
 * Exception type offering a parameterless form that uses a predefined constant message and a form
 * that accepts custom text.
 */
using System;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class InvalidXMLServiceTransportException : Exception
    {
        public InvalidXMLServiceTransportException()
            : base(Common.Const.INVALID_XML_SERVICE_TRANSPORT_EXCEPTION_MESSAGE)
        {
          
        }

        public InvalidXMLServiceTransportException(string message)
            : base(message)
        {
        }
    }
}
