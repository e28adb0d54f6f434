// Stand-in for the Web Interface SDK over stubs/farm.json: the WebPN, its user contexts and the farm's entitlements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using com.citrix.authentication.tokens;
using com.citrix.wing.config;
using com.citrix.wing.types;
using StandIn;
using Row = System.Collections.Generic.Dictionary<string, object>;

namespace com.citrix.wing.webpn
{
    /// <summary>Supplied by the host: where the WebPN writes its messages.</summary>
    public interface StaticEnvironmentAdaptor
    {
        Logger getLogger();
    }

    /// <summary>Supplied by the host: the state kept for one user between requests.</summary>
    public interface UserEnvironmentAdaptor
    {
        object getSessionState(string key);
        void setSessionState(string key, object value);
        void commitState();
        void destroy();
    }

    public class WebPNBuilder
    {
        private static readonly WebPNBuilder instance = new WebPNBuilder();

        private WebPNBuilder()
        {
        }

        public static WebPNBuilder getInstance()
        {
            return instance;
        }

        public WebPN createWebPN(Configuration configuration, StaticEnvironmentAdaptor adaptor)
        {
            return new WebPN(configuration, adaptor);
        }

        public UserContext createInitialUserContext(WebPN webpn, UserEnvironmentAdaptor adaptor)
        {
            return new UserContext(webpn, adaptor);
        }
    }

    public class MPSFarm
    {
        private readonly string name;

        internal MPSFarm(string name)
        {
            this.name = name;
        }

        public string getName()
        {
            return name;
        }
    }

    /// <summary>Binds a user's token to a farm so that the farm's resources become visible.</summary>
    public class FarmBinding
    {
        internal readonly string farmName;
        internal readonly AccessToken token;

        public FarmBinding(string farmName, AccessToken token)
        {
            this.farmName = farmName;
            this.token = token;
        }
    }

    /// <summary>The farms of one configuration, reached through their XML services.</summary>
    public class WebPN
    {
        internal readonly Configuration configuration;
        private readonly StaticEnvironmentAdaptor adaptor;
        private Row farm;

        internal WebPN(Configuration configuration, StaticEnvironmentAdaptor adaptor)
        {
            this.configuration = configuration;
            this.adaptor = adaptor;
        }

        public AccessTokenValidity checkAccessTokenWithExpiry(AccessToken token)
        {
            Row data = contactFarms();
            UserDomainPasswordCredentials credentials = token as UserDomainPasswordCredentials;
            Row user = credentials == null ? null
                : StandInFarm.Authenticate(data, credentials.user, credentials.domain, credentials.password);
            string who = credentials == null ? "(no credentials)" : credentials.domain + "\\" + credentials.user;
            if (user == null)
            {
                log("Credentials rejected for " + who);
                return new AccessTokenValidity(false);
            }
            if ((bool)user["PasswordExpired"])
            {
                log("Password expired for " + user["Name"]);
                throw new PasswordExpiredException("The password of " + user["Name"] + " has expired");
            }
            log("Credentials accepted for " + user["Name"]);
            return new AccessTokenValidity(true);
        }

        public MPSFarm[] getMPSFarms()
        {
            return configuration.farms.Select(config => new MPSFarm(config.farmName)).ToArray();
        }

        /// <summary>The farm data as last read from the XML services, read now if never.</summary>
        internal Row Farm
        {
            get { return farm ?? contactFarms(); }
        }

        internal void log(string message)
        {
            Logger logger = adaptor == null ? null : adaptor.getLogger();
            if (logger != null)
            {
                logger.log(MessageType.Information, message);
            }
        }

        /// <summary>Re-reads farm.json; each configured farm must have a connection at its XML service.</summary>
        private Row contactFarms()
        {
            if (configuration.farms.Count == 0)
            {
                throw new SourceIOException("No farm is configured");
            }
            // No XML service is contacted over the network as in the real SDK; the farm file is
            // reread instead. A configured farm counts as answering when any of its connections
            // matches the file's single xmlService address: the host is compared ignoring case and
            // the port as text, so a port "80" matches a stored 80, but "080" does not.
            Row data = StandInFarm.Load();
            Row service = (Row)data["xmlService"];
            foreach (MPSFarmConfig config in configuration.farms)
            {
                bool answered = config.connections.Any(connection =>
                    String.Equals(connection.address.host, (string)service["Address"], StringComparison.OrdinalIgnoreCase) &&
                    connection.address.port == Convert.ToString(service["Port"]));
                if (!answered)
                {
                    string tried = String.Join(", ", config.connections.Select(connection => connection.address.ToString()));
                    throw new SourceIOException("The XML service of farm " + config.farmName + " at " + tried + " did not answer");
                }
            }
            farm = data;
            return data;
        }
    }

