/*
 * Creates the in-process runspace pool this client's base class works with, importing the snap-ins
 * that GetSnapIns names into its session state. GetSnapIns is the hook the 7.x subclass overrides
 * to supply its own list. The pool is kept in a field so that DisposeRunspacePool closes the same
 * pool GetRunspacePool opened.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.PSSdk.Impl.AdminClient
{
    /// <summary>
    /// Admin client for XenApp 6.5: a local pool, run by the service's own identity, with the
    /// Citrix snap-ins loaded; its commands name the server they query.
    /// </summary>
    public class XARemotingAdminXenAppClient : BaseXenAppClient
    {
        private static Logger log = Logger.getLogger(typeof(XARemotingAdminXenAppClient).FullName);

        private RunspacePool runspacePool;

        /// <summary>
        /// Protected so that XARemotingAdminXenApp75Client can derive from this class; callers get
        /// instances through the static factory methods.
        /// </summary>
        protected XARemotingAdminXenAppClient()
        {
            commandLoader = CommandLoader.GetCommandLoader();
        }

        public static XARemotingAdminXenAppClient GetXARemotingAdminXenAppClient(XenAppConnectionParams xenAppConnectionParams)
        {
            return new XARemotingAdminXenAppClient();
        }

        protected virtual string[] GetSnapIns()
        {
            return new[] { Const.CITRIX_NAMESPACE };
        }

        protected override RunspacePool GetRunspacePool(XenAppConnectionParams xenAppConnectionParams)
        {
            // computerName is used only in this log line; the pool runs on this machine.
            log.Verbose("Creating a local RunspacePool for: " + xenAppConnectionParams.computerName);
            InitialSessionState initialSessionState = InitialSessionState.CreateDefault();
            foreach (string snapIn in GetSnapIns())
            {
                PSSnapInException warning;
                // The warning out value is never inspected, so a snap-in that loads with warnings
                // is imported without notice.
                initialSessionState.ImportPSSnapIn(snapIn, out warning);
            }
            runspacePool = RunspaceFactory.CreateRunspacePool(initialSessionState);
            // The maximum is set before the minimum because the pool starts with a maximum of one,
            // and a minimum above the current maximum is refused.
            runspacePool.SetMaxRunspaces(Const.MAX_RUNSPACES);
            runspacePool.SetMinRunspaces(Const.MIN_RUNSPACES);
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
