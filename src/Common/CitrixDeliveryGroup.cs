/*
 * Data contract for a Citrix delivery group that inherits every CitrixApplication member and adds
 * group-level fields; counts such as TotalApplications and TotalDesktops, and flags such as
 * InMaintenanceMode and SecureIcaRequired, are all carried as strings.
 */
using System.Web;
using System.Runtime.Serialization;

namespace HznXenIntegrationBroker.Common
{
    /// <summary>
    /// This class defines citrix delivery group
    /// </summary>
    [DataContract]
    public class CitrixDeliveryGroup : CitrixApplication
    {
        [DataMember]
        public string Name;
        [DataMember]
        public string DeliveryType;
        [DataMember]
        public string DesktopKind;
        [DataMember]
        public string InMaintenanceMode;
        [DataMember]
        public string SecureIcaRequired;
        [DataMember]
        public string SessionSupport;
        [DataMember]
        public string TotalApplications;
        [DataMember]
        public string TotalDesktops;

        [DataMember]
        public string Tags;

    }
}