    /// <summary>One user's view of the farms bound in getActiveFarms; unusable once closed.</summary>
    public class UserContext
    {
        private const string LaunchReferencesKey = "com.citrix.wing.webpn.LaunchReferences";
        private const string DesktopPrefix = "Citrix.MPS.Desktop.";
        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        private readonly WebPN webpn;
        private readonly UserEnvironmentAdaptor adaptor;
        private readonly java.util.Set activeFarms = new java.util.Set();
        private bool closed;

        internal UserContext(WebPN webpn, UserEnvironmentAdaptor adaptor)
        {
            this.webpn = webpn;
            this.adaptor = adaptor;
        }

        public java.util.Set getActiveFarms()
        {
            ensureOpen();
            return activeFarms;
        }

        public UserEnvironmentAdaptor getEnvironmentAdaptor()
        {
            ensureOpen();
            return adaptor;
        }

        public ResourceInfoSet findAllVisibleResources()
        {
            ensureOpen();
            return new ResourceInfoSet(visibleResources().Select(resource => resource.info).ToArray());
        }

        public AppLaunchInfo launchApp(string resourceId, AppLaunchParams launchParams)
        {
            ensureOpen();
            Entitled resource = visibleResources().FirstOrDefault(candidate => candidate.info.getId() == resourceId);
            if (resource == null)
            {
                throw new NoSuchResourceException("No visible resource has the id " + resourceId);
            }
            string host = resource.launchHost();
            webpn.log("Launching " + resourceId + " on " + host);
            return new AppLaunchInfo(resource.info, host, launchParams.clientType);
        }

        public ICAFile convertToICAFile(AppLaunchInfo launchInfo, string clientName, string clientAddress)
        {
            ensureOpen();
            SGConnectionRoute gateway = webpn.configuration.getDMZRoutingPolicy().defaultRoute as SGConnectionRoute;
            List<string> staURLs = gateway == null ? null : gateway.ticketAuthorities.urls;
            if (gateway != null && staURLs.Count == 0)
            {
                throw new SourceIOException("Gateway " + gateway.gatewayHost + " has no ticket authority to issue a ticket");
            }
            string name = launchInfo.resource.getDisplayName();
            string launchReference = randomHex(16);
            StringBuilder ica = new StringBuilder();
            Action<string> line = text => ica.Append(text).Append("\r\n");
            line("[WFClient]");
            line("Version=2");
            line("[ApplicationServers]");
            line(name + "=");
            line("[" + name + "]");
            // With a gateway, this line is built from fixed text plus 16 random bytes written as
            // 32 hex digits. No ticket authority is asked for anything, whereas the real SDK
            // obtains a ticket from one before writing the file.
            line(gateway == null ? "Address=" + launchInfo.host + ":1494" : "Address=;40;STA1;" + randomHex(16));
            line("InitialProgram=#" + launchInfo.resource.getId());
            line("TransportDriver=TCP/IP");
            line("WinStationDriver=ICA 3.0");
            line("ClientName=" + (clientName ?? "WI_" + randomHex(6)));
            if (clientAddress != null)
            {
                line("ClientAddress=" + clientAddress);
            }
            line("LaunchReference=" + launchReference);
            if (gateway != null)
            {
                line("SSLEnable=On");
                line("SSLProxyHost=" + gateway.gatewayHost + ":" + gateway.gatewayPort);
                for (int i = 0; i < staURLs.Count; i++)
                {
                    line("TicketAuthority" + (i + 1) + "=" + staURLs[i]);
                }
                if (gateway.useSessionReliability)
                {
                    line("CGPAddress=*:2598");
                    line("SessionReliabilityTTL=180");
                }
            }
            java.util.Set issued = adaptor.getSessionState(LaunchReferencesKey) as java.util.Set ?? new java.util.Set();
            issued.add(launchReference);
            adaptor.setSessionState(LaunchReferencesKey, issued);
            return new ICAFile(ica.ToString());
        }

        public void close()
        {
            ensureOpen();
            activeFarms.clear();
            closed = true;
        }

        private void ensureOpen()
        {
            if (closed)
            {
                throw new InvalidOperationException("The user context has been closed");
            }
        }

        private static string randomHex(int bytes)
        {
            byte[] buffer = new byte[bytes];
            random.GetBytes(buffer);
            return BitConverter.ToString(buffer).Replace("-", "");
        }

        /// <summary>A resource the user may see, and how to find the host that would run it.</summary>
        private class Entitled
        {
            internal ResourceInfo info;
            internal Func<string> launchHost;
        }

        /// <summary>The resources of every bound, configured farm whose token still authenticates.</summary>
        private List<Entitled> visibleResources()
        {
            Row farm = webpn.Farm;
            HashSet<string> configured = new HashSet<string>(
                webpn.getMPSFarms().Select(mpsFarm => mpsFarm.getName()), StringComparer.OrdinalIgnoreCase);
            List<Entitled> resources = new List<Entitled>();
            foreach (FarmBinding binding in activeFarms.OfType<FarmBinding>().Where(b => configured.Contains(b.farmName)))
            {
                UserDomainPasswordCredentials credentials = binding.token as UserDomainPasswordCredentials;
                Row user = credentials == null ? null
                    : StandInFarm.Authenticate(farm, credentials.user, credentials.domain, credentials.password);
                if (user != null)
                {
                    resources.AddRange(entitlements(farm, user, binding.farmName)
                        .Where(resource => !resources.Any(known => known.info.getId() == resource.info.getId())));
                }
            }
            return resources;
        }

