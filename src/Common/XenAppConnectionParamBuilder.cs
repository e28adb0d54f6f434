/*
 * Fills one XenAppConnectionParams object through chained With calls, each writing one field and
 * returning the same builder. Build hands back that very object without copying it. A With call
 * made after Build therefore changes the object already returned, so each builder serves one
 * connection only.
 */
namespace HznXenIntegrationBroker.Common
{
    /// <summary>
    /// Builds XenAppConnectionParams step by step; a value never set stays null.
    /// </summary>
    public class XenAppConnectionParamBuilder
    {
        private readonly XenAppConnectionParams xenAppConnectionParams = new XenAppConnectionParams();

        public static XenAppConnectionParamBuilder aXenAppConnectionParam()
        {
            return new XenAppConnectionParamBuilder();
        }

        public XenAppConnectionParamBuilder WithUsername(string username)
        {
            xenAppConnectionParams.username = username;
            return this;
        }

        public XenAppConnectionParamBuilder WithPassword(string password)
        {
            xenAppConnectionParams.password = password;
            return this;
        }

        public XenAppConnectionParamBuilder WithDomainName(string domainName)
        {
            xenAppConnectionParams.domainName = domainName;
            return this;
        }

        public XenAppConnectionParamBuilder WithComputerName(string computerName)
        {
            xenAppConnectionParams.computerName = computerName;
            return this;
        }

        public XenAppConnectionParamBuilder WithXenAppServerVersion(XenAppServerVersion xenAppVersion)
        {
            xenAppConnectionParams.xenAppVersion = xenAppVersion;
            return this;
        }

        /// <summary>
        /// The page size: how many records to select.
        /// </summary>
        public XenAppConnectionParamBuilder WithSelectRecord(string pageSize)
        {
            // pageSize is stored in maxRecordCount as text, unchecked, so a value such as "abc" is
            // kept as it is.
            xenAppConnectionParams.maxRecordCount = pageSize;
            return this;
        }

        public XenAppConnectionParamBuilder WithSkipRecord(string startIndex)
        {
            // startIndex is stored in skipRecord exactly as given, as text like the page size.
            xenAppConnectionParams.skipRecord = startIndex;
            return this;
        }

        public XenAppConnectionParams Build()
        {
            return xenAppConnectionParams;
        }
    }
}
