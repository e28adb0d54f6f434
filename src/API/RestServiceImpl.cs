/*
 * Exposes a web service that queries remote application farms and produces launch files for
 * published applications and desktops. Every method that runs a remote command first checks the
 * target host against a whitelist, builds connection parameters through
 * XenAppConnectionParamBuilder, looks up a command key from a cmdlet constant and the parsed
 * server version, and runs it through the client picked by xenAppClientFactoryHelper. The raw rows
 * come back as dictionaries and are serialized to JSON, in some methods after being mapped to
 * typed objects. The launch methods instead build a LaunchContext holding either a
 * WISDKLaunchContext or a StorefrontAPILaunchContext and pass it to a newly created SDK client,
 * which returns the launch file text. Each instance holds its own factory helper and serializer,
 * while the logger is static and shared by all instances.
 */
using HznXenIntegrationBroker.ApplicationException;
using HznXenIntegrationBroker.XenAppSDK;
using HznXenIntegrationBroker.XenAppSDK.Impl;
using HznXenIntegrationBroker.PSSdk;
using HznXenIntegrationBroker.PSSdk.Impl;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web.Script.Serialization;

using HznXenIntegrationBroker.Common;
using HznXenIntegrationBroker.XenAppSDK.Storefront;

namespace HznXenIntegrationBroker.API
{
    /// <summary>
    /// Exception details stay out of the faults; ServiceErrorHandler sends callers the message and
    /// type of what is thrown below.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = false)]
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    public class RestServiceImpl : IRestService
    {
        /// <summary>
        /// Shared by every instance, so all request log lines go through one logger named after
        /// this class.
        /// </summary>
        private static Logger log = Logger.getLogger(typeof(RestServiceImpl).FullName);
        /// <summary>
        /// Every remote command goes through this helper, so replacing it through the second
        /// constructor changes which client runs all of the farm queries.
        /// </summary>
        private XenAppClientFactoryHelper xenAppClientFactoryHelper;
        /// <summary>
        /// One serializer per service instance. It is used for every JSON response body that the
        /// query methods return.
        /// </summary>
        private JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

        #region constructors

        /// <summary>
        /// Parameterless constructor that wires in the real factory helper, which forwards to
        /// XenAppClientFactory.
        /// </summary>
        public RestServiceImpl()
        {
            xenAppClientFactoryHelper = new XenAppClientFactoryHelper();
        }

        /// <summary>
        /// Accepts any helper, including a subclass that overrides GetXenAppClient. The argument is
        /// not checked, so a null helper only fails with NullReferenceException at the first
        /// RunCommand call.
        /// </summary>
        public RestServiceImpl(XenAppClientFactoryHelper xenAppClientFactoryHelper)
        {
            this.xenAppClientFactoryHelper = xenAppClientFactoryHelper;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Lists the applications on a farm server and returns them as JSON CitrixApplication
        /// objects. Paging is optional and travels inside the connection parameters, not the
        /// command parameters, so the command dictionary stays empty here. For example, startIndex
        /// "20" and pageSize "10" give a connection that skips 20 records and selects 10.
        /// </summary>
        public string GetXenAppFromFarm(string domainName, string username, string password,
            string computerName, string xenAppVersion, string startIndex, string pageSize)
        {
            log.Info("Get Applications for Server Name: " + computerName +
                ", XenApp Server Version: " + xenAppVersion);
            // Runs before any connection object is built or any command is run, so a host that is
            // not whitelisted never gets contacted and the caller receives
            // ForbiddenHostNameException.
            if (!Utils.isHostNameWhiteListed(computerName))
            {
                throw new ForbiddenHostNameException();
            }
            Dictionary<string, string> commandParameters = new Dictionary<string, string>();
            XenAppConnectionParams xenAppConnectionParams = null;
            // Paging applies only when both values are non-empty. If either one is null or "", the
            // unpaged builder chain below is used instead.
            if (!String.IsNullOrEmpty(startIndex) && !String.IsNullOrEmpty(pageSize))
            {
                xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                    .WithUsername(username)
                    .WithPassword(password)
                    .WithDomainName(domainName)
                    .WithComputerName(computerName)
                    .WithXenAppServerVersion(GetXenAppVersion(xenAppVersion))
                    .WithSelectRecord(pageSize)
                    .WithSkipRecord(startIndex)
                    .Build();
            }
            else
            {
                xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                    .WithUsername(username)
                    .WithPassword(password)
                    .WithDomainName(domainName)
                    .WithComputerName(computerName)
                    .WithXenAppServerVersion(GetXenAppVersion(xenAppVersion))
                    .Build();
            }
            // The key depends on both the cmdlet constant and the parsed server version, so the
            // same logical query can resolve to a different command for each server version.
            String commandKey = CommmndPropertyKeyLoader.getCommand(Const.XEN_APPLICATION_POWERSHELL_CMDLET, xenAppConnectionParams.xenAppVersion);
            List<Dictionary<string, string>> applicationsList = RunCommand(commandKey, commandParameters, xenAppConnectionParams);
            log.Info("Successfully retrieved applications for Server Name: " + computerName +
                ", XenApp Server Version: " + xenAppVersion);
            // Converts the raw rows into typed objects before serializing. A row that lacks a
            // required key makes the whole call throw.
            List<CitrixApplication> citrixApplicationList = populateCitrixApplicationList(applicationsList);
            return jsSerializer.Serialize(citrixApplicationList);
        }

        /// <summary>
        /// Returns the entitlements for one application as raw JSON rows, with appName passed to
        /// the command as its only parameter.
        /// </summary>
        public string GetXenAppEntitlementsFromFarm(string domainName, string username, string password,
            string computerName, string appName, string xenAppVersion)
        {
            log.Info("Get Application entitlements for AppName " + appName +
                ", Server Name: " + computerName +
                ", XenApp Server Version: " + xenAppVersion);
            if (!Utils.isHostNameWhiteListed(computerName))
            {
                throw new ForbiddenHostNameException();
            }
            Dictionary<string, string> commandParameters = new Dictionary<string, string>();
            // The application name is stored under Const.APP_NAME. A null appName is stored as a
            // null value, because Dictionary accepts null values.
            commandParameters.Add(Const.APP_NAME, appName);
            XenAppConnectionParams xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                .WithUsername(username)
                .WithPassword(password)
                .WithDomainName(domainName)
                .WithComputerName(computerName)
                .WithXenAppServerVersion(GetXenAppVersion(xenAppVersion))
                .Build();
            String commandKey = CommmndPropertyKeyLoader.getCommand(Const.XEN_APPLICATION_ENTITLEMENT_POWERSHELL_CMDLET, xenAppConnectionParams.xenAppVersion);
            List<Dictionary<string, string>> entitlements = RunCommand(commandKey, commandParameters, xenAppConnectionParams);
            log.Info("Successfully retrieved entitlements for AppName " + appName +
                ", Server Name: " + computerName +
                ", XenApp Server Version: " + xenAppVersion);
            return jsSerializer.Serialize(entitlements);
        }

        /// <summary>
        /// Same flow as the entitlement query, but it uses the icon cmdlet constant and serializes
        /// whatever rows the icon command returns.
        /// </summary>
        public string GetAppIconFromFarm(string domainName, string username, string password,
            string computerName, string appName, string xenAppVersion)
        {
            log.Info("Get application icon for AppName " + appName +
                ", Server Name: " + computerName +
                ", XenApp Server Version: " + xenAppVersion);
            if (!Utils.isHostNameWhiteListed(computerName))
            {
                throw new ForbiddenHostNameException();
            }
            Dictionary<string, string> commandParameters = new Dictionary<string, string>();
            commandParameters.Add(Const.APP_NAME, appName);
            XenAppConnectionParams xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                .WithUsername(username)
                .WithPassword(password)
                .WithDomainName(domainName)
                .WithComputerName(computerName)
                .WithXenAppServerVersion(GetXenAppVersion(xenAppVersion))
                .Build();
            String commandKey = CommmndPropertyKeyLoader.getCommand(Const.XEN_APPLICATION_ICON_POWERSHELL_CMDLET, xenAppConnectionParams.xenAppVersion);
            List<Dictionary<string, string>> appIcon = RunCommand(commandKey, commandParameters, xenAppConnectionParams);
            log.Info("Successfully retrieved icon for AppName " + appName +
                ", Server Name: " + computerName +
                ", XenApp Server Version: " + xenAppVersion);
            return jsSerializer.Serialize(appIcon);
        }

        /// <summary>
        /// Runs the server-information command with no command parameters, so only the connection
        /// settings and server version shape the result.
        /// </summary>
        public string GetXenServerInfoFromFarm(string domainName, string username, string password,
            string computerName, string xenAppVersion)
        {
            log.Info("Get server information for Server Name: " + computerName +
                ", XenApp Server Version: " + xenAppVersion);
            if (!Utils.isHostNameWhiteListed(computerName))
            {
                throw new ForbiddenHostNameException();
            }
            // Left empty on purpose, because the server-info command takes its whole context from
            // xenAppConnectionParams.
            Dictionary<string, string> commandParameters = new Dictionary<string, string>();
            XenAppConnectionParams xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                .WithUsername(username)
                .WithPassword(password)
                .WithDomainName(domainName)
                .WithComputerName(computerName)
                .WithXenAppServerVersion(GetXenAppVersion(xenAppVersion))
                .Build();
            String commandKey = CommmndPropertyKeyLoader.getCommand(Const.XEN_SERVER_INFO_POWERSHELL_CMDLET, xenAppConnectionParams.xenAppVersion);
            List<Dictionary<string, string>> xenServerInfo = RunCommand(commandKey, commandParameters, xenAppConnectionParams);
            log.Info("Successfully retrieved server information for Server Name: " + computerName +
                ", XenApp Server Version: " + xenAppVersion);
            return jsSerializer.Serialize(xenServerInfo);
        }

        /// <summary>
        /// Produces launch file text through the XenAppSDKClient path. No host whitelist check runs
        /// here. The STA list and external-access host and port are passed as null, because this is
        /// the internal-access variant.
        /// </summary>
        public string getSSOICAFile(UserPrincipal userPrincipal, string farmName, String serverName, string serverPort, string appName,
            string xmlServiceTransport, string sslRelayPort, string computerName, string deliveryGroupUid, string associatedUserUPN)
        {
            // userPrincipal is dereferenced while this log line is built, so a null principal
            // throws NullReferenceException before any context is built.
            log.Info("Get ICA file contents for AppName" + appName +
                ", Farm Name: " + farmName +
                ", Server Name: " + serverName +
                ", Username: " + userPrincipal.userName +
                ",computerName : " + computerName +
                ", deliveryGroupUid : " + deliveryGroupUid +
                " associatedUserUPN : " + associatedUserUPN);
            // Building the context also parses xmlServiceTransport and sslRelayPort. An invalid
            // value therefore throws here, before any SDK call is made.
            LaunchContext launchContext = setWISDKLaunchContext(userPrincipal, farmName, serverName, serverPort, appName, xmlServiceTransport,
                sslRelayPort, computerName, deliveryGroupUid, associatedUserUPN, null, null, null);
            String icaFile = getICAFileContents(launchContext);
            log.Info("Successfully retrieved ICA file contents for AppName" + appName +
                ", Farm Name: " + farmName +
                ", Server Name: " + serverName +
                ", Username: " + userPrincipal.userName);
            return icaFile;
        }

        /// <summary>
        /// Launch file variant that goes through StoreFrontXenappSDK. Only webServerURL selects the
        /// target, and it is stored on the StorefrontAPILaunchContext. The launch context is built
        /// with a null serverName, and the external host and port are null.
        /// </summary>
        public string getSSOICAFileSF(string webServerURL, UserPrincipal userPrincipal, string appName,
            string computerName, string deliveryGroupUid, string associatedUserUPN)
        {
            log.Info("Get ICA file contents for AppName: " + appName + 
                ",webServerURL: " + webServerURL + 
                ", Username: " + userPrincipal.userName +
                ",computerName : " + computerName +
                ", deliveryGroupUid : " + deliveryGroupUid +
                " associatedUserUPN : " + associatedUserUPN);

            // A new client is created for each request, so no client state is kept between calls.
            StoreFrontXenappSDK storefrontAPIClient = new StoreFrontXenappSDK();
            LaunchContext launchContext = setStorefrontAPILaunchContext(userPrincipal, appName, computerName,
                deliveryGroupUid, associatedUserUPN, null, null, webServerURL);
            String icaFile = storefrontAPIClient.GenerateICAFileSF(launchContext);
            log.Info("Successfully retrieved ICA file contents for AppName: " + appName +
                ", Username: " + userPrincipal.userName);
            return icaFile;
        }

        /// <summary>
        /// External-access variant of getSSOICAFile. It also passes the STA server list and the
        /// external host and port, all of which are stored in the WISDK launch context.
        /// </summary>
        public string getSSOICAFileForExternalAccess(UserPrincipal userPrincipal, string farmName, String serverName, string serverPort,
            string appName, string xmlServiceTransport, string sslRelayPort, List<string> staServers, string externalAccessServerHost,
            string externalAccessServerPort, string computerName, string deliveryGroupUid, string associatedUserUPN)
        {
            log.Info("Get ICA file contents for external access with params AppName: " + appName +
                ", Farm Name: " + farmName +
                ", Server Name: " + serverName +
                ", Username: " + userPrincipal.userName +
                ",computerName : " + computerName +
                ", deliveryGroupUid : " + deliveryGroupUid +
                " associatedUserUPN : " + associatedUserUPN);
            LaunchContext launchContext = setWISDKLaunchContext(userPrincipal, farmName, serverName, serverPort, appName, xmlServiceTransport,
                sslRelayPort, computerName, deliveryGroupUid, associatedUserUPN, staServers, externalAccessServerHost, externalAccessServerPort);
            // Requires the context built just above to hold a WISDKLaunchContext, which
            // setWISDKLaunchContext guarantees.
            String icaFile = getICAFileContentsForExternalAccess(launchContext);
            log.Info("Successfully retrieved ICA file contents for external access with params AppName: " + appName +
                ", Farm Name: " + farmName +
                ", Server Name: " + serverName +
                ", Username: " + userPrincipal.userName);
            return icaFile;
        }

        /// <summary>
        /// External-access variant of the StoreFront path. webServerURL is passed as null, and the
        /// target URL is instead built from externalAccessServerHost and externalAccessServerPort.
        /// </summary>
        public string getSSOICAFileForExternalAccessSF(UserPrincipal userPrincipal, string appName, 
            string externalAccessServerHost, string externalAccessServerPort, string computerName,
            string deliveryGroupUid, string associatedUserUPN)
        {
            log.Info("Get ICA file contents for external access with params AppName " + appName +
                ", Netscalar Server Name: " + externalAccessServerHost +
                ", Username: " + userPrincipal.userName +
                ",computerName : " + computerName +
                ", deliveryGroupUid : " + deliveryGroupUid +
                " associatedUserUPN : " + associatedUserUPN);
            LaunchContext launchContext = setStorefrontAPILaunchContext(userPrincipal, appName,
                computerName, deliveryGroupUid, 
                associatedUserUPN, externalAccessServerHost, externalAccessServerPort, null);
            String icaFile = getICAFileContentsForExternalAccessSF(launchContext);
            log.Info("Successfully retrieved ICA file contents for external access with params AppName" + appName +
                ", Server Name: " + externalAccessServerHost +
                ", Username: " + userPrincipal.userName);
            return icaFile;
        }

        /// <summary>
        /// Returns the browser name that the SDK generates for a static desktop. Transport and
        /// relay port validation happens in GetStaticDesktopBrowserName.
        /// </summary>
        public string GetStaticDesktopName(UserPrincipal userPrincipal, string farmName, String serverName, string serverPort,
            string appName, string xmlServiceTransport, string sslRelayPort)
        {
            log.Info("Get Static Desktop" + appName +
                ", Farm Name: " + farmName +
                ", Server Name: " + serverName +
                ", Username: " + userPrincipal.userName);
            // Throws InvalidXMLServiceTransportException or a generic Exception when the transport
            // or relay port cannot be parsed.
            string staticDesktopBrowserName = GetStaticDesktopBrowserName(userPrincipal, farmName, serverName, serverPort, appName, xmlServiceTransport, sslRelayPort);
            log.Info("Successfully retrieved Static Desktop Browser Name for " + appName +
                ", Farm Name: " + farmName +
                ", Server Name: " + serverName +
                ", Username: " + userPrincipal.userName);
            return staticDesktopBrowserName;
        }

        /// <summary>
        /// External-access counterpart of GetStaticDesktopName. It also forwards the STA servers
        /// and the external host and port to the SDK client.
        /// </summary>
        public string GetStaticDesktopNameForExternalAccess(UserPrincipal userPrincipal, string farmName, String serverName, string serverPort,
            string appName, string xmlServiceTransport, string sslRelayPort,
            List<string> staServers, string externalAccessServerHost, string externalAccessServerPort)
        {
            log.Info("Get Static Desktop" + appName +
                ", Farm Name: " + farmName +
                ", Server Name: " + serverName +
                ", Username: " + userPrincipal.userName);
            string staticDesktopBrowserName = GetStaticDesktopBrowserNameForExternalAccess(userPrincipal, farmName, serverName, serverPort,
                appName, xmlServiceTransport, sslRelayPort, staServers, externalAccessServerHost, externalAccessServerPort);
            log.Info("Successfully retrieved Static Desktop Browser Name for " + appName +
                ", Farm Name: " + farmName +
                ", Server Name: " + serverName +
                ", Username: " + userPrincipal.userName);
            return staticDesktopBrowserName;
        }

        /// <summary>
        /// Runs the farm-information command with no command parameters and returns the raw rows as
        /// JSON. Unlike the other queries, it writes no success log line.
        /// </summary>
        public string GetXenFarmInfoFromServer(string domainName, string username, string password,
            string computerName, string xenAppVersion)
        {
            log.Info("Get Xen Farm information for Server Name: " + computerName + ", Xenapp Version: " + xenAppVersion);
            if (!Utils.isHostNameWhiteListed(computerName))
            {
                throw new ForbiddenHostNameException();
            }
            Dictionary<string, string> commandParameters = new Dictionary<string, string>();
            XenAppConnectionParams xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                .WithUsername(username)
                .WithPassword(password)
                .WithDomainName(domainName)
                .WithComputerName(computerName)
                .WithXenAppServerVersion(GetXenAppVersion(xenAppVersion))
                .Build();
            String commandKey = CommmndPropertyKeyLoader.getCommand(Const.XEN_FARM_INFO_POWERSHELL_CMDLET, xenAppConnectionParams.xenAppVersion);
            List<Dictionary<string, string>> xenFarmInfo = RunCommand(commandKey, commandParameters, xenAppConnectionParams);
            return jsSerializer.Serialize(xenFarmInfo);
        }

        /// <summary>
        /// Lists delivery groups as JSON CitrixDeliveryGroup objects. Unlike GetXenAppFromFarm,
        /// paging is passed as command parameters rather than inside the connection parameters.
        /// </summary>
        public string GetXenAppDeliveryGroup(string domainName, string username, string password,
            string computerName, string xenAppVersion, string startIndex, string pageSize)
        {
            log.Info("Get Xenapp Delivery Group information for Server Name: " + computerName +
                ", Xenapp Version: " + xenAppVersion);
            if (!Utils.isHostNameWhiteListed(computerName))
            {
                throw new ForbiddenHostNameException();
            }
            //Preparing command parameters needed in the XenDesktop powershell cmdlet
            var commandParameters = new Dictionary<string, string>();
            // This check tests only for null, so empty strings are still added. For example,
            // startIndex "0" and pageSize "50" give { MAX_RECORD_COUNT: "50", "skip": "0" }.
            if (startIndex != null && pageSize != null)
            {
                commandParameters.Add(Const.MAX_RECORD_COUNT, pageSize);
                commandParameters.Add("skip", startIndex);
            }
            XenAppConnectionParams xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                .WithUsername(username)
                .WithPassword(password)
                .WithDomainName(domainName)
                .WithComputerName(computerName)
                .WithXenAppServerVersion(GetXenAppVersion(xenAppVersion))
                .Build();
            //Preparing command needed in the powershell cmdlet
            String commandKey = CommmndPropertyKeyLoader.getCommand(Const.XEN_DELIVERY_GROUP_POWERSHELL_CMDLET, xenAppConnectionParams.xenAppVersion);
            List<Dictionary<string, string>> deliveryGroupsList = RunCommand(commandKey, commandParameters, xenAppConnectionParams);
            // Each row must contain every key that populateCitrixDeliveryGroupList reads without a
            // ContainsKey check, or the call throws KeyNotFoundException.
            List<CitrixDeliveryGroup> citrixDeliveryGroupList = populateCitrixDeliveryGroupList(deliveryGroupsList);
            return jsSerializer.Serialize(citrixDeliveryGroupList);
        }

        /// <summary>
        /// Lists desktops as JSON CitrixDesktop objects. No domain, username or password are taken,
        /// so the connection holds only the computer name and the version.
        /// </summary>
        public string GetXenDesktop(string computerName, string xenAppVersion, string startIndex, string pageSize)
        {
            log.Info("Get XenDesktop information for Server Name: " + computerName +
                ", Xenapp Version: " + xenAppVersion);
            if (!Utils.isHostNameWhiteListed(computerName))
            {
                throw new ForbiddenHostNameException();
            }
            //Preparing command parameters needed in the XenDesktop powershell cmdlet
            var commandParameters = new Dictionary<string, string>();
            if (startIndex != null && pageSize != null)
            {
                commandParameters.Add(Const.MAX_RECORD_COUNT, pageSize);
                commandParameters.Add("skip", startIndex);
            }
            // Only the host and the version are set here. How the client authenticates without
            // credentials is left to the factory-selected client.
            XenAppConnectionParams xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                .WithComputerName(computerName)
                .WithXenAppServerVersion(GetXenAppVersion(xenAppVersion))
                .Build();
            //Preparing command needed in the powershell cmdlet
            String commandKey = CommmndPropertyKeyLoader.getCommand(Const.XENDESKTOP_DELIVERY_GROUP_POWERSHELL_CMDLET, xenAppConnectionParams.xenAppVersion);
            // Paging keys, when present, reach the command through commandParameters.
            List<Dictionary<string, string>> desktopsList = RunCommand(commandKey, commandParameters, xenAppConnectionParams);
            List<CitrixDesktop> citrixDesktopList = populateCitrixDesktopList(desktopsList);
            return jsSerializer.Serialize(citrixDesktopList);
        }

        /// <summary>
        /// Returns the icon rows for one delivery group, which is identified by its name under
        /// Const.DELIVERY_GROUP_NAME.
        /// </summary>
        public string GetXenAppDeliveryGroupIcon(string domainName, string username, string password,
            string computerName, string deliveryGroupName, string xenAppVersion)
        {
            log.Info("Get Xenapp Delivery Group icon information for DeliveryGroup: " + deliveryGroupName +
                ", Server Name: " + computerName +
                ", Xenapp Version: " + xenAppVersion);
            if (!Utils.isHostNameWhiteListed(computerName))
            {
                throw new ForbiddenHostNameException();
            }
            Dictionary<string, string> commandParameters = new Dictionary<string, string>();
            commandParameters.Add(Const.DELIVERY_GROUP_NAME, deliveryGroupName);
            XenAppConnectionParams xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                .WithUsername(username)
                .WithPassword(password)
                .WithDomainName(domainName)
                .WithComputerName(computerName)
                .WithXenAppServerVersion(GetXenAppVersion(xenAppVersion))
                .Build();
            String commandKey = CommmndPropertyKeyLoader.getCommand(Const.XEN_DELIVERY_GROUP_ICON_POWERSHELL_CMDLET, xenAppConnectionParams.xenAppVersion);
            List<Dictionary<string, string>> deliveryGroupIcon = RunCommand(commandKey, commandParameters, xenAppConnectionParams);
            log.Info("Successfully retrieved icon for DeliveryGroup " + deliveryGroupName +
                ", Server Name: " + computerName +
                ", XenApp Server Version: " + xenAppVersion);
            return jsSerializer.Serialize(deliveryGroupIcon);
        }

        /// <summary>
        /// Returns desktop icon rows for a delivery group identified by UID. Like GetXenDesktop, it
        /// connects without credentials.
        /// </summary>
        public string GetXenAppDesktopIcon(string computerName, string deliveryGroupUid, string xenAppVersion)
        {
            log.Info("Get Xenapp Delivery Group icon information for Delivery Group: " + deliveryGroupUid +
                ", Server Name: " + computerName +
                ", Xenapp Version: " + xenAppVersion);
            if (!Utils.isHostNameWhiteListed(computerName))
            {
                throw new ForbiddenHostNameException();
            }
            Dictionary<string, string> commandParameters = new Dictionary<string, string>();
            // The UID goes under the generic Const.UID key, which the icon command reads.
            commandParameters.Add(Const.UID, deliveryGroupUid);
            XenAppConnectionParams xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                .WithComputerName(computerName)
                .WithXenAppServerVersion(GetXenAppVersion(xenAppVersion))
                .Build();
            String commandKey = CommmndPropertyKeyLoader.getCommand(Const.XEN_DESKTOP_ICON_POWERSHELL_CMDLET, xenAppConnectionParams.xenAppVersion);
            List<Dictionary<string, string>> deliveryGroupIcon = RunCommand(commandKey, commandParameters, xenAppConnectionParams);
            log.Info("Successfully retrieved icon for DeliveryGroup " + deliveryGroupUid +
                ", Server Name: " + computerName +
                ", XenApp Server Version: " + xenAppVersion);
            return jsSerializer.Serialize(deliveryGroupIcon);
        }

        /// <summary>
        /// Returns the users entitled to a delivery group, selected by name, as raw JSON rows. It
        /// uses the delivery-group entitlement cmdlet.
        /// </summary>
        public string GetXenAppDeliveryGroupUsers(string domainName, string username, string password,
            string computerName, string deliveryGroupName, string xenAppVersion)
        {
            log.Info("Get Xenapp Delivery Group icon information for Server Name: " + computerName +
                ", Xenapp Version: " + xenAppVersion);
            if (!Utils.isHostNameWhiteListed(computerName))
            {
                throw new ForbiddenHostNameException();
            }
            Dictionary<string, string> commandParameters = new Dictionary<string, string>();
            commandParameters.Add(Const.DELIVERY_GROUP_NAME, deliveryGroupName);
            XenAppConnectionParams xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                .WithUsername(username)
                .WithPassword(password)
                .WithDomainName(domainName)
                .WithComputerName(computerName)
                .WithXenAppServerVersion(GetXenAppVersion(xenAppVersion))
                .Build();
            String commandKey = CommmndPropertyKeyLoader.getCommand(Const.XEN_DELIVERY_GROUP_ENTITLEMENT_POWERSHELL_CMDLET, xenAppConnectionParams.xenAppVersion);
            List<Dictionary<string, string>> deliveryGroupUsers = RunCommand(commandKey, commandParameters, xenAppConnectionParams);
            log.Info("Successfully retrieved users for DeliveryGroup " + deliveryGroupName +
                ", Server Name: " + computerName +
                ", XenApp Server Version: " + xenAppVersion);
            return jsSerializer.Serialize(deliveryGroupUsers);
        }

        /// <summary>
        /// Returns the users entitled to one desktop. The command receives both the desktop UID and
        /// its delivery group UID, and it connects without credentials.
        /// </summary>
        public string GetXenAppDesktopEntitlements(string computerName, string desktopUid, string deliveryGroupUid, string xenAppVersion)
        {
            log.Info("Get Xenapp Desktop Enititlements information for Server Name: " + computerName +
                ", Xenapp Version: " + xenAppVersion);
            if (!Utils.isHostNameWhiteListed(computerName))
            {
                throw new ForbiddenHostNameException();
            }
            Dictionary<string, string> commandParameters = new Dictionary<string, string>();
            commandParameters.Add(Const.UID, desktopUid);
            commandParameters.Add(Const.DELIVERY_GROUP_UID, deliveryGroupUid);
            XenAppConnectionParams xenAppConnectionParams = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                .WithComputerName(computerName)
                .WithXenAppServerVersion(GetXenAppVersion(xenAppVersion))
                .Build();
            String commandKey = CommmndPropertyKeyLoader.getCommand(Const.XEN_DESKTOP_ENTITLEMENT_POWERSHELL_CMDLET, xenAppConnectionParams.xenAppVersion);
            List<Dictionary<string, string>> desktopUsers = RunCommand(commandKey, commandParameters, xenAppConnectionParams);
            log.Info("Successfully retrieved users for Desktop " + desktopUid +
                ", Server Name: " + computerName +
                ", XenApp Server Version: " + xenAppVersion);
            return jsSerializer.Serialize(desktopUsers);
        }

        /// <summary>
        /// Returns a fixed string without contacting any server, so a response shows only that the
        /// service itself is reachable.
        /// </summary>
        public string CheckHealth()
        {
            log.Info("Health check");
            return Const.HEALTH_CHECK_STRING;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Maps the version text to the enum. null falls back to Version65orLater, and matching
        /// ignores case, so "version65orlater" parses. An empty or unknown string makes Enum.Parse
        /// throw ArgumentException, which is rethrown as InvalidServerVersionException.
        /// </summary>
        private XenAppServerVersion GetXenAppVersion(string xenAppVersion)
        {
            XenAppServerVersion xenAppServerVersion;
            if (xenAppVersion == null)
            {
                return XenAppServerVersion.Version65orLater;
            }
            try
            {
                // ignoreCase lets callers send any casing of a member name.
                xenAppServerVersion = (XenAppServerVersion)Enum.Parse(typeof(XenAppServerVersion), xenAppVersion, ignoreCase: true);
            }
            catch (ArgumentException)
            {
                throw new InvalidServerVersionException();
            }
            return xenAppServerVersion;
        }

        /// <summary>
        /// Unlike the server version, the transport has no default: null throws the same exception
        /// as an unrecognized value. Matching ignores case, so "ssl_relay" yields SSL_RELAY.
        /// </summary>
        private XMLServiceTransportProtocol GetXMLServiceTransportProtocol(string xmlServiceTransport)
        {
            if (xmlServiceTransport == null)
            {
                throw new InvalidXMLServiceTransportException();
            }
            try
            {
                return (XMLServiceTransportProtocol)Enum.Parse(
                    typeof(XMLServiceTransportProtocol), xmlServiceTransport, ignoreCase: true);
            }
            catch (ArgumentException)
            {
                // ArgumentException from Enum.Parse becomes a service-specific exception, so
                // callers see one consistent error type for a bad transport value.
                throw new InvalidXMLServiceTransportException();
            }
        }

        /// <summary>
        /// Picks the client implementation from the connection parameters and forwards the key, the
        /// parameters and the connection to it. Going through the helper instead of calling
        /// XenAppClientFactory directly lets a subclassed helper supply a different client.
        /// </summary>
        private List<Dictionary<string, string>> RunCommand(String commandKey,
            Dictionary<string, string> commandParameters,
            XenAppConnectionParams xenAppConnectionParams)
        {
            //Create a factory object for selecting the right implementation of the PowerShell Client based on the backend server OS version
            IXenAppClient iXenAppClient = xenAppClientFactoryHelper.GetXenAppClient(xenAppConnectionParams);
            //Invoke the method RunCommand of the PowerShell Client
            return iXenAppClient.RunCommand(commandKey, commandParameters, xenAppConnectionParams);
        }

        /// <summary>
        /// Internal-access launch: a new XenAppSDKClient generates the file from the WISDK context,
        /// and its result is turned into a string.
        /// </summary>
        private string getICAFileContents(LaunchContext launchContext)
        {
            XenAppSDKClient xenAppClient = new XenAppSDKClient();
            return xenAppClient.GenerateICAFile(launchContext).ToString();
        }

        /// <summary>
        /// Expects launchContext.sdkLaunchContext to be a WISDKLaunchContext, as
        /// setWISDKLaunchContext builds it. Any other type makes the casts below throw
        /// InvalidCastException.
        /// </summary>
        private string getICAFileContentsForExternalAccess(LaunchContext launchContext)
        {
            XenAppSDKClient xenAppClient = new XenAppSDKClient();
            XMLServiceTransportProtocol xmlServiceTransportProtocol = GetXMLServiceTransportProtocol(((WISDKLaunchContext)launchContext.sdkLaunchContext).xmlServiceTransport);
            int sslRelayPortNum = GetSSLRelayPortNum(xmlServiceTransportProtocol, ((WISDKLaunchContext)launchContext.sdkLaunchContext).sslRelayPort);
            // The SDK client reads everything it needs, including the STA servers and the external
            // host and port, from the launch context.
            return xenAppClient.GenerateICAFileForExternalAccess(launchContext).ToString();
        }

        private string getICAFileContentsForExternalAccessSF(LaunchContext launchContext)
        {
            StoreFrontXenappSDK storefrontAPIClient = new StoreFrontXenappSDK();
            String externalAccessServerURL = 
                XMLServiceTransportProtocol.HTTPS + @"://" + launchContext.externalAccessServerHost +
                ":" + launchContext.externalAccessServerPort; 
            return storefrontAPIClient.GenerateICAFileForExternalAccessSF(externalAccessServerURL, launchContext).ToString();
        }

        /// <summary>
        /// Parses the transport and relay port first, so bad input throws before the SDK client
        /// does any work.
        /// </summary>
        private string GetStaticDesktopBrowserName(UserPrincipal userPrincipal, string farmName, String serverName, string serverPort,
            string appName, string xmlServiceTransport, string sslRelayPort)
        {
            XenAppSDKClient xenAppClient = new XenAppSDKClient();
            var xmlServiceTransportProtocol = GetXMLServiceTransportProtocol(xmlServiceTransport);
            int sslRelayPortNum = GetSSLRelayPortNum(xmlServiceTransportProtocol, sslRelayPort);
            return xenAppClient.GenerateStaticDesktopBrowserName(userPrincipal, farmName, serverName, serverPort,
                appName, xmlServiceTransportProtocol, sslRelayPortNum).ToString();
        }

        /// <summary>
        /// Same validation as GetStaticDesktopBrowserName. The STA server URLs and the external
        /// host and port are passed straight through to the SDK client.
        /// </summary>
        private string GetStaticDesktopBrowserNameForExternalAccess(UserPrincipal userPrincipal, string farmName, String serverName, string serverPort,
            string appName, string xmlServiceTransport, string sslRelayPort, List<string> staServerURLs,
            string externalAccessServerHost, string externalAccessServerPort)
        {
            XenAppSDKClient xenAppClient = new XenAppSDKClient();
            var xmlServiceTransportProtocol = GetXMLServiceTransportProtocol(xmlServiceTransport);
            int sslRelayPortNum = GetSSLRelayPortNum(xmlServiceTransportProtocol, sslRelayPort);
            return xenAppClient.GenerateStaticDesktopBrowserNameForExternalAccess
                (userPrincipal, farmName, serverName, serverPort,
                    appName, xmlServiceTransportProtocol, sslRelayPortNum, staServerURLs,
                        externalAccessServerHost, externalAccessServerPort).ToString();
        }

        /// <summary>
        /// Returns Const.DEFAULT_SSLRELAY_PORTNUMBER unless the transport is SSL_RELAY, in which
        /// case the port text must parse as an int. For example, HTTP with "abc" returns the
        /// default, SSL_RELAY with "443" returns 443, and SSL_RELAY with null or "abc" throws.
        /// </summary>
        private int GetSSLRelayPortNum(XMLServiceTransportProtocol xmlServiceTransportProtocol, string sslRelayPort)
        {
            int sslRelayPortNum = Const.DEFAULT_SSLRELAY_PORTNUMBER;
            if (xmlServiceTransportProtocol.Equals(XMLServiceTransportProtocol.SSL_RELAY))
            {
                // TryParse returns false for null, empty or non-numeric text and for values
                // outside the int range.
                if (!int.TryParse(sslRelayPort, out sslRelayPortNum))
                {
                    throw new Exception("Invalid SSL relay port number");
                }
            }
            return sslRelayPortNum;
        }

        /// <summary>
        /// Maps each raw row to a CitrixApplication in the same order. An empty input list gives an
        /// empty result. BROWSER_NAME, DESCRIPTION and ENABLE are required, and a missing one
        /// throws KeyNotFoundException. The other fields are copied only when their key is present.
        /// </summary>
        private static List<CitrixApplication> populateCitrixApplicationList(List<Dictionary<string, string>> applicationsList)
        {
            var result = new List<CitrixApplication>();
            foreach (var application in applicationsList)
            {
                CitrixApplication citrixApp = new CitrixApplication();
                // The name comes from the first of APPLICATION_NAME, PUBLISHED_NAME or
                // DISPLAY_NAME_XENAPP that exists and is non-empty. For example, a row with an
                // empty APPLICATION_NAME and PUBLISHED_NAME "Calc" gets "Calc". If none qualifies,
                // ApplicationName stays unset.
                if (application.ContainsKey(Const.APPLICATION_NAME) && !string.IsNullOrEmpty(application[Const.APPLICATION_NAME].ToString()))
                {
                    citrixApp.ApplicationName = application[Const.APPLICATION_NAME].ToString();
                }
                else if (application.ContainsKey(Const.PUBLISHED_NAME) && !string.IsNullOrEmpty(application[Const.PUBLISHED_NAME].ToString()))
                {
                    citrixApp.ApplicationName = application[Const.PUBLISHED_NAME].ToString();
                }
                else if (application.ContainsKey(Const.DISPLAY_NAME_XENAPP) && !string.IsNullOrEmpty(application[Const.DISPLAY_NAME_XENAPP].ToString()))
                {
                    citrixApp.ApplicationName = application[Const.DISPLAY_NAME_XENAPP].ToString();
                }
                // Read with the indexer rather than ContainsKey, so these three keys must be
                // present in every row. A null value would also throw on ToString.
                citrixApp.BrowserName = application[Const.BROWSER_NAME].ToString();
                citrixApp.Description = application[Const.DESCRIPTION].ToString();
                citrixApp.Enabled = application[Const.ENABLE].ToString();
                if (application.ContainsKey(Const.MACHINE_NAME))
                {
                    citrixApp.MachineName = application[Const.MACHINE_NAME].ToString();
                }
                if (application.ContainsKey(Const.HIDE_WHEN_DISABLED))
                {
                    citrixApp.HideWhenDisabled = application[Const.HIDE_WHEN_DISABLED].ToString();
                }
                if (application.ContainsKey(Const.CLIENT_FOLDER))
                {
                    citrixApp.ClientFolder = application[Const.CLIENT_FOLDER].ToString();
                }
                if (application.ContainsKey(Const.FOLDER_PATH))
                {
                    citrixApp.FolderPath = application[Const.FOLDER_PATH].ToString();
                }
                // Only one identifier is set per row. When APPLICATION_UUID is present,
                // APPLICATION_ID is ignored even if the row also carries it.
                if (application.ContainsKey(Const.APPLICATION_UUID))
                {
                    citrixApp.UUID = application[Const.APPLICATION_UUID].ToString();
                }
                else if (application.ContainsKey(Const.APPLICATION_ID))
                {
                    citrixApp.ApplicationId = application[Const.APPLICATION_ID].ToString();
                }
                if (application.ContainsKey(Const.ICON_UID))
                {
                    citrixApp.IconUid = application[Const.ICON_UID].ToString();
                }
                if (application.ContainsKey(Const.APPLICATION_TYPE))
                {
                    citrixApp.ApplicationType = application[Const.APPLICATION_TYPE].ToString();
                }
                result.Add(citrixApp);
            }
            return result;
        }

        /// <summary>
        /// Maps delivery-group rows to CitrixDeliveryGroup objects. Only BrowserName,
        /// HideWhenDisabled and MachineName are optional. Every other field is read directly, so a
        /// row missing one of those keys throws KeyNotFoundException.
        /// </summary>
        private List<CitrixDeliveryGroup> populateCitrixDeliveryGroupList(List<Dictionary<string, string>> deliveryGroupsList)
        {
            var result = new List<CitrixDeliveryGroup>();
            foreach (var deliveryGroup in deliveryGroupsList)
            {
                CitrixDeliveryGroup deliveryGroupObject = new CitrixDeliveryGroup();
                if (deliveryGroup.ContainsKey(Const.BROWSER_NAME))
                {
                    deliveryGroupObject.BrowserName = deliveryGroup[Const.BROWSER_NAME].ToString();
                }
                deliveryGroupObject.Description = deliveryGroup[Const.DESCRIPTION].ToString();
                deliveryGroupObject.Enabled = deliveryGroup[Const.ENABLE].ToString();
                if (deliveryGroup.ContainsKey(Const.HIDE_WHEN_DISABLED))
                {
                    deliveryGroupObject.HideWhenDisabled = deliveryGroup[Const.HIDE_WHEN_DISABLED].ToString();
                }
                if (deliveryGroup.ContainsKey(Const.MACHINE_NAME))
                {
                    deliveryGroupObject.MachineName = deliveryGroup[Const.MACHINE_NAME].ToString();
                }
                deliveryGroupObject.Name = deliveryGroup[Const.DELIVERYGROUP_NAME].ToString();
                // The group's UUID is read from the same APPLICATION_UUID key that the application
                // mapping uses.
                deliveryGroupObject.UUID = deliveryGroup[Const.APPLICATION_UUID].ToString();
                deliveryGroupObject.TotalApplications = deliveryGroup[Const.TOTAL_APPLICATIONS].ToString();
                deliveryGroupObject.TotalDesktops = deliveryGroup[Const.TOTAL_DESKTOPS].ToString();
                deliveryGroupObject.DeliveryType = deliveryGroup[Const.DELIVERY_TYPE].ToString();
                deliveryGroupObject.DesktopKind = deliveryGroup[Const.DESKTOP_KIND].ToString();
                deliveryGroupObject.InMaintenanceMode = deliveryGroup[Const.In_MAINTENANCE_MODE].ToString();
                deliveryGroupObject.SecureIcaRequired = deliveryGroup[Const.SECURE_ICA_REQUIRED].ToString();
                deliveryGroupObject.SessionSupport = deliveryGroup[Const.SESSION_SUPPORT].ToString();
                deliveryGroupObject.Tags = deliveryGroup[Const.TAGS].ToString();
                result.Add(deliveryGroupObject);
            }
            return result;
        }

        /// <summary>
        /// Maps desktop rows to CitrixDesktop objects. BrowserName is the only optional field, and
        /// every other listed key must exist in each row.
        /// </summary>
        private List<CitrixDesktop> populateCitrixDesktopList(List<Dictionary<string, string>> desktopsList)
        {
            var result = new List<CitrixDesktop>();
            foreach (var desktop in desktopsList)
            {
                CitrixDesktop citrixDesktop = new CitrixDesktop();
                if (desktop.ContainsKey(Const.BROWSER_NAME))
                {
                    citrixDesktop.BrowserName = desktop[Const.BROWSER_NAME].ToString();
                }
                citrixDesktop.Description = desktop[Const.DESCRIPTION].ToString();
                // The delivery group UID from the row goes to DesktopGroupUid, and the row's own
                // UID goes to Uid on the next line.
                citrixDesktop.DesktopGroupUid = desktop[Const.DELIVERY_GROUP_UID].ToString();
                citrixDesktop.Uid = desktop[Const.UID].ToString();
                citrixDesktop.IsEnabled = desktop[Const.ENABLE].ToString();
                citrixDesktop.IncludedUserFilterEnabled = desktop[Const.INCLUDED_USER_FILTER_ENABLED].ToString();
                citrixDesktop.IncludedUsers = desktop[Const.INCLUDED_USERS].ToString();
                citrixDesktop.Name = desktop[Const.DELIVERYGROUP_NAME].ToString();
                citrixDesktop.PublishedName = desktop[Const.PUBLISHED_NAME].ToString();
                citrixDesktop.UUID = desktop[Const.APPLICATION_UUID].ToString();
                result.Add(citrixDesktop);
            }
            return result;
        }

        /// <summary>
        /// Builds the shared LaunchContext with a null serverName and attaches a
        /// StorefrontAPILaunchContext that carries only webServerURL. Static-desktop flags are set
        /// by setLaunchContext when both deliveryGroupUid and associatedUserUPN are given.
        /// </summary>
        private LaunchContext setStorefrontAPILaunchContext(UserPrincipal userPrincipal, string appName, string computerName,
            string deliveryGroupUid, string associatedUserUPN, 
            string externalAccessServerHost, string externalAccessServerPort, 
            string webServerURL)
        {
            StorefrontAPILaunchContext sfAPILaunchContext = new StorefrontAPILaunchContext();
            sfAPILaunchContext.webServerURL = webServerURL;
            LaunchContext launchContext = setLaunchContext(userPrincipal, null, appName, deliveryGroupUid,
                associatedUserUPN, computerName, externalAccessServerHost, externalAccessServerPort);
            launchContext.sdkLaunchContext = sfAPILaunchContext;
            return launchContext;
        }

        /// <summary>
        /// Stores the raw transport and relay-port strings and their parsed forms side by side on
        /// the WISDK context. Parsing happens before the LaunchContext is built, so invalid input
        /// throws and no context is returned.
        /// </summary>
        private LaunchContext setWISDKLaunchContext(UserPrincipal userPrincipal, string farmName, String serverName, string serverPort,
            string appName, string xmlServiceTransport, string sslRelayPort, string computerName, string deliveryGroupUid, 
            string associatedUserUPN, List<string> staServers, string externalAccessServerHost, string externalAccessServerPort)
        {
            WISDKLaunchContext wiSDKLaunchContext = new WISDKLaunchContext();
            wiSDKLaunchContext.farmName = farmName;
            wiSDKLaunchContext.serverPort = serverPort;
            wiSDKLaunchContext.sslRelayPort = sslRelayPort;
            wiSDKLaunchContext.xmlServiceTransport = xmlServiceTransport;

            // May be null for internal access. It is kept as given, without checks.
            wiSDKLaunchContext.staServerURLs = staServers;

            // A null or unknown transport throws InvalidXMLServiceTransportException here.
            XMLServiceTransportProtocol xmlServiceTransportProtocol = GetXMLServiceTransportProtocol(xmlServiceTransport);
            wiSDKLaunchContext.xmlServiceTransportProtocol = xmlServiceTransportProtocol;
            // Relay port text matters only for SSL_RELAY. For other transports, the default port
            // number is stored.
            int sslRelayPortNum = GetSSLRelayPortNum(xmlServiceTransportProtocol, sslRelayPort);
            wiSDKLaunchContext.sslRelayPortNum = sslRelayPortNum;

            // Common fields are filled by setLaunchContext, and then the WISDK-specific context is
            // attached.
            LaunchContext launchContext = setLaunchContext(userPrincipal, serverName, appName, deliveryGroupUid,
                associatedUserUPN, computerName, externalAccessServerHost, externalAccessServerPort);
            launchContext.sdkLaunchContext = wiSDKLaunchContext;

            return launchContext;
        }

        /// <summary>
        /// Copies the common launch fields onto a new LaunchContext. The external host and port are
        /// copied even when null.
        /// </summary>
        private LaunchContext setLaunchContext(UserPrincipal userPrincipal, string serverName, string appName, string deliveryGroupUid,
            string associatedUserUPN, string computerName, 
            string externalAccessServerHost, string externalAccessServerPort)
        {
            LaunchContext launchContext = new LaunchContext();
            launchContext.appName = appName;
            launchContext.associatedUserUPN = associatedUserUPN;
            launchContext.deliveryGroupUid = deliveryGroupUid;
            launchContext.userPrincipal = userPrincipal;
            launchContext.serverName = serverName;

            launchContext.externalAccessServerHost = externalAccessServerHost;
            launchContext.externalAccessServerPort = externalAccessServerPort;
            /* User created static desktop, hence we need to have these params in context for static desktop launch */
            if (deliveryGroupUid != null && associatedUserUPN != null)
            {
                // Static-desktop mode needs both values to be non-null. For example,
                // deliveryGroupUid "dg1" with associatedUserUPN "u@d" sets STATIC, isAssigned and
                // isStaticDesktopLaunch, and stores computerName. If either value is null,
                // computerName is not stored at all.
                launchContext.allocationType = Const.STATIC;
                launchContext.isAssigned = true;
                launchContext.isStaticDesktopLaunch = true;
                launchContext.computerName = computerName;
            }
            return launchContext;
        }

        #endregion

        /// <summary>
        /// Nested wrapper around XenAppClientFactory. Because GetXenAppClient is virtual, a
        /// subclass passed to the second constructor can control which client RunCommand uses.
        /// </summary>
        public class XenAppClientFactoryHelper
        {
            /**
           * This method is added to address unit testing of XenAppClientFactory where in Helper class method
           * returns mocked object instead of calling the actual XenAppClientFactory.GetXenAppClient().
           */
            public virtual IXenAppClient GetXenAppClient(XenAppConnectionParams xenAppConnectionParams)
            {
                // Passes the connection parameters unchanged to the static factory, which chooses
                // the client implementation.
                return XenAppClientFactory.GetXenAppClient(xenAppConnectionParams);
            }
        }
    }
}
