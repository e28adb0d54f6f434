using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.PSSdk.Impl.AdminClient
{
    /// <summary>
    /// Admin client for 7.x sites: the same local pool with the Broker and Configuration snap-ins.
    /// </summary>
    public class XARemotingAdminXenApp75Client : XARemotingAdminXenAppClient
    {
        public static new XARemotingAdminXenApp75Client GetXARemotingAdminXenAppClient(XenAppConnectionParams xenAppConnectionParams)
        {
            return new XARemotingAdminXenApp75Client();
        }

        protected override string[] GetSnapIns()
        {
            return Const.CITRIX_XENAPP_7_NAMESPACE;
        }
    }
}
