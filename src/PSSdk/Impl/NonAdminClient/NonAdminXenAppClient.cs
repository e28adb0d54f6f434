/*
 * Base for non-admin XenApp clients. It opens an SSL WS-Management runspace pool to the server
 * using the connection's domain credentials, and subclasses choose only the remote shell URI.
 * GetRunspacePool stores the pool it opens so DisposeRunspacePool can close it later.
 */
using System;
using System.Security;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.PSSdk.Impl.NonAdminClient
{
    public abstract class NonAdminXenAppClient : BaseXenAppClient
    {
        RunspacePool runspacePool;

        private static Logger log = Logger.getLogger(typeof(NonAdminXenAppClient).FullName);

        public NonAdminXenAppClient(XenAppConnectionParams xenAppConnectionParams)
        {
            // The connection parameters are not used here; commands come from the shared
            // CommandLoader singleton.
            commandLoader = CommandLoader.GetCommandLoader();
        }

        protected override RunspacePool GetRunspacePool(XenAppConnectionParams xenAppConnectionParams)
        {            
            log.Verbose("Creating a new RunspacePool for: " + xenAppConnectionParams.computerName);
            SecureString securedPassword = new SecureString();

            // The password is copied one character at a time into the SecureString that
            // PSCredential needs; a null password throws here.
            foreach (char passwordChar in xenAppConnectionParams.password)
            {
                securedPassword.AppendChar(passwordChar);
            }

            //create the credentials
            log.Verbose("Creating the credentials for the connection");
            // The user name is built from the domain, the delimiter and the user name.
            PSCredential credential = new PSCredential(xenAppConnectionParams.domainName + Const.USER_DOMAIN_DELIMITER + xenAppConnectionParams.username, securedPassword);

            log.Verbose("Creating the Connection Info Object");
            // The true argument turns on SSL; the port, application name and shell URI set the
            // WS-Management endpoint.
            WSManConnectionInfo connectionInfo = new WSManConnectionInfo(true, xenAppConnectionParams.computerName,
                                                Const.XENAPP_REMOTING_PORT_NUMBER, Const.XENAPP_REMOTING_APP_NAME, GetShellURI(), credential);

            //these are the implicit settings normally done through the winrm command will point to remoting uri and powershell uri through setting connection info.
            connectionInfo.AuthenticationMechanism = AuthenticationMechanism.Negotiate;
            
            // Each call replaces the stored pool, so DisposeRunspacePool reaches only the latest
            // one. Open connects synchronously and throws if the connection cannot be established.
            runspacePool = RunspaceFactory.CreateRunspacePool(Const.MIN_RUNSPACES, Const.MAX_RUNSPACES, connectionInfo);
            runspacePool.Open();
            log.Verbose("Successfully created a new RunspacePool for: " + xenAppConnectionParams.computerName);

            return runspacePool;
        }

        protected abstract string GetShellURI();

        protected override void DisposeRunspacePool()
        {
            log.Verbose("Closing runspace pool");
            // Close runs before Dispose to end the remote sessions cleanly. Calling this when
            // no pool was given or created dereferences a null pool.
            runspacePool.Close();
            log.Verbose("Successfully Closed runspace pool");
            runspacePool.Dispose();
            log.Verbose("Successfully Disposed runspace pool");
        }

        /// <summary>
        /// Takes an explicit loader and a ready pool; the connection parameters are unused, and
        /// DisposeRunspacePool closes the pool given here.
        /// </summary>
        public NonAdminXenAppClient(XenAppConnectionParams xenAppConnectionParams, ICommandLoader commandLoader, RunspacePool runspacePool)
        {
            this.commandLoader = commandLoader;
            this.runspacePool = runspacePool;
        }
    }
}
