/*
 * Builds ICA launch files and resolves static desktop names against a XenApp farm through the Web
 * Interface SDK. Each public entry point first builds a one-farm Configuration from server, port,
 * farm name and transport; the external-access variants also install a default gateway route
 * carrying the STA servers. A user context is then created, its credentials checked and every farm
 * bound to the token, the work is done, and the context is closed in a finally block. SDK launch
 * exceptions are mapped to the broker's own exception types, and a helper flattens PowerShell
 * output into string dictionaries.
 */
using System;
using System.Collections.Generic;
using HznXenIntegrationBroker.Common;
using com.citrix.wing;
using com.citrix.wing.webpn;
using com.citrix.wing.config;
using com.citrix.wing.types;
using com.citrix.authentication.tokens;
using HznXenIntegrationBroker.ApplicationException;
using HznXenIntegrationBroker.XenAppSDK.Adaptors;
using java.util;
using System.Management.Automation;

namespace HznXenIntegrationBroker.XenAppSDK.Impl
{
    /// <summary>
    /// Keeps no per-call state apart from the shared logger; each call builds its own configuration
    /// and user contexts.
    /// </summary>
    public class XenAppSDKClient : IXenAppSDKClient
    {
        /// <summary>
        /// Shared by all instances and named after the full type name.
        /// </summary>
        private static Logger log = Logger.getLogger(typeof(XenAppSDKClient).FullName);

        /// <summary>
        /// Direct launch: no STA or gateway routing is set up, so the configuration only names the
        /// farm and its XML service.
        /// </summary>
        public ICAFile GenerateICAFile(LaunchContext launchContext)
        {
            // The cast throws InvalidCastException if sdkLaunchContext holds any other type.
            WISDKLaunchContext wiSDKLaunchContext = (WISDKLaunchContext)launchContext.sdkLaunchContext;
            Configuration configuration = GetConfiguration(
                                                launchContext.serverName,
                                                wiSDKLaunchContext.serverPort,
                                                wiSDKLaunchContext.farmName,
                                                wiSDKLaunchContext.xmlServiceTransportProtocol,
                                                wiSDKLaunchContext.sslRelayPortNum);
            // The common path may rewrite launchContext.appName before the launch.
            return GenerateICAFileCommon(launchContext, configuration);
        }

        /// <summary>
        /// Resolves the SDK resource id whose display name equals the last separator-delimited part
        /// of appName, without launching anything; returns an empty string when nothing matches.
        /// </summary>
        public string GenerateStaticDesktopBrowserName(
            UserPrincipal userPrincipal,
            String farmName,
            String serverName,
            String serverPort,
            String appName,
            XMLServiceTransportProtocol xmlserviceTransportProtocol,
            int sslRelayPort)
        {
            Configuration configuration = GetConfiguration(serverName,
                                                serverPort,
                                                farmName,
                                                xmlserviceTransportProtocol,
                                                sslRelayPort);
            return RetrieveStaticDesktopName(userPrincipal, appName, configuration);
        }
        
        /// <summary>
        /// External launch through a gateway: input is validated first, then the configuration's
        /// default routing is replaced before the common launch path runs.
        /// </summary>
        public ICAFile GenerateICAFileForExternalAccess(LaunchContext launchContext)
        {
            WISDKLaunchContext wiSDKLaunchContext = (WISDKLaunchContext)launchContext.sdkLaunchContext;
            // Validation runs before any SDK object is built, so empty STA lists or missing
            // server, port or farm fail without contacting the farm.
            ValidateWebInterfaceLaunch(launchContext);
            Configuration configuration = GetConfiguration(
                                                launchContext.serverName,
                                                wiSDKLaunchContext.serverPort,
                                                wiSDKLaunchContext.farmName,
                                                wiSDKLaunchContext.xmlServiceTransportProtocol,
                                                wiSDKLaunchContext.sslRelayPortNum);
            // The routing policy is changed in place on the configuration, so the returned policy
            // is not needed here.
            CreateConnectionRoutingPolicy(configuration,
                                            wiSDKLaunchContext.staServerURLs,
                                            launchContext.externalAccessServerHost,
                                            launchContext.externalAccessServerPort);
            return GenerateICAFileCommon(launchContext, configuration);
        }

