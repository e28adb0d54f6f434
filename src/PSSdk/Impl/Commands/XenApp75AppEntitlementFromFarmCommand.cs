/*
 * Builds the list of users and groups entitled to applications by running a chain of PowerShell
 * commands through one PowerShell instance. Execute fetches the applications and then picks a
 * source for each one: the application's own included-user fields when its user filter is on, the
 * user filters of its associated application groups, or the users of its first delivery group.
 * Every command goes through executePowerShellCommand, which points the inherited commandName and
 * parameters fields at that command's manifest entry before loading and invoking it. The helpers
 * clear and refill the caller's commandParameters dictionary between commands. Each source yields
 * one dictionary whose INCLUDED_USERS value joins suffixed users and groups with the delimiter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Text;
using HznXenIntegrationBroker.Common;
using System.Management.Automation;

namespace HznXenIntegrationBroker.PSSdk.Impl.Commands
{
    /// <summary>
    /// Class to perform actions to connect with XenApp and retreive app entitlement information
    /// </summary>
    public class XenApp75AppEntitlementFromFarmCommand : XARemotingXenAppCommand
    {
        private static Logger log = Logger.getLogger(typeof(XenApp75AppEntitlementFromFarmCommand).FullName);

        /// <summary>
        ///   Constructor 
        /// </summary>
        /// <param name="commandName">Sdk Command Name</param>
        /// <param name="parameters">Sdk Command Parameters</param>
        public XenApp75AppEntitlementFromFarmCommand(String commandName, Dictionary<String, String> parameters)
            : base(commandName, parameters)
        {
        }

        /// <summary>
        ///   Constructor 
        /// </summary>
        /// <param name="commandInfo">Command Information as Content from Manifest</param>
       public XenApp75AppEntitlementFromFarmCommand(Dictionary<String, String> commandInfo)
           : this(XARemotingXenAppCommand.getCommandName(commandInfo), commandInfo)
       {
       }


        /// <summary>
        ///   Execute the power shell instance for the specified commands
        /// </summary>
        /// <param name="commandKey">Command key</param>
        /// <param name="commandParameters">Command parameters</param>
        /// <param name="powerShell">Power Shell instance</param>
        /// <param name="xenAppConnectionParams">XenAppConnectionParams</param>
        /// <returns>list</returns>
        private List<Dictionary<String, String>> executePowerShellCommand(String commandKey, Dictionary<String, String> commandParameters, PowerShell powerShell, XenAppConnectionParams xenAppConnectionParams)
        {
            // Looks the command up by key in the shared command loader, so each call can run a
            // different manifest command on the same PowerShell instance.
            Dictionary<String, String> commandManifest = CommandLoader.GetCommandLoader().GetCommand(commandKey);
        

            // Overwrites the inherited commandName and parameters before LoadCommand runs. After
            // any call these fields hold the metadata of the last command executed, not the one
            // this instance was built with.
            commandName = commandManifest[Const.COMMAND_NAME_KEY];
            parameters = commandManifest; // Assign Command meta data

            // Clear Command service
            powerShell.Commands.Clear();
            // Load the command with respective paramters including command specific paramters
            LoadCommand(powerShell, xenAppConnectionParams, commandParameters);

            //Invoke Power Shell Command
            return InvokeCommand(powerShell);

        }

        /// <summary>
        ///   Retrieve the users or user groups based on the filter
        /// </summary>
        /// <param name="appParamters">Application Parameters</param>
        /// <returns> List Of users and User Groups separated by the $ delimter</returns>
        private List<Dictionary<String, String>> retrieveIncludedUsers(Dictionary<String, String> appParamters)
        {
            // The three fields are split into parallel arrays, so index i refers to the same entry
            // in each. The full-name and name arrays must have at least as many entries as the UPN
            // array, or the first loop throws IndexOutOfRangeException. An empty field splits into
            // a single empty entry.
            String[] appDeliveredUserNameArray = appParamters[Const.ASSOCIATED_USER_NAME].Split(Const.DOLLAR_DELIMITER);
            String[] appDeliveredUserUPNArray = appParamters[Const.ASSOCIATED_USER_UPN].Split(Const.DOLLAR_DELIMITER);
            String[] appDeliveredUserFullNamesArray = appParamters[Const.ASSOCIATED_USER_FULL_NAMES].Split(Const.DOLLAR_DELIMITER);
            StringBuilder includedUsersSB = new StringBuilder();

            // i is declared outside the loops so the second loop resumes where the first stopped.
            int i =0; // Variable to used across loops to keep track of the index
            // Walks only the positions that have a UPN slot. An entry with an empty full name is
            // skipped entirely, whatever its name or UPN.
            for (; i < appDeliveredUserUPNArray.Count(); i++)
            {
                if (!String.IsNullOrEmpty(appDeliveredUserFullNamesArray[i]))
                {

                    // With no UPN, a non-empty name is treated as a group. With a UPN, the UPN,
                    // not the name, is emitted with the user suffix, but only if the name is also
                    // non-empty.
                    if (String.IsNullOrEmpty(appDeliveredUserUPNArray[i]))
                    {
                        if (!String.IsNullOrEmpty(appDeliveredUserNameArray[i]))
                        {
                            includedUsersSB.Append(appDeliveredUserNameArray[i] + Const.ENTITLEMENT_GROUP); // Appending group suffix to the respective group
                            includedUsersSB.Append(Const.DOLLAR_APPENDER);
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(appDeliveredUserNameArray[i]))
                        {
                            includedUsersSB.Append(appDeliveredUserUPNArray[i] + Const.ENTITLEMENT_USER); // Appending user suffix to the respective user
                            includedUsersSB.Append(Const.DOLLAR_APPENDER);
                        }
                    }
                }
            }

            // Names beyond the UPN count have no UPN or full name to check, so each non-empty one
            // is added as a group. Example: if the name field splits into three entries and the
            // UPN field into two, the third name is always emitted as a group.
            for (; i < appDeliveredUserNameArray.Count(); i++)
            {
                if (!String.IsNullOrEmpty(appDeliveredUserNameArray[i]))
                {
                    includedUsersSB.Append(appDeliveredUserNameArray[i] + Const.ENTITLEMENT_GROUP); // Appending group suffix to the respective group
                    includedUsersSB.Append(Const.DOLLAR_APPENDER);
                }
            }

            // TrimEnd removes the trailing delimiter left by the last append. If nothing was
            // added, the value is an empty string.
            log.Info("IncludedUsers = " + includedUsersSB.ToString().TrimEnd(Const.DOLLAR_DELIMITER));
            List<Dictionary<String, String>> results = new List<Dictionary<string, string>>();
            Dictionary<String, String> includedUsers = new Dictionary<String, String>();

            // Wraps the joined string in a single-entry list so it has the same shape as the
            // PowerShell command results.
            includedUsers.Add(Const.INCLUDED_USERS, includedUsersSB.ToString().TrimEnd(Const.DOLLAR_DELIMITER));

            results.Add(includedUsers);
            return results;

            
        }

       /// <summary>
       ///   Method overriden from connector to specify user that needs to be processed along with the list of users.
       /// </summary>
       /// <param name="runspacePool">Runspace where the powershell commands are actually executed</param>
       /// <param name="xenAppConnectionParams">Session specific parameters to connect to XenApp</param>
       /// <param name="commandParameters">Command parameters</param>
       /// <returns>List of users</returns>
        public override List<Dictionary<String, String>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<String, String> commandParameters)
        {   
            
                
                    // Execute runs the application query with the caller's parameters. The helpers
                    // called below then clear that same dictionary and reuse it, so the caller's
                    // commandParameters are changed by this method.
                    log.Verbose("Creating power shell to execute command");

                    // Create power shell object
                    using (PowerShell powerShell = CreatePowerShell(runspacePool))
                    {

                        log.Verbose("Sucessfully created powershell object");
                        log.Verbose("Loading command with parameters");
                        log.Verbose("Retrieving application icon information");


                        // Get the application
                        List<Dictionary<String, String>> appParamters = executePowerShellCommand(Const.GET_XENDESKTOP_APPLICATION, commandParameters, powerShell, xenAppConnectionParams);

                        // Collects one or more entitlement dictionaries per application, in the
                        // order the applications were returned.
                        List<Dictionary<String, String>> AppEntitlements = new List<Dictionary<String, String>>();

                        foreach (Dictionary<String, String> appParamter in appParamters)
                        {

                            // Indexing without a key check means an application result lacking
                            // this field throws KeyNotFoundException. Only a case-insensitive
                            // "TRUE" selects the filter path; any other value falls through to
                            // group lookup.
                            String UserFilterEnabled = appParamter[Const.USER_FILTER_ENABLED];

                            if (UserFilterEnabled.Equals("TRUE", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // If User Filter has been enabled then add the users specified
                                AppEntitlements.AddRange(retrieveIncludedUsers(appParamter));
                            }
                            else
                            {
                            
                                String associatedApplicationGroupUid = null;

                                // The application-group field is optional. A missing key and an
                                // empty value both lead to the delivery-group path.
                                if (appParamter.ContainsKey(Const.ASSOCIATED_APPLICATION_GROUP_UID))
                                {
                                    associatedApplicationGroupUid = appParamter[Const.ASSOCIATED_APPLICATION_GROUP_UID];
                                }

                                List<Dictionary<String, String>> appGroupEntitlements;

                                if (!String.IsNullOrEmpty(associatedApplicationGroupUid))
                                {
                                    appGroupEntitlements = GetEntitlementsForApplicationGroup(xenAppConnectionParams, commandParameters, powerShell, associatedApplicationGroupUid, appParamter);
                                }
                                else
                                {
                                    appGroupEntitlements = GetEntitlementsFromDeliveryGroup(xenAppConnectionParams,
                                        commandParameters, powerShell, appParamter);
                                }

                                AppEntitlements.AddRange(appGroupEntitlements);
                                    
                            }
                        
                }
                        return AppEntitlements;
                    }
        }

        /// <summary>
        /// Splits the desktop group field but uses only its first entry. The lookup therefore
        /// covers one delivery group even when several are listed.
        /// </summary>
        private List<Dictionary<string, string>> GetEntitlementsFromDeliveryGroup(XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> commandParameters, PowerShell powerShell, Dictionary<string, string> appParamters)
        {
            String[] desktopGroupUID = appParamters[Const.ASSOCIATED_DESKTOP_GROUP_UID].Split(Const.DOLLAR_DELIMITER);
            // Clears the shared dictionary so parameters from the previous command are not passed
            // to the users command.
            commandParameters.Clear();
            commandParameters.Add(Const.DESKTOP_GROUP_UID, desktopGroupUID[0]);

            log.Verbose("Retrieving application and desktop group UID information to retrieve user information");

            //Retrieve users
            return executePowerShellCommand(Const.XENDESKTOP_USERS, commandParameters, powerShell, xenAppConnectionParams);
        }

        /// <summary>
        /// Merges entitlements across every application group listed for the application, so a user
        /// or group entitled through several groups appears once.
        /// </summary>
        private List<Dictionary<string, string>> GetEntitlementsForApplicationGroup(XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> commandParameters, PowerShell powerShell, String associatedApplicationGroupUids, Dictionary<string, String> appParamters)
        {
            String[] appGroupUIDs = associatedApplicationGroupUids.Split(Const.DOLLAR_DELIMITER);
            log.Verbose("Retrieving application and desktop group enetitlements for each application group");
            HashSet<string> userEntitlements = new HashSet<string>();
            HashSet<string> groupEntitlements = new HashSet<string>();
            String[] usersGroups = null;
            foreach (String appGroupUID in appGroupUIDs)
            {
                // Resets the parameters for each group so only that group's UID is sent.
                commandParameters.Clear();
                commandParameters.Add(Const.UID, appGroupUID);
                // Only the first returned row is read below. An empty result throws
                // ArgumentOutOfRangeException.
                List<Dictionary<String,String>> appGroupParamters = executePowerShellCommand(Const.GET_XENDESKTOP_APPLICATION_GROUP, commandParameters, powerShell, xenAppConnectionParams);

                // A group with its user filter on contributes the users from its own fields. The
                // joined string is split back into suffixed entries so they can be merged.
                if (appGroupParamters[0][Const.USER_FILTER_ENABLED].Equals("TRUE", StringComparison.CurrentCultureIgnoreCase))
                {
                    List<Dictionary<string, string>> appAccessUsers = retrieveIncludedUsers(appGroupParamters[0]);
                    usersGroups = appAccessUsers[0][Const.INCLUDED_USERS].Split(Const.DOLLAR_DELIMITER);
                    PopulateUsersAndGroupSet(userEntitlements, groupEntitlements, usersGroups);
                }
                else
                {

                    // Without a group filter, users come from the application's delivery group,
                    // not from the group itself. Every unfiltered group in the loop therefore
                    // repeats the same lookup. The code reads INCLUDED_USERS from the first row of
                    // the users command result.
                    List<Dictionary<String, String>> deliveryGroupUsers = GetEntitlementsFromDeliveryGroup(xenAppConnectionParams,
                        commandParameters, powerShell, appParamters);
                    usersGroups =
                        deliveryGroupUsers[0][Const.INCLUDED_USERS].Split(Const.DOLLAR_DELIMITER);
                    PopulateUsersAndGroupSet(userEntitlements, groupEntitlements, usersGroups);
                }
            }

            return PrepareAppEntitlementsList(userEntitlements, groupEntitlements);
        }

        /// <summary>
        /// Rebuilds the joined string from the merged sets: all users with the user suffix first,
        /// then all groups with the group suffix. Order inside each part follows HashSet
        /// enumeration, which is not guaranteed to be insertion order. Empty sets give an empty
        /// string.
        /// </summary>
        private static List<Dictionary<string, string>> PrepareAppEntitlementsList(HashSet<string> userEntitlementSet, HashSet<string> groupEntitlementSet)
        {
            List<Dictionary<String, String>> listOfEntitlements = new List<Dictionary<string, string>>();

            StringBuilder entitledUsersList = new StringBuilder();
            foreach (var userEntitlement in userEntitlementSet)
            {
                entitledUsersList.Append(userEntitlement + Const.ENTITLEMENT_USER); // Appending user suffix to the respective user
                entitledUsersList.Append(Const.DOLLAR_APPENDER);
            }
            foreach (var groupEntitlement in groupEntitlementSet)
            {
                entitledUsersList.Append(groupEntitlement + Const.ENTITLEMENT_GROUP); // Appending group suffix to the respective group
                entitledUsersList.Append(Const.DOLLAR_APPENDER);
            }
            Dictionary<String, String> includedUsers = new Dictionary<String, String>();
            includedUsers.Add(Const.INCLUDED_USERS, entitledUsersList.ToString().TrimEnd(Const.DOLLAR_DELIMITER));
            listOfEntitlements.Add(includedUsers);
            return listOfEntitlements;
        }

        /// <summary>
        /// Sorts suffixed entries back into bare user and group names. Entries with neither suffix,
        /// such as the empty entry from splitting an empty string, are dropped.
        /// </summary>
        private static void PopulateUsersAndGroupSet(HashSet<string> userEntitlementSet, HashSet<string> groupEntitlementSet, String[] usersGroups)
        {
            foreach (string usersGroup in usersGroups)
            {
                // The user suffix is tested first, so an entry containing both suffixes counts as
                // a user.
                if (usersGroup.Contains(Const.ENTITLEMENT_USER))
                {
                    // Keeps only the text before the first ':', or the whole entry if it has no
                    // colon. PrepareAppEntitlementsList adds the suffix back afterwards.
                    userEntitlementSet.Add(usersGroup.Split(':')[0]);
                }
                else if (usersGroup.Contains(Const.ENTITLEMENT_GROUP))
                {
                    groupEntitlementSet.Add(usersGroup.Split(':')[0]);
                }
            }
        }
    }
}
