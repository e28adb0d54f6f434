/*
 * Exception carrying a predefined constant message by default, or the caller's own message when
 * one is passed.
 */
using System;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class NoSTAServerException : Exception
    {
        public NoSTAServerException()
            : base(Common.Const.NO_STA_SERVER_FOUND_EXCEPTION_MESSAGE)
        {
        }

        public NoSTAServerException(string message)
            : base(message)
        {
        }
    }
}
