/*
 * Lists the desktops of every XenDesktop delivery group using one PowerShell. Execute first runs
 * the delivery-group cmdlet with the caller's parameters, then for each group runs the static or
 * shared desktop cmdlet filtered by the group UID, copies the group's enable flag onto each
 * desktop and fills an empty published name from the group. Each cmdlet swap reloads commandName
 * and parameters from CommandLoader, and commandParameters is cleared and reused, so when any
 * group exists the caller's dictionary ends holding only the last group UID.
 */
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using HznXenIntegrationBroker.Common;
using System.Management.Automation;
using System;

namespace HznXenIntegrationBroker.PSSdk.Impl.Commands
{
    public class XenApp75DesktopFarmCommand : XARemotingXenAppCommand
    {
        private static Logger log = Logger.getLogger(typeof(XenApp75DesktopFarmCommand).FullName);

        public XenApp75DesktopFarmCommand(string commandName, Dictionary<string, string> parameters)
            : base(commandName, parameters)
        {
        }

        public XenApp75DesktopFarmCommand(Dictionary<string, string> commandInfo)
            : this(XARemotingXenAppCommand.getCommandName(commandInfo), commandInfo)
        {

        }

        // separate method to avoid unnecessary LoadCommand method duplication when loading the command inside Execute method
        private List<Dictionary<string, string>> executePowerShellCommand(string commandKey, 
            Dictionary<string, string> commandParameters, 
            PowerShell powerShell, 
            XenAppConnectionParams xenAppConnectionParams)
        {
            // Clearing Commands before loading keeps each cmdlet in its own pipeline instead of
            // appending it to the previous one; results are not paged.
            Dictionary<string, string> commandInfo = CommandLoader.GetCommandLoader().GetCommand(commandKey);
            commandName = commandInfo[Const.COMMAND_NAME_KEY];
            parameters = commandInfo;
            powerShell.Commands.Clear();
            LoadCommand(powerShell, xenAppConnectionParams, commandParameters);
            return InvokeCommand(powerShell);
        }

        // separate method to avoid unnecessary LoadCommand method duplication when loading the command inside for loop iterations
        private List<Dictionary<string, string>> retrieveCitrixDesktopList(List<Dictionary<string, string>> deliveryGroupList, 
            Dictionary<string, string> commandParameters, 
            XenAppConnectionParams xenAppConnectionParams, 
            PowerShell powerShell)
        {
            List<Dictionary<string, string>> dgList = new List<Dictionary<string, string>>();

            foreach (Dictionary<string, string> deliveryGroup in deliveryGroupList)
            {
                // Each group record must have UID, DESKTOP_KIND and ENABLE, plus PUBLISHED_NAME
                // whenever a desktop lacks one, or the indexers throw.
                string uid = deliveryGroup[Const.UID];
                string dgDesktopKind = deliveryGroup[Const.DESKTOP_KIND];

                commandParameters.Clear();
                commandParameters.Add(Const.DESKTOP_GROUP_UID, uid);

                // A case-insensitive match on STATIC_DELIVERY_GROUP selects the static desktop
                // cmdlet; any other kind uses the shared desktop cmdlet.
                if (dgDesktopKind.Equals(Const.STATIC_DELIVERY_GROUP, StringComparison.CurrentCultureIgnoreCase))
                {
                    List<Dictionary<string, string>> staticDesktopList = executePowerShellCommand(Const.GET_ALL_XENDESKTOP_STATIC_DESKTOPS, commandParameters, powerShell, xenAppConnectionParams);
                    foreach (Dictionary<string, string> staticDesktop in staticDesktopList)
                    {
                        // The group's flag overwrites the desktop's value, so a group with ENABLE
                        // "False" marks every one of its desktops "False".
                        staticDesktop[Const.ENABLE] = deliveryGroup[Const.ENABLE];
                        // A desktop with a null or empty published name takes the group's; a
                        // non-empty one keeps its own.
                        if (String.IsNullOrEmpty(staticDesktop[Const.PUBLISHED_NAME]))
                        {
                            staticDesktop[Const.PUBLISHED_NAME] = deliveryGroup[Const.PUBLISHED_NAME];
                        }
                    }
                    dgList.AddRange(staticDesktopList);
                }
                else
                {
                    List<Dictionary<string, string>> desktopList = executePowerShellCommand(Const.GET_ALL_XENDESKTOP_DESKTOPS, commandParameters, powerShell, xenAppConnectionParams);
                    foreach (Dictionary<string, string> desktop in desktopList)
                    {
                        desktop[Const.ENABLE] = deliveryGroup[Const.ENABLE];
                        if (String.IsNullOrEmpty(desktop[Const.PUBLISHED_NAME]))
                        {
                            desktop[Const.PUBLISHED_NAME] = deliveryGroup[Const.PUBLISHED_NAME];
                        }
                    }
                    dgList.AddRange(desktopList);
                }
            }
            return dgList;
        }

        public override List<Dictionary<string, string>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> commandParameters)
        {
            log.Verbose("Creating power shell to execute command");
            using (PowerShell powerShell = CreatePowerShell(runspacePool))
            {
                log.Verbose("Sucessfully created powershell object");
                log.Verbose("Loading command with parameters");
                log.Verbose("Retrieving application icon information");

                // Step 1: Retrieve deliveryGroupList
                List<Dictionary<string, string>> deliveryGroupList = executePowerShellCommand(Const.XENDESKTOP_DELIVERY_GROUPS, commandParameters, powerShell, xenAppConnectionParams);

                // Step 2: Retrieve the desktop list
                List<Dictionary<string, string>> desktops = retrieveCitrixDesktopList(deliveryGroupList, commandParameters, xenAppConnectionParams, powerShell);

                // Desktops come back grouped in delivery-group order; with no groups the list is
                // empty.
                return desktops;
            }
        }
    }
}
