/*
 * Builds and runs one named PowerShell cmdlet against a XenApp or XenDesktop controller. The
 * command info dictionary supplies the cmdlet name under COMMAND_NAME_KEY and maps each accepted
 * request key to the real parameter name, or to the NO_ARG marker for a switch. Execute creates a
 * PowerShell on the given runspace pool, LoadCommand queues the cmdlet with its host parameter and
 * then each request parameter translated through that map, and the output returns as string
 * dictionaries, paged when both record limits are set. Subclasses swap commandName and parameters
 * between calls to chain several cmdlets on one PowerShell.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using HznXenIntegrationBroker.Common;
using HznXenIntegrationBroker.ApplicationException;

namespace HznXenIntegrationBroker.PSSdk.Impl.Commands
{
    public class XARemotingXenAppCommand : BaseCommand, ICommand
    {
        private static Logger log = Logger.getLogger(typeof(XARemotingXenAppCommand).FullName);

        /// <summary>
        /// Settable so a subclass can retarget the same object at another cmdlet before loading
        /// again.
        /// </summary>
        public string commandName { get; set; }

        /// <summary>
        /// Maps request keys to cmdlet parameter names; it is the whole command info, so it also
        /// holds the COMMAND_NAME_KEY entry.
        /// </summary>
        public Dictionary<string, string> parameters { get; set; }

        public XARemotingXenAppCommand(string commandName, Dictionary<string, string> parameters)
        {
            this.commandName = commandName;
            this.parameters = parameters;
        }

        public XARemotingXenAppCommand(Dictionary<string, string> commandInfo)
            : this(getCommandName(commandInfo), commandInfo)
        {
        }

        protected static string getCommandName(Dictionary<string, string> commandInfo)
        {
            string commandName = null;
            // A missing name key yields null rather than throwing.
            commandInfo.TryGetValue(Const.COMMAND_NAME_KEY, out commandName);
            return commandName;
        }

        /// <summary>
        /// This method configure all powershell parameter specified as part of API request
        /// </summary>
        /// <param name="powerShell"></param>
        /// <param name="xenAppConnectionParams"></param>
        /// <param name="commandParameters"></param>
        protected void LoadCommand(PowerShell powerShell, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> commandParameters)
        {
            // The same instance comes back, so the caller's object is what gets loaded; parameters
            // attach to the last added command, so the cmdlet must be added first.
            powerShell = getPowerShell(powerShell, xenAppConnectionParams);
            foreach (KeyValuePair<string, string> entry in commandParameters)
            {
                populatePowerShell(powerShell, entry.Key, entry.Value);
            }
            log.Verbose("Sucessfully loaded command " + commandName + " with parameters");
        }

        /// <summary>
        /// Same as the string overload, but values keep their object types when handed to
        /// PowerShell.
        /// </summary>
        protected void LoadCommand(PowerShell powerShell, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, object> commandParameters)
        {
            powerShell = getPowerShell(powerShell, xenAppConnectionParams);
            foreach (KeyValuePair<string, object> entry in commandParameters)
            {
                populatePowerShell(powerShell, entry.Key, entry.Value);
            }
            log.Verbose("Sucessfully loaded command " + commandName + " with parameters");
        }

        /// <summary>
        /// This method add command to the given power shell
        /// </summary>
        /// <param name="powerShell"></param>
        /// <returns></returns>
        private PowerShell getPowerShell(PowerShell powerShell, XenAppConnectionParams xenAppConnectionParams)
        {
            powerShell.AddCommand(commandName);
            // Without a computer name no host argument is added; 7.x controllers receive it as the
            // admin-address parameter and every other version as the computer-name parameter.
            if (xenAppConnectionParams.computerName != null)
            {
                if (XenAppServerVersion.Version7x == xenAppConnectionParams.xenAppVersion)
                {
                    powerShell.AddParameter(Const.ADMIN_ADDRESS_PARAMETER_KEY, xenAppConnectionParams.computerName);
                }
                else
                {
                    powerShell.AddParameter(Const.COMPUTER_NAME_PARAMETER_KEY, xenAppConnectionParams.computerName);
                }
            }
            return powerShell;
        }

        /// <summary>
        ///  This method populate all powershell command using input parameter key and value 
        /// </summary>
        /// <param name="powerShell"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void populatePowerShell(PowerShell powerShell, string key, object value)
        {
            string commandArg = null;
            // A request key with no entry in the command info is rejected, so callers can only
            // pass parameters configured for this cmdlet.
            if (!parameters.TryGetValue(key, out commandArg))
            {
                throw new Exception("Incomplete arguments passed");
            }
            // A NO_ARG mapping adds the request key itself as a switch and drops the value, so
            // that key must already be the cmdlet's parameter name; otherwise the mapped name
            // receives the value, e.g. key A mapped to B with value 5 adds -B 5.
            if ((commandArg != null) && (commandArg.Equals(Const.NO_ARG)))
            {
                powerShell.AddParameter(key);
            }
            else
            {
                powerShell.AddParameter(commandArg, value);
            }
        }

        /// <summary>
        /// This method execute xendesktop powershell command
        /// </summary>
        /// <param name="runspacePool"></param>
        /// <param name="xenAppConnectionParams"></param>
        /// <returns></returns>
        public virtual List<Dictionary<string, string>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> parameters)
        {
            // The using block disposes the PowerShell only after executeCommand has copied all
            // results into lists.
            using (PowerShell powerShell = createPowerShellObject(runspacePool))
            {
                log.Verbose("Loading command with parameters");
                LoadCommand(powerShell, xenAppConnectionParams, parameters);
                log.Verbose("Sucessfully loaded command with parameters");
                return executeCommand(xenAppConnectionParams, powerShell);
            }
        }

        /// <summary>
        /// This method execute xendesktop powershell command
        /// </summary>
        /// <param name="runspacePool"></param>
        /// <param name="xenAppConnectionParams"></param>
        /// <returns></returns>
        public List<Dictionary<string, string>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, object> parameters)
        {
            using (PowerShell powerShell = createPowerShellObject(runspacePool))
            {
                log.Verbose("Loading command with parameters");
                LoadCommand(powerShell, xenAppConnectionParams, parameters);
                log.Verbose("Sucessfully loaded command with parameters");
                return executeCommand(xenAppConnectionParams, powerShell);
            }
        }

        private List<Dictionary<string, string>> executeCommand(XenAppConnectionParams xenAppConnectionParams, PowerShell powerShell)
        {
            log.Verbose("Executing command");
            // Paging applies only when both maxRecordCount and skipRecord are set; if either is
            // null every row is returned.
            if ((xenAppConnectionParams.maxRecordCount != null) && (xenAppConnectionParams.skipRecord != null))
            {
                return InvokeCommand(powerShell, xenAppConnectionParams.maxRecordCount, xenAppConnectionParams.skipRecord);
            }
            return InvokeCommand(powerShell);
        }

        private PowerShell createPowerShellObject(RunspacePool runspacePool)
        {
            log.Verbose("Creating power shell to execute command");
            PowerShell powerShell = CreatePowerShell(runspacePool);
            log.Verbose("Sucessfully created powershell object");
            return powerShell;
        }
    }
}
