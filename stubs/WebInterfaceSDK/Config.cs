// Stand-in for the Web Interface SDK over stubs/farm.json: farm connections and gateway routing.
using System.Collections.Generic;

namespace com.citrix.wing.config
{
    /// <summary>The farms a WebPN talks to and how launches are routed to them.</summary>
    public class Configuration
    {
        internal readonly List<MPSFarmConfig> farms = new List<MPSFarmConfig>();
        private readonly ConnectionRoutingPolicy dmzRoutingPolicy = new ConnectionRoutingPolicy();

        public void addMPSFarmConfig(MPSFarmConfig farmConfig)
        {
            farms.Add(farmConfig);
        }

        public ConnectionRoutingPolicy getDMZRoutingPolicy()
        {
            return dmzRoutingPolicy;
        }
    }

    public class ServiceAddress
    {
        internal readonly string host;
        internal readonly string port;

        public ServiceAddress(string host, string port)
        {
            this.host = host;
            this.port = port;
        }

        public override string ToString()
        {
            return host + ":" + port;
        }
    }

    public class MPSFarmConfig
    {
        internal readonly string farmName;
        internal readonly List<MPSConnectionConfig> connections = new List<MPSConnectionConfig>();

        public MPSFarmConfig(string farmName)
        {
            this.farmName = farmName;
        }

        public void addConnection(MPSConnectionConfig connection)
        {
            connections.Add(connection);
        }
    }

    public class MPSConnectionConfig
    {
        internal readonly ServiceAddress address;
        /// <summary>
        /// Transport and SSL relay port are stored, but nothing in this stub reads them. In the
        /// real SDK they select how the XML service is reached.
        /// </summary>
        internal XMLServiceTransport transport = XMLServiceTransport.HTTP;
        internal int sslRelayPort = 443;

        public MPSConnectionConfig(ServiceAddress address)
        {
            this.address = address;
        }

        public void setTransport(XMLServiceTransport transport)
        {
            this.transport = transport;
        }

        public void setSSLRelayPort(int port)
        {
            sslRelayPort = port;
        }
    }

    public enum XMLServiceTransport
    {
        HTTP,
        HTTPS,
        SSL_RELAY
    }

    /// <summary>How launches reach the session hosts; only the default route is applied.</summary>
    public class ConnectionRoutingPolicy
    {
        private readonly java.util.Set rules = new java.util.Set();
        internal ConnectionRoute defaultRoute;

        public java.util.Set getRules()
        {
            return rules;
        }

        public void setDefault(ConnectionRoute route)
        {
            defaultRoute = route;
        }
    }

    public abstract class ConnectionRoute
    {
    }

    /// <summary>A route through a secure gateway, with tickets issued by the STAs of a group.</summary>
    public class SGConnectionRoute : ConnectionRoute
    {
        internal readonly string gatewayHost;
        internal int gatewayPort = 443;
        internal bool useSessionReliability;
        internal STAGroup ticketAuthorities = new STAGroup();

        public SGConnectionRoute(string gatewayHost)
        {
            this.gatewayHost = gatewayHost;
        }

        public void setUseSessionReliability(bool use)
        {
            useSessionReliability = use;
        }

        public void setGatewayPort(int port)
        {
            gatewayPort = port;
        }

        public void setTicketAuthorities(STAGroup group)
        {
            ticketAuthorities = group;
        }
    }

    public class STAGroup
    {
        internal readonly List<string> urls = new List<string>();

        public void addSTAURL(string url)
        {
            urls.Add(url);
        }
    }
}