        private static IEnumerable<Entitled> entitlements(Row farm, Row user, string farmName)
        {
            HashSet<string> principals = StandInFarm.Principals(user);
            Func<object, bool> meets = names => StandInFarm.Strings(names).Any(n => n != "" && principals.Contains(n));
            Func<object, bool> groupAccess = groupUid => StandInFarm.Table(farm, "accessPolicyRules").Any(rule =>
                same(rule["DesktopGroupUid"], groupUid) &&
                StandInFarm.Table(rule, "IncludedUsers").Any(included => meets(included["Name"]) || meets(included["UPN"])));

            foreach (Row app in StandInFarm.Table(farm, "applications"))
            {
                Func<bool> deliveryAccess = () => StandInFarm.Strings(app["AllAssociatedDesktopGroupUids"]).Any(groupAccess);
                List<string> appGroups = StandInFarm.Strings(app["AssociatedApplicationGroupUids"]).ToList();
                bool entitled = (bool)app["UserFilterEnabled"] ? meets(app["AssociatedUserNames"])
                    : appGroups.Count > 0 ? StandInFarm.Table(farm, "applicationGroups").Any(group =>
                        appGroups.Any(uid => same(group["Uid"], uid)) &&
                        ((bool)group["UserFilterEnabled"] ? meets(group["AssociatedUserNames"]) : deliveryAccess()))
                    : deliveryAccess();
                if (entitled)
                {
                    Row entitledApp = app;
                    yield return new Entitled
                    {
                        info = new ResourceInfo((string)app["BrowserName"], (string)app["DisplayName"]),
                        launchHost = () => appHost(farm, entitledApp)
                    };
                }
            }
            foreach (Row rule in StandInFarm.Table(farm, "entitlementPolicyRules"))
            {
                bool entitled = (bool)rule["IncludedUserFilterEnabled"]
                    ? StandInFarm.Table(rule, "IncludedUsers").Any(included => meets(included["Name"]) || meets(included["UPN"]))
                    : groupAccess(rule["DesktopGroupUid"]);
                if (entitled)
                {
                    object groupUid = rule["DesktopGroupUid"];
                    yield return new Entitled
                    {
                        info = new ResourceInfo(DesktopPrefix + farmName + "." + rule["BrowserName"], (string)rule["PublishedName"]),
                        launchHost = () => desktopHost(farm, groupUid, StandInFarm.Table(farm, "machines")
                            .FirstOrDefault(machine => same(machine["DesktopGroupUid"], groupUid)))
                    };
                }
            }
            foreach (Row machine in StandInFarm.Table(farm, "machines"))
            {
                if ((string)machine["AllocationType"] == "Static" && (bool)machine["IsAssigned"] &&
                    StandInFarm.Strings(machine["AssociatedUserUPN"]).Contains((string)user["UPN"], StringComparer.OrdinalIgnoreCase))
                {
                    Row assigned = machine;
                    yield return new Entitled
                    {
                        info = new ResourceInfo(DesktopPrefix + farmName + "." + machine["BrowserName"], (string)machine["PublishedName"]),
                        launchHost = () => desktopHost(farm, assigned["DesktopGroupUid"], assigned)
                    };
                }
            }
        }

        private static string appHost(Row farm, Row app)
        {
            if (!(bool)app["Enabled"])
            {
                throw new ResourceUnavailableException("The application " + app["BrowserName"] + " is disabled");
            }
            string serverName = StandInFarm.Strings(app["ServerNames"]).FirstOrDefault();
            Row server = StandInFarm.Table(farm, "servers").FirstOrDefault(candidate =>
                String.Equals((string)candidate["ServerName"], serverName, StringComparison.OrdinalIgnoreCase));
            if (server == null)
            {
                throw new ResourceUnavailableException("No server publishes the application " + app["BrowserName"]);
            }
            return (string)server["DNSName"];
        }

        private static string desktopHost(Row farm, object groupUid, Row machine)
        {
            Row group = StandInFarm.Table(farm, "deliveryGroups").FirstOrDefault(candidate => same(candidate["Uid"], groupUid));
            if (group != null && (bool)group["InMaintenanceMode"])
            {
                throw new DesktopUnavailableException("The delivery group " + group["Name"] + " is in maintenance mode");
            }
            if (machine == null)
            {
                throw new DesktopUnavailableException("No machine of delivery group " + groupUid + " can run the desktop");
            }
            return (string)machine["DNSName"];
        }

        private static bool same(object left, object right)
        {
            return Convert.ToString(left) == Convert.ToString(right);
        }
    }
}