        /// <summary>
        /// Throws NoSTAServerException when the STA list is empty, then checks server, port and
        /// farm name.
        /// </summary>
        private void ValidateWebInterfaceLaunch(LaunchContext launchContext)
        {
            WISDKLaunchContext wiSDKLaunchContext = (WISDKLaunchContext)launchContext.sdkLaunchContext;

            List<String> staServers = wiSDKLaunchContext.staServerURLs;
            // A null staServerURLs list throws NullReferenceException here rather than
            // NoSTAServerException.
            if (staServers.Count == 0)
            {
                throw new NoSTAServerException();
            }
            // Server and port are checked before the farm name.
            ValidateConfiguration(launchContext.serverName,wiSDKLaunchContext.serverPort,wiSDKLaunchContext.farmName);
        }

        /// <summary>
        /// Same lookup as GenerateStaticDesktopBrowserName but with gateway routing installed;
        /// unlike the launch path, no check rejects an empty STA list, which just gives a ticket
        /// group with no URLs.
        /// </summary>
        public String GenerateStaticDesktopBrowserNameForExternalAccess(
            UserPrincipal userPrincipal,
            String farmName,
            String serverName,
            String serverPort,
            String appName,
            XMLServiceTransportProtocol xmlserviceTransportProtocol,
            int sslRelayPort,
            List<String> staServerURLs,
            String externalAccessServerHost,
            String externalAccessServerPort)
        {
            Configuration configuration = GetConfiguration(serverName,
                                                serverPort,
                                                farmName,
                                                xmlserviceTransportProtocol,
                                                sslRelayPort);

            CreateConnectionRoutingPolicy(configuration, staServerURLs, externalAccessServerHost, externalAccessServerPort);

            return RetrieveStaticDesktopName(userPrincipal, appName, configuration);
        }

        /// <summary>
        /// Authenticates, optionally swaps appName for the resolved browser name, launches with ICA
        /// 3.0 client type and converts the result into an ICAFile. Catch order matters: the
        /// specific SDK exceptions and InvalidCredentialsException sit before the System.Exception
        /// handler, which would otherwise wrap them in a LaunchException.
        /// </summary>
        private ICAFile GenerateICAFileCommon(LaunchContext launchContext,Configuration configuration)
        {
            AppLaunchInfo launchInfo = null;
            UserContext webpnUserContext = null;
            try
            {
                // If this throws, webpnUserContext stays null and the finally block skips closing;
                // on rejected credentials CreateUserContext closes the context itself.
                webpnUserContext = CreateUserContext(launchContext.userPrincipal, launchContext.appName, configuration);

                // This mutates the caller's LaunchContext, so after the call appName may hold the
                // resolved browser name.
                if (Utils.isApplicationName(launchContext.appName) || launchContext.isStaticDesktopLaunch)
                {
                    setAppNameInLaunchContext(launchContext, configuration);
                }

                // The name passed here is the possibly rewritten appName.
                launchInfo = webpnUserContext.launchApp(launchContext.appName, new AppLaunchParams(ClientType.ICA_30));

                // The two null arguments leave the remaining conversion inputs unset.
                ICAFile iCAFile = webpnUserContext.convertToICAFile(launchInfo, null, null);
                log.Verbose("ICA file created successfully");

                return iCAFile;
            }
            catch (com.citrix.wing.NoSuchResourceException exp)
            {
                // The SDK exception is logged with the name, then replaced by the broker
                // exception, which carries no message or inner exception.
                log.Error("Invalid application or desktop name." + launchContext.appName, exp);
                throw new HznXenIntegrationBroker.ApplicationException.NoSuchResourceException();
            }
            catch (com.citrix.wing.DesktopUnavailableException exp)
            {
                log.Error("No desktop is available to address your request. Try again later.", exp);
                throw new HznXenIntegrationBroker.ApplicationException.DesktopUnavailableException();
            }
            catch (com.citrix.wing.PasswordExpiredException exp)
            {
                log.Error("The password has expired. Enter a valid password for the application : " + launchContext.appName, exp);
                throw new HznXenIntegrationBroker.ApplicationException.PasswordExpiredException();
            }
            catch (com.citrix.wing.ResourceUnavailableException exp)
            {
                log.Error("The application" + launchContext.appName + " is currently unavailable.", exp);
                throw new HznXenIntegrationBroker.ApplicationException.ResourceUnavailableException();
            }
            catch (com.citrix.wing.SessionLimitExceededException exp)
            {
                log.Error("All the allowed session(s) for the resource are being used for application name : " + launchContext.appName, exp);
                throw new HznXenIntegrationBroker.ApplicationException.SessionLimitExceededException();
            }
            catch (com.citrix.wing.ResourceUseException exp)
            {
                log.Error("An active session is already running. Log off the session and try again for application : " + launchContext.appName, exp);
                throw new HznXenIntegrationBroker.ApplicationException.ResourceUseException();
            }
            catch (com.citrix.wing.SourceIOException exp)
            {
                log.Error("XenFarm server is not reachable for application : " + launchContext.appName, exp);
                throw new HznXenIntegrationBroker.ApplicationException.InvalidXenFarmServerException();
            }
            catch (InvalidCredentialsException)
            {
                // Rethrown unchanged so the caller can tell bad credentials apart from other
                // launch failures.
                throw;
            }
            catch (System.Exception exp)
            {
                log.Error("Citrix application Launch has failed ", exp);
                // Only the message of the unexpected exception is carried over.
                throw new HznXenIntegrationBroker.ApplicationException.LaunchException(exp.Message);
            }
            finally
            {
                // The context and its adaptor are closed whether the launch succeeds or fails.
                if (webpnUserContext != null)
                {
                    // Uses the same context created above, so only one close happens per launch.
                    closeUserContext(webpnUserContext);
                    log.Verbose("User context closed successfully");
                }
            }
        }

