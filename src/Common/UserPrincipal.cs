using System.Runtime.Serialization;

namespace HznXenIntegrationBroker.Common
{
    /// <summary>
    /// The user a launch is made for, sent by the caller as the JSON body of a launch request.
    /// </summary>
    [DataContract]
    public class UserPrincipal
    {
        [DataMember]
        public string userName;

        [DataMember]
        public string domain;

        [DataMember]
        public string password;
    }
}
