namespace HznXenIntegrationBroker.PSSdk.Impl.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using HznXenIntegrationBroker.Common;

    /// <summary>
    /// Lists delivery groups that offer desktops, skipping app-only groups, and adds a BrowserName
    /// entry to each row it returns.
    /// </summary>
    public class XenApp75DeliveryGroupFarmCommand : XARemotingXenAppCommand
    {
        private static Logger log = Logger.getLogger(typeof(XenApp75DeliveryGroupFarmCommand).FullName);

        public XenApp75DeliveryGroupFarmCommand(String commandName,
            Dictionary<String, String> parameters)
            : base(commandName, parameters)
        {
        }

        /// <summary>
        ///     Constructs a new instance of a PSSdk command using the commandInfo as its take-off point.
        /// </summary>
        /// <param name="commandInfo"></param>
        public XenApp75DeliveryGroupFarmCommand(Dictionary<String, String> commandInfo)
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
            // Looks up the command by key; the next line throws KeyNotFoundException if the
            // definition lacks a CommandName entry.
            Dictionary<String, String> command = CommandLoader.GetCommandLoader().GetCommand(commandKey);
            // Replaces the instance's command name and parameters with the looked-up command, so
            // LoadCommand below acts on it rather than on the one the instance was built with.
            this.commandName = command[Const.COMMAND_NAME_KEY];
            this.parameters = command;

            // Clearing lets one PowerShell object run the group query and every per-group
            // entitlement query in turn.
            powerShell.Commands.Clear();
            LoadCommand(powerShell, xenAppConnectionParams, commandParameters);
            return InvokeCommand(powerShell);
        }
     
        /// <summary>
        ///     This is method executes the command.
        ///     There are two parts
        ///     1.Retrieve RunSpacePool is retrieved from scripting context.
        ///     2.CmdLets are executed 
        ///     3. The result collection is converted as Name value pairs and
        ///        is reurned.
        /// </summary>
        /// <param name="runspacePool">Poweshell , Runspace, RunspacePool </param>
        /// <param name="xenAppConnectionParams">XenAppConnectionParams object.</param>
        /// <param name="commandParameters">Command Parameters for the command.</param>
        /// <returns>Collection object that contains the Dictionary objects</returns>
        public override List<Dictionary<string, string>> Execute(RunspacePool runspacePool, 
            XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> commandParameters)
        {
            log.Verbose("Creating power shell to execute command");

            using (PowerShell powerShell = CreatePowerShell(runspacePool))
            {
                log.Verbose("Sucessfully created powershell object");

                log.Verbose("Loading command with parameters");

                log.Verbose("Retrieving application icon information");
                // The caller's commandParameters feed this first query only; they are cleared and
                // rewritten for each non-static group below.
                List<Dictionary<String, String>> deliveryGroups = executePowerShellCommand(Const.XENDESKTOP_DELIVERY_GROUPS, commandParameters, powerShell, xenAppConnectionParams);
                List<Dictionary<String, String>> desktopGroups = new List<Dictionary<string, string>>();

                String deliveryType;
                String desktopKind;
                foreach (Dictionary<string, string> deliveryGroup in deliveryGroups)
                {
                    // Every row must contain DeliveryType and, unless it is AppsOnly, DesktopKind; a
                    // missing key throws KeyNotFoundException. Comparison ignores case, so "appsonly"
                    // is skipped too.
                    deliveryType = deliveryGroup[Const.DELIVERY_TYPE];
                    if (!deliveryType.Equals(Const.DELIVERYGROUPS_ONLY_APPLICATION, StringComparison.CurrentCultureIgnoreCase))
                    {
                        desktopKind = deliveryGroup[Const.DESKTOP_KIND];
                        // Private (static) groups get an empty BrowserName without a further remote
                        // call; only other kinds query entitlements.
                        if (desktopKind.Equals(Const.STATIC_DELIVERY_GROUP, StringComparison.CurrentCultureIgnoreCase))
                        {
                            deliveryGroup.Add(Const.BROWSER_NAME, "");
                        }
                        else
                        {
                            commandParameters.Clear();
                            // Clear must precede Add, since Add throws when desktopUid is already
                            // present from a previous group.
                            commandParameters.Add("desktopUid", deliveryGroup[Const.UID]);
                            log.Verbose("Retrieving application and desktop group UID information to retrieve user information");
                            List<Dictionary<String, String>> entitlements =
                                executePowerShellCommand(Const.XENDESKTOP_DELIVERY_GROUP_ENTITLEMENT, commandParameters, powerShell, xenAppConnectionParams);

                            // When the entitlement query returns no rows, the group is still added but
                            // has no BrowserName key, so consumers cannot rely on that key being
                            // present.
                            if (entitlements.Count > 0)
                            {
                                // Only the first entitlement row is used; any others are ignored.
                                Dictionary<string, string> entitlement = entitlements[0];
                                if (entitlement == null)
                                {
                                    // A null first row drops the whole group from the result, because
                                    // continue skips the Add below.
                                    continue;
                                }

                                if (entitlement.ContainsKey(Const.BROWSER_NAME))
                                {
                                    // Add throws if the group row already holds a BrowserName key from
                                    // the farm query.
                                    deliveryGroup.Add(Const.BROWSER_NAME, entitlement[Const.BROWSER_NAME]);
                                }
                                else
                                {
                                    deliveryGroup.Add(Const.BROWSER_NAME, "");
                                }
                                log.Verbose("Browser Name : " + deliveryGroup[Const.BROWSER_NAME]);
                            }
                        }
                        // Both Private groups and queried groups reach this line; only AppsOnly groups
                        // and null-entitlement groups are left out.
                        desktopGroups.Add(deliveryGroup);
                    }
                }

                return desktopGroups;

            }
        }
    }
}