        /// <summary>
        /// Opens its own user context, lists every visible resource and returns the id of the first
        /// whose display name exactly matches, or an empty string.
        /// </summary>
        private string RetrieveStaticDesktopName(
            UserPrincipal userPrincipal,
            String appName,
            Configuration configuration)
        {
            // Empty string is the result when no resource matches.
            String desktopName = String.Empty;

            // Created outside the try block, so a failure here leaves nothing for the finally
            // block to close.
            UserContext webpnUserContext = CreateUserContext(userPrincipal, appName, configuration);

            // LastIndexOf returns -1 when the separator is absent, so adding 1 gives 0 and the
            // whole name is kept; for "P" followed by the separator and "Q", only "Q" is compared.
            String desktopDisplayName = appName.Substring(appName.LastIndexOf(Const.DOT_SEPARATOR) + 1);
            log.Info("Static Desktop Name = " + desktopDisplayName);

            try
            {
                ResourceInfoSet resourceInfoSet =  webpnUserContext.findAllVisibleResources();
                foreach (ResourceInfo resourcInfo in resourceInfoSet.getResources())
                {
                    // Comparison is ordinal and case-sensitive, via String.Equals.
                    if (desktopDisplayName.Equals(resourcInfo.getDisplayName()))
                    {
                        // The id, not the display name, is returned, and the break keeps the first
                        // match when display names repeat.
                        desktopName = resourcInfo.getId();
                        break;
                    }
                }
            }
            finally
            {
                // The context is closed even if findAllVisibleResources throws.
                closeUserContext(webpnUserContext);
                log.Verbose("User context closed successfully");
            }

            // Callers treat an empty result as no match.
            return desktopName;
        }
        

        /// <summary>
        /// Runs the pipeline already set up on powerShell and turns each returned object into one
        /// dictionary of property name to string value, in result order.
        /// </summary>
        protected List<Dictionary<string, string>> InvokeCommand(PowerShell powerShell)
        {
            List<Dictionary<string, string>> psResults = new List<Dictionary<string, string>>();
            log.Verbose("Ready to Invoke powerShell command");
            // Invoke runs synchronously; an error thrown by the pipeline propagates to the caller
            // with no rows returned.
            foreach (PSObject invokeDynamicResult in powerShell.Invoke())
            {
                Dictionary<string, string> row = new Dictionary<string, string>();
                foreach (PSPropertyInfo prop in invokeDynamicResult.Properties)
                {
                    String name = prop.Name;
                    String value = null;
                    // TypeConversion.ConvertToString receives the whole property, not just its
                    // value.
                    if (prop.Value != null)
                    {
                      value = TypeConversion.ConvertToString(prop);
                    }
                    else
                    {
                      // Null property values become empty strings, so every row value is non-null.
                      value = string.Empty;
                    }
                    // Dictionary.Add throws ArgumentException if two properties share a name.
                    row.Add(name, value);
                }

                psResults.Add(row);
            }
            log.Verbose("Sucessfully executed powerShell command");

            return psResults;
        }

