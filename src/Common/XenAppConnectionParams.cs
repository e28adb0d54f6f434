namespace HznXenIntegrationBroker.Common
{
    /// <summary>
    /// What a client needs to reach the farm and run one command there. maxRecordCount and
    /// skipRecord stay null unless the caller asked for a page.
    /// </summary>
    public class XenAppConnectionParams
    {
        public string username;
        public string password;
        public string domainName;
        public string computerName;
        public XenAppServerVersion xenAppVersion;
        public string maxRecordCount;
        public string skipRecord;
    }
}
