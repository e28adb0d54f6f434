/*
 * Data contract describing one published Citrix application for serialization; every member is a
 * public string field, so flags such as Enabled and HideWhenDisabled travel as text rather than
 * booleans. CitrixDeliveryGroup extends it, so these members also appear in every serialized
 * delivery group.
 */
using System;
using System.Web;
using System.Runtime.Serialization;

namespace HznXenIntegrationBroker.Common
{
    /// <summary>
    /// This class defines citrix application
    /// </summary>
    [DataContract]
    public class CitrixApplication
    {
        [DataMember]
        public string ApplicationName;
        [DataMember]
        public string BrowserName;
        [DataMember]
        public string Description;
        [DataMember]
        public string Enabled;
        [DataMember]
        public string HideWhenDisabled;
        [DataMember]
        public string FolderPath;
        [DataMember]
        public string ClientFolder;
        [DataMember]
        public string MachineName;
        [DataMember]
        public string UUID;
        [DataMember]
        public string ApplicationId;
        [DataMember]
        public string IconUid;
        [DataMember]
        public string ApplicationType;     
    }
}
