/*
 * Chooses a XenApp client from two inputs: whether the process runs as an admin client, and the
 * server version in the connection parameters.
 */
using HznXenIntegrationBroker.Common;
using HznXenIntegrationBroker.PSSdk.Impl.NonAdminClient;
using HznXenIntegrationBroker.PSSdk.Impl.AdminClient;


namespace HznXenIntegrationBroker.PSSdk.Impl
{
    public class XenAppClientFactory
    {
        public static IXenAppClient GetXenAppClient(XenAppConnectionParams xenAppConnectionParams)
        {
            IXenAppClient xenAppClient = null;
            // Admin clients come from each class's static getter, while non-admin clients are
            // created anew on each call.
            if(Utils.isAdminClient())
            {
                // For admin clients, a version other than the three listed leaves the result null.
                if (xenAppConnectionParams.xenAppVersion == XenAppServerVersion.Legacy)
                {
                    xenAppClient = MSRemotingAdminXenAppClient.GetMSRemotingAdminXenAppClient(xenAppConnectionParams);
                }
                else if (xenAppConnectionParams.xenAppVersion == XenAppServerVersion.Version65orLater)
                {
                    xenAppClient = XARemotingAdminXenAppClient.GetXARemotingAdminXenAppClient(xenAppConnectionParams);
                }
                else if(xenAppConnectionParams.xenAppVersion == XenAppServerVersion.Version7x)
                {
                    xenAppClient = XARemotingAdminXenApp75Client.GetXARemotingAdminXenAppClient(xenAppConnectionParams);
                    
                }
            }
            else
            {
                // Non-admin clients treat only Legacy separately, using the standard PowerShell
                // shell URI; Version65orLater, Version7x and any other value use the XenApp shell
                // URI.
                if (xenAppConnectionParams.xenAppVersion == XenAppServerVersion.Legacy)
                {
                    xenAppClient = new MSRemotingNonAdminXenAppClient(xenAppConnectionParams);
                }
                else
                {
                    xenAppClient = new XARemotingNonAdminXenAppClient(xenAppConnectionParams);
                }
            }
            
            return xenAppClient;
        }
    }
}
