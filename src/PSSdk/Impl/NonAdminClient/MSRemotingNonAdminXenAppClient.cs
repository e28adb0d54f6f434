/*
 * A non-admin client whose remote sessions target the standard PowerShell shell URI instead of the
 * XenApp one.
 */
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.PSSdk.Impl.NonAdminClient
{
    public class MSRemotingNonAdminXenAppClient : NonAdminXenAppClient
    {
        public MSRemotingNonAdminXenAppClient(XenAppConnectionParams xenAppConnectionParams) 
            : base(xenAppConnectionParams)
        {
        }
        protected override string GetShellURI()
        {
            return Const.POWERSHELL_SHELL_URI;
        }
    }
}
