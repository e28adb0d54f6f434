using System.Collections.Generic;
using System.Web;
using System.Runtime.Serialization;

namespace HznXenIntegrationBroker.Common
{
    /// <summary>
    /// This class defines launch context
    /// </summary>
    [DataContract]
    public class LaunchContext
    {
        /// <summary>
        /// userPrincipal associated for this context
        /// </summary>
        [DataMember]
        public UserPrincipal userPrincipal;

        [DataMember]
        public string serverName;

        [DataMember]
        public bool isAssigned;

        [DataMember]
        public string appName;

        [DataMember]
        public string deliveryGroupUid;

        [DataMember]
        public string associatedUserUPN;

        [DataMember]
        public string allocationType;

        [DataMember]
        public string externalAccessServerHost;

        [DataMember]
        public string externalAccessServerPort;

        [DataMember]
        public bool isStaticDesktopLaunch;
        [DataMember]
        public string computerName;

        /// <summary>
        /// Only one concrete subtype is set per launch, depending on which SDK performs it.
        /// </summary>
        [DataMember]
        public AbstractSDKLaunchContext sdkLaunchContext;
    }

    /// <summary>
    /// This class defines SDK specific launch context
    /// All the SDK specific detail must be specified here
    /// </summary>
    [DataContract]
    [KnownType(typeof(StorefrontAPILaunchContext))]
    [KnownType(typeof(WISDKLaunchContext))]
    public abstract class AbstractSDKLaunchContext
    {
       
    }

    /// <summary>
    /// This class defines storefront api specific launch context
    /// </summary>
    [DataContract]
    public class StorefrontAPILaunchContext : AbstractSDKLaunchContext
    {
        [DataMember]
        public string webServerURL;
    }

    /// <summary>
    /// This class defines ws sdk specific launch context
    /// </summary>
    [DataContract]
    public class WISDKLaunchContext : AbstractSDKLaunchContext
    {
        [DataMember]
        public string xmlServiceTransport; 
        [DataMember]
        public string sslRelayPort;
        /// <summary>
        /// Holds one URL per ticketing server; the list may hold several.
        /// </summary>
        [DataMember]
        public List<string> staServerURLs;

        [DataMember]
        public string farmName;

        [DataMember]
        public string serverPort;

        [DataMember]
        public XMLServiceTransportProtocol xmlServiceTransportProtocol;

        /// <summary>
        /// Numeric form of sslRelayPort, kept alongside the string value.
        /// </summary>
        [DataMember]
        public int sslRelayPortNum;
    }

}
