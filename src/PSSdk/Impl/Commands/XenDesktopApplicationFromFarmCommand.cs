/*
 * Fetches every application from the site in two steps. First it asks for zero records with a
 * total-count switch and pulls the count out of the first error-stream message; then it reruns the
 * application query with the max record count set to that number. Both queries share one
 * PowerShell instance, and executePowerShellCommand replaces the inherited commandName and
 * parameters with the definition for each key before loading it. When the connection carries skip
 * or max-record values, both the count query and the application query use the paging overload of
 * InvokeCommand. Any failure to obtain a count surfaces as CmdletExecutionException.
 */
using System;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Collections.Generic;
using HznXenIntegrationBroker.Common;
using HznXenIntegrationBroker.XenAppSDK;
using HznXenIntegrationBroker.ApplicationException;


namespace HznXenIntegrationBroker.PSSdk.Impl.Commands
{
    public class XenDesktopApplicationFromFarmCommand : XARemotingXenAppCommand
    {
        static Logger log = Logger.getLogger(typeof(XenDesktopApplicationFromFarmCommand).FullName);

        public XenDesktopApplicationFromFarmCommand(string commandName, Dictionary<string, string> parameters)
            : base(commandName, parameters)
        {
        }

        public XenDesktopApplicationFromFarmCommand(Dictionary<string, string> commandInfo)
            : this(getCommandName(commandInfo), commandInfo)
        {
        }

        #region "Private methods"

        private List<Dictionary<string, string>> executePowerShellCommand(string commandKey, Dictionary<string, string> commandParameters, PowerShell powerShell, XenAppConnectionParams xenAppConnectionParams)
        {
            // Loading the desired command information
            Dictionary<string, string> commandInfo = CommandLoader.GetCommandLoader().GetCommand(commandKey);
            commandName = commandInfo[Const.COMMAND_NAME_KEY];
            parameters = commandInfo;

            // Executing the command
            powerShell.Commands.Clear();
            LoadCommand(powerShell, xenAppConnectionParams, commandParameters);
            // Paging applies if either value is set; the other may still be null or empty when it
            // is passed on.
            if (!string.IsNullOrEmpty(xenAppConnectionParams.skipRecord) || !string.IsNullOrEmpty(xenAppConnectionParams.maxRecordCount))
            {
                return InvokeCommand(powerShell, xenAppConnectionParams.maxRecordCount, xenAppConnectionParams.skipRecord);
            }
            return InvokeCommand(powerShell);
        }

        /// <summary>
        /// errorString is written only when the error stream has at least one record, so otherwise
        /// the caller's initial value survives; only the first error is read.
        /// </summary>
        private List<Dictionary<string, string>> executePowerShellCommand(string commandKey, Dictionary<string, string> commandParameters, PowerShell powerShell, XenAppConnectionParams xenAppConnectionParams, ref string errorString)
        {
            List<Dictionary<string, string>> resultsFromCmd = executePowerShellCommand(commandKey, commandParameters, powerShell, xenAppConnectionParams);

            if (powerShell.Streams.Error.Count > 0)
            {
                errorString = powerShell.Streams.Error[0].ToString();

            }
            return resultsFromCmd;
        }

        #endregion

        private string RetrieveNumOfApplications(string appString)
        {

            if (String.IsNullOrEmpty(appString))
            {
                throw new HznXenIntegrationBroker.ApplicationException.CmdletExecutionException();
            }

            // Splitting on single spaces keeps empty entries, so repeated spaces shift positions.
            // For "a b c 42 d", words[3] is "42"; for "a b  c 42", words[3] is "" and the check
            // below throws.
            string[] words = appString.Split(' ');

            if (words.Length < 4)
            {
                throw new HznXenIntegrationBroker.ApplicationException.CmdletExecutionException();
            }             

            string numOfAppsString = words[3];

            if(String.IsNullOrEmpty(numOfAppsString))
            {
                throw new HznXenIntegrationBroker.ApplicationException.CmdletExecutionException();
            }
            return numOfAppsString;
        }

        private string NumberOfApplications(PowerShell powerShell, XenAppConnectionParams xenAppConnectionParams)
        {
            Dictionary<string, string> commandParameters = new Dictionary<string, string>();
            // With zero records requested, the count is read from the error-stream text rather
            // than from result rows.
            commandParameters.Add(Const.MAX_RECORD_COUNT, "0");
            commandParameters.Add("ReturnTotalRecordCount", null);
            string numOfAppsString = string.Empty;
            executePowerShellCommand(Const.XENDESKTOP_APPLICATIONS_COUNT, commandParameters, powerShell, xenAppConnectionParams, ref numOfAppsString);
            

            return RetrieveNumOfApplications(numOfAppsString);
        }
        public override List<Dictionary<string, string>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> commandParameters)
        {
            using (PowerShell powerShell = CreatePowerShell(runspacePool))
            {

                string numOfApps = NumberOfApplications(powerShell, xenAppConnectionParams);
            
                // The caller's parameters are discarded and replaced with the single record-count
                // limit; the count string is passed on without being parsed.
                commandParameters.Clear();
                commandParameters.Add(Const.MAX_RECORD_COUNT, numOfApps);

                log.Verbose("Retrieving application and desktop group UID information to retrieve user information");
                List<Dictionary<string, string>> applications = executePowerShellCommand(Const.GET_ALL_XENDESKTOP_APPS, commandParameters, powerShell, xenAppConnectionParams);
                        
                return applications;
            }
        }

    }
}
