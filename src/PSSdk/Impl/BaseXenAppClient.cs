using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.PSSdk.Impl
{
    /// <summary>
    /// Runs a command of the command library on a runspace pool that the subclass opens for the
    /// call and disposes after it.
    /// </summary>
    public abstract class BaseXenAppClient : IXenAppClient
    {
        protected ICommandLoader commandLoader;

        public List<Dictionary<string, string>> RunCommand(string commandName, Dictionary<string, string> commandArgs, XenAppConnectionParams xenAppConnectionParams)
        {
            ICommand command = commandLoader.GetXenAppcommand(commandName, xenAppConnectionParams.xenAppVersion);
            RunspacePool runspacePool = GetRunspacePool(xenAppConnectionParams);
            try
            {
                return command.Execute(runspacePool, xenAppConnectionParams, commandArgs);
            }
            finally
            {
                DisposeRunspacePool();
            }
        }

        public List<Dictionary<string, string>> RunCommand(string commandName, Dictionary<string, object> commandArgs, XenAppConnectionParams xenAppConnectionParams)
        {
            ICommand command = commandLoader.GetXenAppcommand(commandName, xenAppConnectionParams.xenAppVersion);
            RunspacePool runspacePool = GetRunspacePool(xenAppConnectionParams);
            try
            {
                return command.Execute(runspacePool, xenAppConnectionParams, commandArgs);
            }
            finally
            {
                DisposeRunspacePool();
            }
        }

        protected abstract RunspacePool GetRunspacePool(XenAppConnectionParams xenAppConnectionParams);

        protected abstract void DisposeRunspacePool();
    }
}
