using HznXenIntegrationBroker.Common;
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace HznXenIntegrationBroker.PSSdk.Impl.Commands
{
    /// <summary>
    /// Class to perform actions to connect with XenApp and retreive app icon information
    /// </summary>
    public class XenApp75AppIconFromFarmCommand : XARemotingXenAppCommand
    {
        private static Logger log = Logger.getLogger(typeof(XenApp75AppIconFromFarmCommand).FullName);

        /// <summary>
        ///   Constructor 
        /// </summary>
        /// <param name="commandName">Sdk Command Name</param>
        /// <param name="parameters">Sdk Command Parameters</param>
        public XenApp75AppIconFromFarmCommand(String commandName, Dictionary<String, String> parameters)
            : base(commandName, parameters) { 
        }

       /// <summary>
        ///   Constructor 
        /// </summary>
        /// <param name="commandInfo">Command Information as Content from Manifest</param>
       public XenApp75AppIconFromFarmCommand(Dictionary<String, String> commandInfo) : this(XARemotingXenAppCommand.getCommandName(commandInfo), commandInfo)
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
            // The manifest is looked up by key; an unknown key fails here before PowerShell runs.
            Dictionary<String, String> commandManifest = CommandLoader.GetCommandLoader().GetCommand(commandKey);
        

            // These base-class fields are replaced on each call, so later loading and invoking use
            // this command's metadata rather than the constructor's.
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
       ///   Method overriden from connector to specify icon information
       /// </summary>
       /// <param name="runspacePool">Runspace where the powershell commands are actually executed</param>
       /// <param name="xenAppConnectionParams">Session specific parameters to connect to XenApp</param>
       /// <param name="commandParameters">Command parameters</param>
       /// <returns>List of icons</returns>
        public override List<Dictionary<String, String>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<String, String> commandParameters)
        {
                    
                    // Execute first lists the applications, then issues one icon query per
                    // application on the same PowerShell object.
                    log.Verbose("Creating power shell to execute command");

                    // Create power shell object
                    using (PowerShell powerShell = CreatePowerShell(runspacePool))
                    {

                        log.Verbose("Sucessfully created powershell object");
                        log.Verbose("Loading command with parameters");
                        log.Verbose("Retrieving application information");

                        // Get the application
                        List<Dictionary<String, String>> applications = executePowerShellCommand(Const.GET_XENDESKTOP_APPLICATION, commandParameters, powerShell, xenAppConnectionParams);

                        List<Dictionary<String, String>> appIcons = new List<Dictionary<String, String>>();

                        // Icons are appended in application order, so the list lines up with the
                        // applications only if every icon query returns exactly one row.
                        foreach (var application in applications)
                        {
                            // The indexer throws if an application row has no IconUid key.
                            String appIconUid = application[Const.ICON_UID];

                            // The caller's parameter dictionary is cleared and refilled on each pass,
                            // so after Execute it holds only the last icon UID.
                            commandParameters.Clear();
                            commandParameters.Add(Const.UID, appIconUid);

                            log.Verbose("Retrieving application icon information");

                            appIcons.AddRange(executePowerShellCommand(Const.XENDESKTOP_APP_ICON, commandParameters, powerShell, xenAppConnectionParams));
                        }


                        return appIcons;
                    }
        }
    }
}
