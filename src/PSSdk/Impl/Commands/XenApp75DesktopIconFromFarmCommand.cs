namespace HznXenIntegrationBroker.PSSdk.Impl.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using HznXenIntegrationBroker.Common;
    
    /// <summary>
    /// Looks up all delivery groups, then fetches the icon of each by its IconUid and returns the
    /// icon rows in group order.
    /// </summary>
    public class XenApp75DesktopIconFromFarmCommand : XARemotingXenAppCommand
    {
        private static Logger log = Logger.getLogger(typeof(XenApp75DesktopIconFromFarmCommand).FullName);

        public XenApp75DesktopIconFromFarmCommand(String commandName,
            Dictionary<String, String> parameters)
            : base(commandName, parameters)
        {
        }

        /// <summary>
        ///     Constructs a new instance of a PSSdk command using the commandInfo as its take-off point.
        /// </summary>
        /// <param name="commandInfo"></param>
        public XenApp75DesktopIconFromFarmCommand(Dictionary<String, String> commandInfo)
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
            // A missing command definition or CommandName entry throws here before any remote call
            // is made.
            Dictionary<String, String> command = CommandLoader.GetCommandLoader().GetCommand(commandKey);
            this.commandName = command[Const.COMMAND_NAME_KEY];
            this.parameters = command;

            // Removes the commands of the previous call so each icon query runs alone on the
            // shared PowerShell object.
            powerShell.Commands.Clear();
            LoadCommand(powerShell, xenAppConnectionParams, commandParameters);
            return InvokeCommand(powerShell);
        }

        /// <summary>
        ///     This is method executes the command.
        ///     There are two parts
        ///     1.Retrive RunSpacePool is retrieved from scripting context.
        ///     2.CmdLets are executed 
        ///     3. The result collection is converted to Name value pairs and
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

                log.Verbose("Retrieving application information");
                // Uses the caller's parameters for the group query; the loop then clears and rewrites
                // that same dictionary.
                List<Dictionary<String, String>> deliveryGroups = executePowerShellCommand(Const.GET_XENDESKTOP_DELIVERYGROUP, commandParameters, powerShell, xenAppConnectionParams);

                List<Dictionary<String, String>> icons = new List<Dictionary<String, String>>();
         
                foreach (Dictionary<String, String> deliveryGroup in deliveryGroups)
                {
                    // Every group row must have an IconUid entry or the indexer throws and no icons
                    // are returned at all.
                    string deliveryGroupIconUid = deliveryGroup[Const.ICON_UID];
                    commandParameters.Clear();
                    // The icon query is keyed by the icon's Uid, not the group's; groups sharing one
                    // icon yield duplicate icon rows.
                    commandParameters.Add(Const.UID, deliveryGroupIconUid);
                    log.Verbose("Retrieving application icon information");
                    icons.AddRange(executePowerShellCommand(Const.XENDESKTOP_DELIVERY_GROUP_ICON, commandParameters, powerShell, xenAppConnectionParams));
                }
                return icons;
            }
        }
    }
}
