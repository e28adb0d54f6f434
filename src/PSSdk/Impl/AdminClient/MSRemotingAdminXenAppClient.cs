/*
 * Creates, opens and later closes a WS-Management runspace pool for the computer named in the
 * connection parameters, through the base class's two pool hooks. GetRunspacePool keeps the pool
 * it opens in a field, and DisposeRunspacePool closes and disposes that same pool. So on one
 * instance the open must come before the dispose.
 */
using System.Management.Automation.Runspaces;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.PSSdk.Impl.AdminClient
{
    /// <summary>
    /// Admin client for legacy servers: a WS-Management pool to the server's standard PowerShell
    /// endpoint, opened with the service's own identity.
    /// </summary>
    public class MSRemotingAdminXenAppClient : BaseXenAppClient
    {
        private static Logger log = Logger.getLogger(typeof(MSRemotingAdminXenAppClient).FullName);

        private RunspacePool runspacePool;

        private MSRemotingAdminXenAppClient()
        {
            commandLoader = CommandLoader.GetCommandLoader();
        }

        public static MSRemotingAdminXenAppClient GetMSRemotingAdminXenAppClient(XenAppConnectionParams xenAppConnectionParams)
        {
            // The connection parameters are ignored here; GetRunspacePool reads them later.
            return new MSRemotingAdminXenAppClient();
        }

        protected override RunspacePool GetRunspacePool(XenAppConnectionParams xenAppConnectionParams)
        {
            log.Verbose("Creating a new RunspacePool for: " + xenAppConnectionParams.computerName);
            // The first argument turns on SSL for the connection to the given port, app name and
            // shell URI; the null credential leaves the identity to the authentication mechanism
            // set next.
            WSManConnectionInfo connectionInfo = new WSManConnectionInfo(true, xenAppConnectionParams.computerName,
                Const.XENAPP_REMOTING_PORT_NUMBER, Const.XENAPP_REMOTING_APP_NAME, Const.POWERSHELL_SHELL_URI, null);
            // NegotiateWithImplicitCredential uses the identity of the running process, which is
            // why no PSCredential is passed above.
            connectionInfo.AuthenticationMechanism = AuthenticationMechanism.NegotiateWithImplicitCredential;
            connectionInfo.OpenTimeout = Const.OPEN_TIMEOUT;
            connectionInfo.OperationTimeout = Const.OPERATION_TIMEOUT;
            connectionInfo.IdleTimeout = Const.IDLE_TIMEOUT;
            connectionInfo.MaximumConnectionRedirectionCount = Const.MAXIMUM_REDIRECTS;
            runspacePool = RunspaceFactory.CreateRunspacePool(Const.MIN_RUNSPACES, Const.MAX_RUNSPACES, connectionInfo);
            // Open connects synchronously, so a server that cannot be reached shows up here as an
            // exception to the caller.
            runspacePool.Open();
            return runspacePool;
        }

        protected override void DisposeRunspacePool()
        {
            runspacePool.Close();
            runspacePool.Dispose();
        }
    }
}
