/*
 * Runs one library command against a remote PowerShell runspace pool by building a script string:
 * a fixed snap-in command, then the command name, then each supplied argument as a named
 * parameter. The definition map passed to the constructor does two jobs. Its
 * Const.COMMAND_NAME_KEY entry gives the command name, and its entries map a caller's argument
 * keys to the PowerShell parameter names used in the script. Execute creates a PowerShell object
 * from the pool, loads the script, and invokes it with or without paging, disposing the PowerShell
 * object when done.
 */
using System;
using System.Linq;
using System.Text;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Collections.Generic;
using HznXenIntegrationBroker.Common;
namespace HznXenIntegrationBroker.PSSdk.Impl.Commands
{
    public class MSRemotingXenAppCommand : BaseCommand, ICommand
    {
        private static Logger log = Logger.getLogger(typeof(MSRemotingXenAppCommand).FullName);

        public string commandName
        {
            get;
            set;
        }


        /// <summary>
        /// Maps caller argument keys to PowerShell parameter names; an argument whose key is absent
        /// here is rejected while the script is built.
        /// </summary>
        public Dictionary<string, string> parameters
        {
            get;
            set;
        }

        public MSRemotingXenAppCommand(string commandName, Dictionary<string, string> parameters)
        {
            this.commandName = commandName;
            this.parameters = parameters;
        }

        public MSRemotingXenAppCommand(Dictionary<string, string> commandInfo)
            : this(getCommandName(commandInfo), commandInfo)
        {
        }

        protected static string getCommandName(Dictionary<string, string> commandInfo)
        {
            // get the command name
            string commandName = null;
            // A definition without the name entry leaves the name null, so the script then ends in
            // "; " with no command after it.
            commandInfo.TryGetValue(Const.COMMAND_NAME_KEY, out commandName);
            return commandName;
        }

        /// <summary>
        /// Loads the command script with the corresponding command parameter values based on the parameter name
        /// </summary>
        /// <param name="powerShell">the powershell object the script is added to</param>
        /// <param name="xenAppConnectionParams">the connection parameters</param>
        /// <param name="commandParameters">a list of command parameters as key value pairs</param>
        private void LoadCommand(PowerShell powerShell, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> commandParameters)
        {
            log.Verbose("Executing command: " + commandName);

            // For example, name N and one argument whose key maps to P with value x give the
            // snap-in command, then ; N -P  "x". Arguments appear in the order the dictionary
            // enumerates them.
            StringBuilder script = new StringBuilder(Const.CITRIX_SNAPIN_COMMAND).Append("; ").Append(commandName);
            
            foreach (KeyValuePair<string, string> commandParameter in commandParameters) 
            {
                getCommandParamValue(script, commandParameter.Key, commandParameter.Value);
            }

            powerShell.AddScript(script.ToString());
        }

        /// <summary>
        /// Works like the string overload; each object value is turned into text by
        /// Convert.ToString, so a null value becomes an empty quoted string.
        /// </summary>
        private void LoadCommand(PowerShell powerShell, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, object> commandParameters)
        {
            log.Verbose("Executing command: " + commandName);

            StringBuilder script = new StringBuilder(Const.CITRIX_SNAPIN_COMMAND).Append("; ").Append(commandName);

            foreach (KeyValuePair<string, object> commandParameter in commandParameters)
            {
                getCommandParamValue(script, commandParameter.Key, commandParameter.Value);
            }

            powerShell.AddScript(script.ToString());
        }

        /// <summary>
        /// Appends the command parameter with its value to the script
        /// </summary>
        /// <param name="key">the parameter key</param>
        /// <param name="value">the parameter value</param>
        private string getCommandParamValue(StringBuilder commandScript, string key, Object value)
        {
            string paramName;
            // This throws before the script is added to the PowerShell object, so nothing runs
            // when any argument key is unknown.
            if (!parameters.TryGetValue(key, out paramName))
            {
                throw new Exception("Incomplete arguments passed");
            }

            // Appends a space, a dash, the parameter name, two spaces and the escaped value in
            // double quotes.
            commandScript.Append(" -").Append(paramName).Append("  \"").Append(EscapeParamValue(value)).Append("\"");

            return paramName;
        }

        private static string EscapeParamValue(Object value)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char valueChar in Convert.ToString(value))
            {
                // Backtick, straight double quote, dollar sign and the three curly double quotes
                // each get a backtick prefix, PowerShell's escape character. Inside the
                // double-quoted argument they then stay literal instead of ending the string or
                // starting a variable; for example a$b becomes a`$b.
                if (valueChar == '`' || valueChar == '"' || valueChar == '$' || valueChar == '\u201C' || valueChar == '\u201D' || valueChar == '\u201E')
                {
                    escaped.Append('`');
                }
                escaped.Append(valueChar);
            }
            return escaped.ToString();
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        public List<Dictionary<string, string>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> parameters)
        {
            // The parameters argument holds this call's values and shadows the property of the
            // same name; the property keeps the key-to-parameter-name map that
            // getCommandParamValue uses.
            using (PowerShell powerShell = getPowerShell(runspacePool))
            {

                LoadCommand(powerShell, xenAppConnectionParams, parameters);
                log.Verbose("Sucessfully loaded command with parameters");

                log.Verbose("Executing command");
                // Paging applies only when both maxRecordCount and skipRecord are set; if either
                // is null, every record is requested.
                if ((xenAppConnectionParams.maxRecordCount != null) && (xenAppConnectionParams.skipRecord != null))
                {
                    return InvokeCommand(powerShell, xenAppConnectionParams.maxRecordCount, xenAppConnectionParams.skipRecord);
                }
                return InvokeCommand(powerShell);
            }
        }

        /// <summary>
        /// Same flow as the string overload, for argument values that are not strings.
        /// </summary>
        public List<Dictionary<string, string>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, object> parameters)
        {
            using (PowerShell powerShell = getPowerShell(runspacePool))
            {

                LoadCommand(powerShell, xenAppConnectionParams, parameters);
                log.Verbose("Sucessfully loaded command with parameters");

                log.Verbose("Executing command");
                if ((xenAppConnectionParams.maxRecordCount != null) && (xenAppConnectionParams.skipRecord != null))
                {
                    return InvokeCommand(powerShell, xenAppConnectionParams.maxRecordCount, xenAppConnectionParams.skipRecord);
                }
                return InvokeCommand(powerShell);
            }
        }

        private PowerShell getPowerShell(RunspacePool runspacePool)
        {
            log.Verbose("Creating power shell to execute command");
            // CreatePowerShell comes from BaseCommand; the caller's using block disposes the
            // result.
            PowerShell powerShell = CreatePowerShell(runspacePool);
            log.Verbose("Sucessfully created powershell object");

            log.Verbose("Loading command with parameters");
            return powerShell;
        }
    }
}
