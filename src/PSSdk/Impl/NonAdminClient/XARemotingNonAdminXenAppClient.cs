using HznXenIntegrationBroker.Common;
using System.Management.Automation.Runspaces;

namespace HznXenIntegrationBroker.PSSdk.Impl.NonAdminClient
{
    /// <summary>
    /// Non-admin client for all non-legacy versions, using the XenApp-specific shell URI.
    /// </summary>
    public class XARemotingNonAdminXenAppClient : NonAdminXenAppClient
    {
        public XARemotingNonAdminXenAppClient(XenAppConnectionParams xenAppConnectionParams)
            : base(xenAppConnectionParams)
        {
        }

        /// <summary>
        /// Takes an explicit command loader instead of the singleton, and a pool to start with.
        /// </summary>
        public XARemotingNonAdminXenAppClient(XenAppConnectionParams xenAppConnectionParams, ICommandLoader commandLoader, RunspacePool runspacePool) 
            : base(xenAppConnectionParams, commandLoader, runspacePool)
        { 
        }

        protected override string GetShellURI()
        {
            return Const.XENAPP_SHELL_URI;
        }
    }
}
