/*
 * Exception carrying only the message given by whoever throws it.
 */
using System;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class CommadNotFoundException : Exception
    {
        public CommadNotFoundException(string message): base(message)
        {

        }
    }
}
