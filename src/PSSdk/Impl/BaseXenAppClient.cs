using System;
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
            return RunCommand(commandName, xenAppConnectionParams, (command, runspacePool) => command.Execute(runspacePool, xenAppConnectionParams, commandArgs));
        }

        public List<Dictionary<string, string>> RunCommand(string commandName, Dictionary<string, object> commandArgs, XenAppConnectionParams xenAppConnectionParams)
        {
            return RunCommand(commandName, xenAppConnectionParams, (command, runspacePool) => command.Execute(runspacePool, xenAppConnectionParams, commandArgs));
        }

        /// <summary>
        /// The command is looked up first, so an unknown key fails before any pool is opened.
        /// </summary>
        private List<Dictionary<string, string>> RunCommand(string commandName, XenAppConnectionParams xenAppConnectionParams,
            Func<ICommand, RunspacePool, List<Dictionary<string, string>>> execute)
        {
            ICommand command = commandLoader.GetXenAppcommand(commandName, xenAppConnectionParams.xenAppVersion);
            RunspacePool runspacePool = GetRunspacePool(xenAppConnectionParams);
            try
            {
                return execute(command, runspacePool);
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
