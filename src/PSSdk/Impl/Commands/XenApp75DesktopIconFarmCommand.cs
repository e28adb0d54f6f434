/*
 * Collects icon data for every desktop delivery group: Execute first runs the delivery-group
 * query, then, for each group returned, runs an icon query keyed by that group's icon UID and
 * appends all the rows into one list. Both queries reuse a single PowerShell instance, and each
 * call goes through executePowerShellCommand, which swaps the inherited commandName and parameters
 * before loading. As a result, the command that runs is whichever key was loaded last. The
 * caller's commandParameters dictionary is cleared and rewritten for each group, so it no longer
 * holds its original entries after Execute returns.
 */
using System;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Collections.Generic;
using HznXenIntegrationBroker.Common;
using HznXenIntegrationBroker.ApplicationException;

namespace HznXenIntegrationBroker.PSSdk.Impl.Commands
{
    public class XenApp75DesktopIconFarmCommand : XARemotingXenAppCommand
    {
        static Logger log = Logger.getLogger(typeof(XenApp75DesktopIconFarmCommand).FullName);

        public XenApp75DesktopIconFarmCommand(string commandName, Dictionary<string, string> parameters)
            : base(commandName, parameters)
        {
        }
                
        public XenApp75DesktopIconFarmCommand(Dictionary<string, string> commandInfo)
            : this(getCommandName(commandInfo), commandInfo)
        {
        }

        #region "Private methods"

        /// <summary>
        /// Overwrites the inherited commandName and parameters with the definition looked up by
        /// commandKey, so LoadCommand must come after these assignments; clearing Commands first
        /// keeps a previous query from staying in the pipeline of the reused PowerShell object.
        /// </summary>
        private List<Dictionary<string, string>> executePowerShellCommand(string commandKey, Dictionary<string, string> commandParameters, PowerShell powerShell, XenAppConnectionParams xenAppConnectionParams)
        {
            // Loading the desired command information
            Dictionary<string, string> commandInfo = CommandLoader.GetCommandLoader().GetCommand(commandKey);
            commandName = commandInfo[Const.COMMAND_NAME_KEY];
            parameters = commandInfo;

            // Executing the command
            powerShell.Commands.Clear();
            LoadCommand(powerShell, xenAppConnectionParams, commandParameters);
            return InvokeCommand(powerShell);
        }

        #endregion

        public override List<Dictionary<string, string>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> commandParameters)
        {
            log.Verbose("Creating power shell to execute command");
            using (PowerShell powerShell = CreatePowerShell(runspacePool))
            {
                log.Verbose("Sucessfully created powershell object");

                log.Verbose("Loading command with parameters");
                log.Verbose("Retrieving application information");
                List<Dictionary<string, string>> deliveryGroups = executePowerShellCommand(Const.GET_XENDESKTOP_DELIVERYGROUP_WITH_UID, commandParameters, powerShell, xenAppConnectionParams);
            
                List<Dictionary<string, string>> icons = new List<Dictionary<string, string>>();
                foreach (Dictionary<string,string> deliveryGroup in deliveryGroups)
                {
                    // The Dictionary indexer throws KeyNotFoundException if a returned row lacks
                    // the icon UID column.
                    String iconUid = deliveryGroup[Const.ICON_UID];
                
                    commandParameters.Clear();
                    commandParameters.Add(Const.UID, iconUid);

                    log.Verbose("Retrieving application icon information");
                    icons.AddRange(executePowerShellCommand(Const.XENDESKTOP_DELIVERY_GROUP_ICON, commandParameters, powerShell, xenAppConnectionParams));
                }            

                return icons;
            }
        }
    }
}
