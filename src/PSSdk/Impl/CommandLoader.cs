/*
 * Holds a process-wide library of command definitions, each a string-to-string map stored under a
 * command key, and turns a key plus a server version into an ICommand. GetCommandLoader builds the
 * default instance lazily and fills the library once from configuration. An overload seeds the
 * library with a given map instead, and DestroyCommandLoader clears the instance so the next call
 * builds a fresh one. GetXenAppcommand looks up the definition and hands it to the nested factory
 * helper, which for non-legacy servers calls back into the singleton to decide which command class
 * to create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HznXenIntegrationBroker.Common;
using HznXenIntegrationBroker.PSSdk.Impl.Commands;
using HznXenIntegrationBroker.ApplicationException;

namespace HznXenIntegrationBroker.PSSdk.Impl
{
    public class CommandLoader : ICommandLoader
    {
        /// <summary>
        /// Maps each command key to its parsed definition; GetXenAppcommand passes these exact
        /// instances on, and the nested helper's matching depends on that.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> availableCommands;

        private static Object lockObject = new Object();

        private static CommandLoader commandLoader;

        /// <summary>
        /// Can be swapped through setXenAppCommandCreatorFactoryHelper; its methods are virtual, so
        /// a subclass can return different commands.
        /// </summary>
        protected XenAppCommandCreatorFactoryHelper xenAppCommandCreatorFactory = new XenAppCommandCreatorFactoryHelper();

        private static Logger log = Logger.getLogger(typeof(CommandLoader).FullName);

        private CommandLoader()
        {
            // Configuration is read once per instance, and for the default instance this runs
            // inside the lock held by GetCommandLoader.
            LoadAvailableCommands();
        }

        private CommandLoader(Dictionary<string, Dictionary<string, string>> availableCommands)
        {
            this.availableCommands = availableCommands;
        }

        /// <summary>
        /// Get Command Loader Instance
        /// </summary>
        /// <returns>CommandLoader Instance</returns>
        public static ICommandLoader GetCommandLoader()
        {
            // The outer check skips the lock once an instance exists; the inner check stops a
            // thread that waited on the lock from building a second instance.
            if (commandLoader == null)
            {
                lock (lockObject)
                {
                    if (commandLoader == null)
                    {
                        commandLoader = new CommandLoader();
                    }
                }
            }
            return commandLoader;
        }

        /// <summary>
        /// Gets the data of the command specfied by the command key sent in.
        /// The command key will be looked up in the command library of commands
        /// </summary>
        /// <param name="commandKey">the command to be looked up</param>
        /// <returns>the command data</returns>
        public Dictionary<string, string> GetCommand(string commandKey)
        {
            Dictionary<string, string> commandData = null;

            // An unknown key raises CommadNotFoundException rather than returning null, so callers
            // get either a definition or an exception.
            if (!availableCommands.TryGetValue(commandKey, out commandData))
            {
                throw new CommadNotFoundException("Command Not Found: " + commandKey);
            }

            return commandData;
        }

        /// <summary>
        /// Gets an instance of the command specfied by the command key sent in.
        /// The command key will be looked up in the command library of commands to check
        /// for the command name and returns an instance of the command interface
        /// </summary>
        /// <param name="commandKey">the command to be looked up</param>
        /// <param name="xenAppServerVersion">xenapp server version specifies what version of command
        /// to return</param>
        /// <returns>an instance of the interface</returns>
        public ICommand GetXenAppcommand(string commandKey, XenAppServerVersion xenAppServerVersion)
        {
            log.Verbose("Searching for command:" + commandKey);

            Dictionary<string, string> commandData = null;

            if (!availableCommands.TryGetValue(commandKey, out commandData))
            {
                throw new CommadNotFoundException("Command Not Found: " + commandKey);
            }

            // Only Legacy takes the MS remoting path; every other version, including
            // Version65orLater and Version7x, goes to the XA helper method.
            if (xenAppServerVersion == XenAppServerVersion.Legacy)
            {
                return xenAppCommandCreatorFactory.GetMSRemotingAdminXenappCommand(commandData);
            }

            return xenAppCommandCreatorFactory.GetXARemotingAdminXenappCommand(commandData);
        }

        /// <summary>
        /// Loads commands from the command library
        /// </summary>
        private void LoadAvailableCommands()
        {
            log.Verbose("Loading commands from the command library");
            availableCommands = new Dictionary<string, Dictionary<string, string>>(); 
            Dictionary<string, string> commands = Utils.GetConfigurationElements();

            string commandValue;
            Dictionary<string, string> commandData;
            // The keys come from a dictionary, so they are unique and Add never meets a duplicate;
            // TryGetValue on an enumerated key always succeeds.
            foreach (string key in commands.Keys)
            {
                commands.TryGetValue(key, out commandValue);
                commandData = Utils.CreateCommandData(commandValue);
                availableCommands.Add(key, commandData);
            }
        }

        public void setXenAppCommandCreatorFactoryHelper(XenAppCommandCreatorFactoryHelper xenAppCommandCreatorFactoryHelper)
        {
            this.xenAppCommandCreatorFactory = xenAppCommandCreatorFactoryHelper;
        }

        public static ICommandLoader GetCommandLoader(Dictionary<string, Dictionary<string, string>> availableCommands)
        {
            // If an instance already exists, the given map is ignored and the existing instance is
            // returned; call DestroyCommandLoader first for a seeded map to take effect.
            if (commandLoader == null)
            {
                commandLoader = new CommandLoader(availableCommands);
            }
            return commandLoader;
        }

        public static void DestroyCommandLoader()
        {
            // The next GetCommandLoader call constructs a new instance, and the parameterless
            // overload re-reads configuration.
            commandLoader = null;
        }

        public class XenAppCommandCreatorFactoryHelper
        {
            public virtual ICommand GetMSRemotingAdminXenappCommand(Dictionary<string, string> commandInfo)
            {
                return new MSRemotingXenAppCommand(commandInfo);
            }

            public virtual ICommand GetXARemotingAdminXenappCommand(Dictionary<string, string> commandInfo)
            {
                // Each lookup throws CommadNotFoundException if its key is missing, so creating
                // any non-legacy command needs all nine definitions in the library.
                Dictionary<string, string> allAppFarmCommand = CommandLoader.GetCommandLoader().GetCommand(Const.GET_ALL_XENDESKTOP_APPS);
                Dictionary<string, string> deliveryGroupAppIconCommand = CommandLoader.GetCommandLoader().GetCommand(Const.XENDESKTOP_APP_ICON);
                Dictionary<string, string> deliveryGroupAppEntitlementCommand = CommandLoader.GetCommandLoader().GetCommand(Const.XENDESKTOP_APP_ENTITLEMENT);
                Dictionary<string, string> desktopIconCommand = CommandLoader.GetCommandLoader().GetCommand(Const.XENDESKTOP_DELIVERY_GROUP_ICON);
                Dictionary<string, string> desktopIconFarmCommand = CommandLoader.GetCommandLoader().GetCommand(Const.XENDESKTOP_DESKTOP_ICON);
                Dictionary<string, string> desktopEntitlementCommand = CommandLoader.GetCommandLoader().GetCommand(Const.XENDESKTOP_DELIVERY_GROUP_ENTITLEMENT);
                Dictionary<string, string> desktopEntitlementFarmCommand = CommandLoader.GetCommandLoader().GetCommand(Const.XENDESKTOP_DESKTOP_ENTITLEMENT);
                Dictionary<string, string> deliveryGroupFarmCommand = CommandLoader.GetCommandLoader().GetCommand(Const.XENDESKTOP_DELIVERY_GROUPS);
                Dictionary<string, string> desktopFarmCommand = CommandLoader.GetCommandLoader().GetCommand(Const.GET_ALL_XENDESKTOP_DELIVERY_GROUPS);

                // Dictionary does not override Equals, so these checks compare references. A match
                // means commandInfo is the very instance the singleton holds for that key, as it
                // is when it arrives through GetXenAppcommand on the same instance. A copy with
                // equal contents falls through to the generic command.
                if (commandInfo.Equals(allAppFarmCommand))
                {
                    return new XenDesktopApplicationFromFarmCommand(commandInfo);
                }

                if (commandInfo.Equals(deliveryGroupAppEntitlementCommand))
                {
                    return new XenApp75AppEntitlementFromFarmCommand(commandInfo);
                }

                if (commandInfo.Equals(deliveryGroupAppIconCommand))
                {
                    return new XenApp75AppIconFromFarmCommand(commandInfo);
                }

                if (commandInfo.Equals(desktopIconCommand))
                {
                    return new XenApp75DesktopIconFromFarmCommand(commandInfo);
                }

                if (commandInfo.Equals(desktopIconFarmCommand))
                {
                    return new XenApp75DesktopIconFarmCommand(commandInfo);
                }

                if (commandInfo.Equals(desktopEntitlementCommand))
                {
                    return new XenApp75DeliveryGroupEntitlementFromFarmCommand(commandInfo);
                }

                if (commandInfo.Equals(desktopEntitlementFarmCommand))
                {
                    return new XenApp75DesktopEntitlementFromFarmCommand(commandInfo);
                }

                if (commandInfo.Equals(deliveryGroupFarmCommand))
                {
                    return new XenApp75DeliveryGroupFarmCommand(commandInfo);
                }

                if (commandInfo.Equals(desktopFarmCommand))
                {
                    return new XenApp75DesktopFarmCommand(commandInfo);
                }

                // A definition that matches none of the nine special keys runs as a plain XA
                // remoting command.
                return new XARemotingXenAppCommand(commandInfo);
            }
        }
    }
}
