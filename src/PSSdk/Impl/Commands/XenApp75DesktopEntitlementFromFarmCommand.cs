/*
 * Collects the users entitled to one XenDesktop desktop by chaining cmdlets on a single
 * PowerShell. Execute reads the delivery group's desktop kind, picks the static or shared desktop
 * lookup from it, and for each desktop returned takes users either from its own included-user
 * list, when that filter is enabled, or from the delivery group's user records merged without
 * duplicates. Each step reloads commandName and parameters from CommandLoader and clears the
 * shared commandParameters dictionary, so the steps must run in this order and the caller's
 * dictionary is left changed.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using HznXenIntegrationBroker.Common;
using System.Text;

namespace HznXenIntegrationBroker.PSSdk.Impl.Commands
{
    /// <summary>
    /// This class queries Xenapp loadbalancing point and retrives back all entitlements against given desktop.
    /// </summary>
    public class XenApp75DesktopEntitlementFromFarmCommand : XARemotingXenAppCommand
    {
        private static Logger log = Logger.getLogger(typeof(XenApp75DesktopEntitlementFromFarmCommand).FullName);

        public XenApp75DesktopEntitlementFromFarmCommand(string commandName, Dictionary<string, string> parameters)
            : base(commandName, parameters)
        {
        }

        public XenApp75DesktopEntitlementFromFarmCommand(Dictionary<string, string> commandInfo)
            : this(XARemotingXenAppCommand.getCommandName(commandInfo), commandInfo)
        {

        }

        // separate method to avoid unnecessary LoadCommand method duplication when loading the command inside Execute method
        private List<Dictionary<string, string>> executePowerShellCommand(string commandKey,
            Dictionary<string, string> commandParameters,
            PowerShell powerShell,
            XenAppConnectionParams xenAppConnectionParams)
        {
            // Retargets this object at another configured cmdlet; clearing Commands first keeps
            // the new cmdlet from being appended after the previous one in the same pipeline.
            Dictionary<string, string> commandInfo = CommandLoader.GetCommandLoader().GetCommand(commandKey);
            commandName = commandInfo[Const.COMMAND_NAME_KEY];
            parameters = commandInfo;
            powerShell.Commands.Clear();
            LoadCommand(powerShell, xenAppConnectionParams, commandParameters);
            // Results are not paged here, even when the connection parameters set record limits.
            return InvokeCommand(powerShell);
        }

        public override List<Dictionary<string, string>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> commandParameters)
        {
            log.Verbose("Creating power shell to execute command");
            using (PowerShell powerShell = CreatePowerShell(runspacePool))
            {
                log.Verbose("Sucessfully created powershell object");
                log.Verbose("Loading command with parameters");

                // Both keys must be present or the indexer throws; they are read before the
                // dictionary is cleared and reused for the group query.
                string desktopUid = commandParameters[Const.UID];
                string deliveryGroupUid = commandParameters[Const.DELIVERY_GROUP_UID];
                commandParameters.Clear();
                commandParameters.Add(Const.UID, deliveryGroupUid);

                List<Dictionary<string, string>> desktopGroupDetailList = executePowerShellCommand(Const.GET_XENDESKTOP_DELIVERYGROUP_WITH_UID, commandParameters, powerShell, xenAppConnectionParams);
                // Defaults to shared when no group is returned; if several come back, the last
                // one's kind wins.
                string desktopKind = Const.SHARED_DESKTOP;
                foreach (Dictionary<string, string> desktopGroupDetail in desktopGroupDetailList)
                    desktopKind = desktopGroupDetail[Const.DESKTOP_KIND];

                string command = Const.GET_XENDESKTOP_DESKTOP;
                // Only a case-insensitive match on STATIC_DELIVERY_GROUP switches to the static
                // desktop lookup.
                if (desktopKind.Equals(Const.STATIC_DELIVERY_GROUP, StringComparison.CurrentCultureIgnoreCase))
                {
                    command = Const.GET_XENDESKTOP_STATIC_DESKTOP;
                }

                commandParameters.Clear();
                commandParameters.Add(Const.UID, desktopUid);
                List<Dictionary<string, string>> desktopRelatedDetail = executePowerShellCommand(command, commandParameters, powerShell, xenAppConnectionParams);


                List<Dictionary<string, string>> entitlementReturned = new List<Dictionary<string, string>>();
                foreach (Dictionary<string, string> result in desktopRelatedDetail)
                {
                    // Each result must carry the filter flag; "True" in any case counts as
                    // enabled, and any other text, including the empty string for a null value,
                    // falls back to the delivery group's users.
                    string includeUsersFilterEnabled = result[Const.INCLUDED_USER_FILTER_ENABLED];
                    if (includeUsersFilterEnabled.Equals("TRUE", StringComparison.CurrentCultureIgnoreCase))
                    {
                        Dictionary<string, string> newEntitlementReturned = GetEntitlementsFromDesktop(result);
                        entitlementReturned.Add(newEntitlementReturned);
                    }
                    else
                    {
                        // commandParameters is passed on and cleared again inside, so it no longer
                        // holds the desktop UID after this call.
                        List<Dictionary<string, string>> newEntitlementReturned = GetEntitlementsFromDeliveryGroup(xenAppConnectionParams, commandParameters, powerShell, result);
                        entitlementReturned.AddRange(newEntitlementReturned);
                    }
                }
                return entitlementReturned;
            }
        }

        /// <summary>
        /// This is to retrieve all the user specified as part of Delivery Group in case, included user filter is not enabled. 
        /// </summary>
        /// <param name="xenAppConnectionParams"></param>
        /// <param name="commandParameters"></param>
        /// <param name="powerShell"></param>
        /// <param name="desktopParameters"></param>
        /// <returns></returns>
        private List<Dictionary<string, string>> GetEntitlementsFromDeliveryGroup(XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> commandParameters, PowerShell powerShell, Dictionary<string, string> desktopParameters)
        {
            // Only the part before the first DOLLAR_DELIMITER serves as the group UID; a value
            // with no delimiter is used whole.
            string[] split = desktopParameters[Const.DELIVERY_GROUP_UID].Split(Const.DOLLAR_DELIMITER);
            commandParameters.Clear();
            commandParameters.Add(Const.DESKTOP_GROUP_UID, split[0]);
            log.Verbose("Retrieving desktop group UID information to retrieve user information");
            List<Dictionary<string, string>> users = executePowerShellCommand(Const.XENDESKTOP_USERS, commandParameters, powerShell, xenAppConnectionParams);
            List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
            // The set merges users listed by several records so each appears once; its enumeration
            // order need not match input order.
            HashSet<string> userHash = new HashSet<string>();
            foreach (Dictionary<string, string> item in users)
            {
                // Each user record must have INCLUDED_USERS; an empty value splits into one empty
                // string, which is added to the set as well.
                string[] userEntitlementArray = item[Const.INCLUDED_USERS].Split(Const.DOLLAR_DELIMITER);
                foreach (string user in userEntitlementArray)
                {
                    userHash.Add(user);
                }
            }

            // The set is rejoined into one delimited string and trailing DOLLAR_DELIMITER
            // characters are trimmed from its end.
            StringBuilder builder = new StringBuilder();
            foreach (string userUID in userHash)
            {
                builder.Append(userUID);
                builder.Append(Const.DOLLAR_APPENDER);
            }
            Dictionary<string, string> includedUsers = new Dictionary<string, string>();
            includedUsers.Add(Const.INCLUDED_USERS, builder.ToString().TrimEnd(Const.DOLLAR_DELIMITER));
            // The result always holds exactly one dictionary; with no users INCLUDED_USERS is an
            // empty string.
            result.Add(includedUsers);
            return result;
        }

        /// <summary>
        /// This is to retrieve all the user specified as part of included user filter in case, included user filter is enabled. 
        /// </summary>
        /// <param name="desktopParameters"></param>
        /// <returns></returns>
        private Dictionary<string, string> GetEntitlementsFromDesktop(Dictionary<string, string> desktopParameters)
        {
            Dictionary<string, string> desktopUserDictionary = new Dictionary<string, string>();

            // Only the included-user list is copied, so both branches return the same single-key
            // shape; a missing key throws.
            desktopUserDictionary[Const.INCLUDED_USERS] = desktopParameters[Const.INCLUDED_USERS];
            return desktopUserDictionary;
        }
    }
}
