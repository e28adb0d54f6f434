/*
 * Exception raised when a Citrix cmdlet fails at run time; without a message it uses a shared
 * constant.
 */
using System;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class CmdletExecutionException : Exception
    {
        public CmdletExecutionException() : base(Const.CITRIX_CMDLET_RUNTIME_EXCEPTION)
        {
            
        }
        public CmdletExecutionException(string message) : base(message)
        {
        
        }
    }
}
