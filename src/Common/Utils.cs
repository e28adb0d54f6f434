using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Configuration;
using HznXenIntegrationBroker.ApplicationException;
using HznXenIntegrationBroker.PSSdk.Impl;

namespace HznXenIntegrationBroker.Common
{
    /// <summary>
    /// Settings of the site's Web.config (appSettings and the command library section), and the
    /// small rules built on them.
    /// </summary>
    public static class Utils
    {
        private static Logger log = Logger.getLogger(typeof(Utils).FullName);

        /// <summary>
        /// True when WhiteListHosts lists the host (ignoring case) or holds the wildcard.
        /// </summary>
        public static bool isHostNameWhiteListed(string hostName)
        {
            string whiteListHosts = ConfigurationManager.AppSettings[Const.WHITE_LIST_HOSTS_KEY] ?? string.Empty;
            return whiteListHosts.Split(Const.COMMA_SEPARATOR)
                .Select(host => host.Trim())
                .Any(host => host == Const.WILD_CARD_FOR_ALLOW_ALL_HOSTS ||
                    String.Equals(host, hostName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// True when AdminClient is true: the service's own identity runs the cmdlets.
        /// </summary>
        public static bool isAdminClient()
        {
            return IsSettingTrue(Const.CLIENT_TYPE_KEY);
        }

        /// <summary>
        /// The command library: command key to its command text.
        /// </summary>
        public static Dictionary<string, string> GetConfigurationElements()
        {
            NameValueCollection commands = (NameValueCollection)ConfigurationManager.GetSection(Const.COMMAND_LIBRARY_SECTION);
            if (commands == null)
            {
                throw new InvalidConfigurationException("The " + Const.COMMAND_LIBRARY_SECTION + " section is missing");
            }
            return commands.AllKeys.ToDictionary(key => key, key => commands[key]);
        }

        /// <summary>
        /// Parses "CommandName=Get-X;appName=BrowserName" into its entries: the command name, then
        /// per request-parameter key the cmdlet parameter it maps to.
        /// </summary>
        public static Dictionary<string, string> CreateCommandData(string commandValue)
        {
            Dictionary<string, string> commandData = new Dictionary<string, string>();
            foreach (string entry in commandValue.Split(new[] { Const.SEMICOLON_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = entry.Split(new[] { Const.EQUAL_SEPARATOR }, 2);
                if (pair.Length != 2)
                {
                    throw new InvalidConfigurationException("Invalid command entry: " + entry);
                }
                commandData.Add(pair[0].Trim(), pair[1].Trim());
            }
            if (!commandData.ContainsKey(Const.COMMAND_NAME_KEY))
            {
                throw new InvalidConfigurationException("No " + Const.COMMAND_NAME_KEY + " in: " + commandValue);
            }
            return commandData;
        }

        /// <summary>
        /// A published desktop id (Citrix.MPS.Desktop.Farm.Name) is launched as it is; any other
        /// name is an application's name that must be resolved to its resource id first.
        /// </summary>
        public static bool isApplicationName(string appName)
        {
            return !appName.StartsWith(Const.DEFAULT_PUBLISHED_DESKTOP_NAME_PREFIX, StringComparison.OrdinalIgnoreCase);
        }

        public static string GetCtxSTAURLSuffix()
        {
            return ConfigurationManager.AppSettings[Const.CTX_STA_URL_SUFFIX_KEY] ?? string.Empty;
        }

        public static bool IsUseSessionReliability()
        {
            return IsSettingTrue(Const.USE_SESSION_RELIABILITY_KEY);
        }

        /// <summary>
        /// For a static desktop launch, asks the farm for the browser name of the desktop assigned
        /// to the associated user in the delivery group; empty for any other launch or when the
        /// farm has none, so the caller falls back to the resource lookup.
        /// </summary>
        public static string GetStaticDesktopBrowserNameUsingPowerShellCMDLET(LaunchContext launchContext)
        {
            if (!launchContext.isStaticDesktopLaunch)
            {
                return string.Empty;
            }
            XenAppConnectionParams xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                .WithUsername(launchContext.userPrincipal.userName)
                .WithPassword(launchContext.userPrincipal.password)
                .WithDomainName(launchContext.userPrincipal.domain)
                .WithComputerName(launchContext.computerName)
                .WithXenAppServerVersion(XenAppServerVersion.Version7x)
                .Build();
            Dictionary<string, object> commandParameters = new Dictionary<string, object>();
            commandParameters.Add(Const.DESKTOP_GROUP_UID, launchContext.deliveryGroupUid);
            commandParameters.Add(Const.DESKTOP_ASSOCIATED_USER_UPN, launchContext.associatedUserUPN);
            commandParameters.Add(Const.DESKTOP_ALLOCATION_TYPE, launchContext.allocationType);
            commandParameters.Add(Const.IS_DESKTOP_ASSIGNED, launchContext.isAssigned);
            List<Dictionary<string, string>> desktops = XenAppClientFactory.GetXenAppClient(xenAppConnectionParams)
                .RunCommand(Const.GET_XEN_STATIC_DESKTOP, commandParameters, xenAppConnectionParams);
            log.Info("Static desktops found for " + launchContext.associatedUserUPN + ": " + desktops.Count);
            return desktops.Count > 0 ? desktops[0][Const.BROWSER_NAME] : string.Empty;
        }

        private static bool IsSettingTrue(string key)
        {
            return Const.TRUE.Equals(ConfigurationManager.AppSettings[key], StringComparison.OrdinalIgnoreCase);
        }
    }
}
