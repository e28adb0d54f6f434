using System.Collections.Generic;
using HznXenIntegrationBroker.ApplicationException;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.PSSdk.Impl
{
    /// <summary>
    /// Maps a cmdlet name of Const and a server version to the key of the command library.
    /// Legacy servers run the same commands as Version65orLater.
    /// </summary>
    public class CommmndPropertyKeyLoader
    {
        private static readonly Dictionary<string, string> version65Commands = new Dictionary<string, string>
        {
            { Const.XEN_APPLICATION_POWERSHELL_CMDLET, Const.GET_ALL_APPS_COMMAND },
            { Const.XEN_APPLICATION_ENTITLEMENT_POWERSHELL_CMDLET, Const.GET_ALL_ENTITLEMENT_PER_APP },
            { Const.XEN_APPLICATION_ICON_POWERSHELL_CMDLET, Const.GET_ICON_DATA },
            { Const.XEN_SERVER_INFO_POWERSHELL_CMDLET, Const.XEN_SERVER_INFO },
            { Const.XEN_FARM_INFO_POWERSHELL_CMDLET, Const.XEN_FARM_INFO },
        };

        private static readonly Dictionary<string, string> version7xCommands = new Dictionary<string, string>
        {
            { Const.XEN_APPLICATION_POWERSHELL_CMDLET, Const.GET_ALL_XENDESKTOP_APPS },
            { Const.XEN_APPLICATION_ENTITLEMENT_POWERSHELL_CMDLET, Const.XENDESKTOP_APP_ENTITLEMENT },
            { Const.XEN_APPLICATION_ICON_POWERSHELL_CMDLET, Const.XENDESKTOP_APP_ICON },
            { Const.XEN_FARM_INFO_POWERSHELL_CMDLET, Const.XENDESKTOP_SITE_INFO },
            { Const.XEN_DELIVERY_GROUP_POWERSHELL_CMDLET, Const.XENDESKTOP_DELIVERY_GROUPS },
            { Const.XENDESKTOP_DELIVERY_GROUP_POWERSHELL_CMDLET, Const.GET_ALL_XENDESKTOP_DELIVERY_GROUPS },
            { Const.XEN_DELIVERY_GROUP_ICON_POWERSHELL_CMDLET, Const.XENDESKTOP_DELIVERY_GROUP_ICON },
            { Const.XEN_DESKTOP_ICON_POWERSHELL_CMDLET, Const.XENDESKTOP_DESKTOP_ICON },
            { Const.XEN_DELIVERY_GROUP_ENTITLEMENT_POWERSHELL_CMDLET, Const.XENDESKTOP_DELIVERY_GROUP_ENTITLEMENT },
            { Const.XEN_DESKTOP_ENTITLEMENT_POWERSHELL_CMDLET, Const.XENDESKTOP_DESKTOP_ENTITLEMENT },
        };

        /// <summary>
        /// The command key for the cmdlet on that version; a pair with no command throws
        /// CommadNotFoundException.
        /// </summary>
        public static string getCommand(string cmdlet, XenAppServerVersion xenAppServerVersion)
        {
            Dictionary<string, string> commands = xenAppServerVersion == XenAppServerVersion.Version7x
                ? version7xCommands : version65Commands;
            string commandKey;
            if (!commands.TryGetValue(cmdlet, out commandKey))
            {
                throw new CommadNotFoundException("No command for " + cmdlet + " on " + xenAppServerVersion);
            }
            return commandKey;
        }
    }
}
