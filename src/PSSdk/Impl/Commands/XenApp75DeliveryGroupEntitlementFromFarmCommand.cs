namespace HznXenIntegrationBroker.PSSdk.Impl.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using HznXenIntegrationBroker.Common;

    /// <summary>
    /// Runs one delivery group query, then one user query per group returned, and concatenates the
    /// user rows of all groups into a single flat list.
    /// </summary>
    public class XenApp75DeliveryGroupEntitlementFromFarmCommand : XARemotingXenAppCommand
    {
        private static Logger log = Logger.getLogger(typeof(XenApp75DeliveryGroupEntitlementFromFarmCommand).FullName);

        public XenApp75DeliveryGroupEntitlementFromFarmCommand(String commandName,
            Dictionary<String, String> parameters)
            : base(commandName, parameters)
        {
        }

        /// <summary>
        ///     Constructs a new instance of a PSSdk command using the commandInfo as its take-off point.
        /// </summary>
        /// <param name="commandInfo"></param>
        public XenApp75DeliveryGroupEntitlementFromFarmCommand(Dictionary<String, String> commandInfo)
            : this(getCommandName(commandInfo), commandInfo)
        {
        }

        /// <summary>
        ///     This method run the powershell commands.
        /// </summary>
        /// <param name="commandKey">command key is what is sent with the URL.</param>
        /// <param name="commandParameters">these are the parameters used to execute the powershell command.</param>
        /// <param name="powerShell">the powershell object used to run the power shell command.</param>
        /// <param name="xenAppConnectionParams">connection parameters necessary to connect to the backend server</param>
        /// <returns>result is hashtable of results sorted by attribute name.</returns>
        private List<Dictionary<String, String>> executePowerShellCommand(String commandKey,
            Dictionary<String, String> commandParameters, PowerShell powerShell,
            XenAppConnectionParams xenAppConnectionParams)
        {
            // The command definition is looked up by key each call; a key missing from the
            // loader's set makes the indexer on the next line throw KeyNotFoundException.
            Dictionary<String, String> command = CommandLoader.GetCommandLoader().GetCommand(commandKey);
            // Overwrites the instance's commandName and parameters, so LoadCommand builds
            // whichever command was loaded last; the instance is not reusable across threads while
            // this runs.
            this.commandName = command[Const.COMMAND_NAME_KEY];
            this.parameters = command;

            // Clears the previous pipeline so the same PowerShell object can run several commands
            // in a row without stacking them.
            powerShell.Commands.Clear();
            LoadCommand(powerShell, xenAppConnectionParams, commandParameters);
            return InvokeCommand(powerShell);
        }
        /// <summary>
        ///     This is method executes the command.
        ///     There are two parts
        ///     1.Retrive RunSpacePool is retrieved from scripting context.
        ///     2.CmdLets are executed 
        ///     3. The result collection is converted as Name value pairs and
        ///        is reurned.
        /// </summary>
        /// <param name="runspacePool">Poweshell , Runspace, RunspacePool </param>
        /// <param name="xenAppConnectionParams">XenAppConnectionParams object.</param>
        /// <param name="commandParameters">Command Parameters for the command.</param>
        /// <returns>Collection object that contains the Dictionary objects</returns>
        public override List<Dictionary<string, string>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> commandParameters)
        {
            log.Verbose("Creating power shell to execute command");

            using (PowerShell powerShell = CreatePowerShell(runspacePool))
            {
                log.Verbose("Sucessfully created powershell object");        

                log.Verbose("Loading command with parameters");

                log.Verbose("Retrieving application icon information");
                // The caller's commandParameters are used as given for the group query and are then
                // cleared and reused inside the loop, so the caller sees them altered afterwards.
                List<Dictionary<String, String>> deliveryGroups = executePowerShellCommand(Const.GET_XENDESKTOP_DELIVERYGROUP, commandParameters, powerShell, xenAppConnectionParams);

                List<Dictionary<String, String>> users = new List<Dictionary<String, String>>();
          
                // With no groups returned the loop does not run and an empty list is returned.
                foreach (Dictionary<String, String> deliveryGroup in deliveryGroups)
                {
                    commandParameters.Clear();
                    // Every group row must carry a Uid value or the indexer throws; Clear must come
                    // first, since Add throws on a key that is already present.
                    commandParameters.Add(Const.DESKTOP_GROUP_UID, deliveryGroup[Const.UID]);
                    log.Verbose("Retrieving application and desktop group UID information to retrieve user information");
                    List<Dictionary<String, String>> groupUsers =
                        executePowerShellCommand(Const.XENDESKTOP_USERS, commandParameters, powerShell, xenAppConnectionParams);
                    // Rows from different groups are not tagged with their group here, so any link
                    // back to a group has to come from the rows the user command itself returns.
                    users.AddRange(groupUsers);
                }
                return users;
            }
        }
    }
}
