/*
 * Data contract describing one Citrix desktop for serialization, unrelated by inheritance to
 * CitrixApplication; every member is a string, including the IsEnabled and
 * IncludedUserFilterEnabled flags, and UUID and Uid are carried as separate fields.
 */
using System.Runtime.Serialization;

namespace HznXenIntegrationBroker.Common
{
    /// <summary>
    /// This class defines Citrix desktop
    /// </summary>
    [DataContract]
    public class CitrixDesktop
    {
        [DataMember]
        public string BrowserName;
        [DataMember]
        public string Description;
        [DataMember]
        public string DesktopGroupUid;
        [DataMember]
        public string IsEnabled;
        [DataMember]
        public string IncludedUserFilterEnabled;
        [DataMember]
        public string IncludedUsers;
        [DataMember]
        public string Name;
        [DataMember]
        public string PublishedName;
        [DataMember]
        public string UUID;
        [DataMember]
        public string Uid;


    }

}
