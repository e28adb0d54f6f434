/*
 * Exception for a failed launch, with a default message taken from the invalid-resource constant,
 * a caller message, or a message plus an inner exception.
 */
using System;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class LaunchException : Exception
    {
        public LaunchException() : base(Const.INVALID_RESOURCE_EXCEPTION_MESSAGE)
        {

        }

        public LaunchException(string message) : base(message)
        {

        }

        private string v;

        /// <summary>
        /// The extra string is kept only in the private field v and never reaches the message.
        /// </summary>
        public LaunchException(string message, string v)
            : this(message)
        {
            this.v = v;
        }

        public LaunchException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