        /// <summary>
        /// Replaces every existing DMZ routing rule with a single default secure-gateway route
        /// whose ticket authorities are the given STA servers. The policy object comes from the
        /// configuration, so the change lands there.
        /// </summary>
        private ConnectionRoutingPolicy CreateConnectionRoutingPolicy(
            Configuration configuration,
            List<String> staServerURLs, String externalAccessServerHost, String externalAccessServerPort)
        {
            ConnectionRoutingPolicy routingPolicy = configuration.getDMZRoutingPolicy();
            // Clearing first ensures only the default route set below applies.
            routingPolicy.getRules().clear();
            STAGroup ticketAuthorities = new STAGroup();
            // Each STA URL gets the same suffix, so the list should hold base URLs without it.
            string ctxSTAURLSuffix = Utils.GetCtxSTAURLSuffix();
            foreach (String ticketURL in staServerURLs)
            {
                ticketAuthorities.addSTAURL(ticketURL + ctxSTAURLSuffix);
            }
            
            int serverPortNum;
            // The port is parsed only after the STA group is built; "443" gives 443, while "abc"
            // or an empty string throws a plain System.Exception.
            if (!int.TryParse(externalAccessServerPort, out serverPortNum))
            {
                throw new System.Exception("Invalid external access server port number");
            }
            // The gateway host is passed through unchecked.
            SGConnectionRoute connectionRoute = new SGConnectionRoute(externalAccessServerHost);
            // Session reliability comes from a shared setting, not from the caller.
            connectionRoute.setUseSessionReliability(Utils.IsUseSessionReliability());
            connectionRoute.setGatewayPort(serverPortNum);
            connectionRoute.setTicketAuthorities(ticketAuthorities);
            // Becomes the route for any connection no rule matches, and with the rules cleared
            // that is every connection.
            routingPolicy.setDefault(connectionRoute);
            return routingPolicy;
        }

        /// <summary>
        /// Builds a WebPN for the configuration, opens a user context, checks the user's domain
        /// credentials, then adds a farm binding with the same token for every farm the WebPN
        /// reports. The caller owns the returned context and must close it.
        /// </summary>
        private UserContext CreateUserContext(UserPrincipal userPrincipal, String appName, Configuration configuration)
        {
            // WebPNBuilder.getInstance returns the SDK's shared builder rather than a new one.
            WebPNBuilder builder = WebPNBuilder.getInstance();
            WebPN webpn = builder.createWebPN(configuration, new XenAppStaticEnvAdaptor());
            UserContext webpnUserContext =
               builder.createInitialUserContext(webpn, new XenAppUserEnvAdaptor());
            log.Verbose("User context created successfully");

            // Username, domain and password come straight from the principal with no checks here.
            AccessToken accToken = new UserDomainPasswordCredentials(userPrincipal.userName, userPrincipal.domain, userPrincipal.password);
            // Validation is done by the WebPN, not the user context, before any farm is bound.
            AccessTokenValidity accessTokenValidity = webpn.checkAccessTokenWithExpiry(accToken);

            // On failure the context is closed here because callers never receive it.
            if (!accessTokenValidity.getValidationResult().isSuccess())
            {
                closeUserContext(webpnUserContext);
                throw new InvalidCredentialsException();
            }
            log.Verbose("Credential verfied successfully");

            // Every farm returned is bound, not only the one named in the configuration.
            MPSFarm[] farms = webpn.getMPSFarms();
            java.util.Set farmBindings = webpnUserContext.getActiveFarms();
            for (int i = 0; i < farms.Length; i++) {
              // Each binding reuses the token just validated.
              farmBindings.add(new FarmBinding(farms[i].getName(), accToken));
            }

            return webpnUserContext;
        }

        /// <summary>
        /// Leaves appName unchanged when the lookup returns null or empty.
        /// </summary>
        private void setAppNameInLaunchContext(LaunchContext launchContext, Configuration configuration)
        {
            String browserName = getBrowserName(launchContext, configuration);
            if (!String.IsNullOrEmpty(browserName))
            {
                launchContext.appName = browserName;
            }
            
        }

        /// <summary>
        /// Prefers the name from the PowerShell cmdlet and falls back to the SDK resource search by
        /// display name.
        /// </summary>
        private String getBrowserName(LaunchContext launchContext, Configuration configuration)
        {
            // An empty result here selects the SDK fallback below.
            string browserContent = Utils.GetStaticDesktopBrowserNameUsingPowerShellCMDLET(launchContext);

            // The part after the last separator, or the whole name when there is none.
            String tempName = launchContext.appName.Substring(launchContext.appName.LastIndexOf(Const.DOT_SEPARATOR) + 1);

            if (String.IsNullOrEmpty(browserContent))
            {
                // The fallback returns the bare resource id with no prefix, unlike the cmdlet
                // branch.
                browserContent = RetrieveStaticDesktopName(
                    launchContext.userPrincipal,
                    tempName,
                    configuration);
            }
            else
            {
                // Only the part after the last separator is swapped: "A.B" becomes "A.X", and
                // "B.B" becomes "B.X".
                browserContent = launchContext.appName.Substring(0, launchContext.appName.LastIndexOf(Const.DOT_SEPARATOR) + 1) + browserContent;
            }

            // May be empty, in which case setAppNameInLaunchContext keeps the old name.
            return browserContent;
        }

        /// <summary>
        /// Builds a Configuration with exactly one farm that has exactly one XML service connection
        /// using the chosen transport.
        /// </summary>
        private Configuration GetConfiguration(String serverName, String serverPort, String farmName,
                                                    XMLServiceTransportProtocol xmlServiceTransportProtocol,
                                                    int sslRelayPort
                                                    )
        {
            // The port stays a string here and is not parsed.
            ServiceAddress xmlServiceAddress = new ServiceAddress(serverName, serverPort);
            MPSFarmConfig farmConfig = new MPSFarmConfig(farmName);
            MPSConnectionConfig connectionConfig = new MPSConnectionConfig(xmlServiceAddress);

            // Only the three named values set a transport; any other cast value leaves the SDK's
            // default transport in place.
            switch (xmlServiceTransportProtocol)
            {
                case XMLServiceTransportProtocol.HTTP:
                    {
                        connectionConfig.setTransport(XMLServiceTransport.HTTP);
                        break;
                    }
                case XMLServiceTransportProtocol.HTTPS:
                    {
                        connectionConfig.setTransport(XMLServiceTransport.HTTPS);
                        break;
                    }
                // The relay port is applied only for SSL relay, so sslRelayPort is ignored for
                // HTTP and HTTPS.
                case XMLServiceTransportProtocol.SSL_RELAY:
                    {
                        connectionConfig.setSSLRelayPort(sslRelayPort);
                        connectionConfig.setTransport(XMLServiceTransport.SSL_RELAY);
                        break;
                    }
            }

            // Added after the transport is set so the farm holds the finished connection settings.
            farmConfig.addConnection(connectionConfig);

            Configuration configuration = new Configuration();
            configuration.addMPSFarmConfig(farmConfig);

            return configuration;
        }

        /// <summary>
        /// Empty or null server or port throws InvalidXenFarmServerException; an empty or null farm
        /// name throws InvalidXenFarmNameException.
        /// </summary>
        private void ValidateConfiguration(String serverName, String serverPort, String farmName)
        {
            if (String.IsNullOrEmpty(serverName) || String.IsNullOrEmpty(serverPort))
            {
                throw new InvalidXenFarmServerException();
            }

            if (String.IsNullOrEmpty(farmName))
            {
                throw new InvalidXenFarmNameException();
            }
        }

        /// <summary>
        /// Closes a user context and then commits and destroys its environment adaptor, in that
        /// order.
        /// </summary>
        private void closeUserContext(UserContext userContext)
        {
            // Fetched before close so the same adaptor can still be committed and destroyed
            // afterwards.
            UserEnvironmentAdaptor userEnvironmentAdaptor = userContext.getEnvironmentAdaptor();
            userContext.close();
            // State is committed after the context is closed and before the adaptor is destroyed.
            userEnvironmentAdaptor.commitState();
            userEnvironmentAdaptor.destroy();
        }
    }
}
