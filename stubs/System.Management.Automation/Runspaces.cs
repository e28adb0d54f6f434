// Stand-in for PowerShell (System.Management.Automation): runspace pools, local or remote, over stubs/farm.json.
using System;
using System.Collections.Generic;
using System.Management.Automation.Remoting;
using System.Runtime.InteropServices;
using StandIn;

namespace System.Management.Automation.Runspaces
{
    public enum AuthenticationMechanism
    {
        Default,
        Basic,
        Negotiate,
        NegotiateWithImplicitCredential,
        Credssp,
        Digest,
        Kerberos
    }

    public abstract class RunspaceConnectionInfo
    {
        /// <summary>
        /// These timeouts and the authentication mechanism are only stored and nothing in this stub
        /// reads them. Real PowerShell applies them to the WS-Management connection.
        /// </summary>
        public int OpenTimeout { get; set; }

        public int OperationTimeout { get; set; }

        public int IdleTimeout { get; set; }

        public AuthenticationMechanism AuthenticationMechanism { get; set; }
    }

    /// <summary>A remote controller; a null credential means the service's own identity.</summary>
    public sealed class WSManConnectionInfo : RunspaceConnectionInfo
    {
        internal readonly string ComputerName;
        internal readonly PSCredential Credential;

        /// <summary>
        /// Only the computer name and credential are kept, and the SSL flag, port, application name
        /// and shell URI are ignored. So every remote pool here reads the same farm file whatever
        /// endpoint is given, while a real connection targets that endpoint.
        /// </summary>
        public WSManConnectionInfo(bool useSsl, string computerName, int port, string appName, string shellUri, PSCredential credential)
        {
            ComputerName = computerName;
            Credential = credential;
        }

        public int MaximumConnectionRedirectionCount { get; set; }
    }

    /// <summary>The snap-ins a local pool starts with.</summary>
    public sealed class InitialSessionState
    {
        internal readonly HashSet<string> SnapIns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private InitialSessionState()
        {
        }

        public static InitialSessionState CreateDefault()
        {
            return new InitialSessionState();
        }

        public PSSnapInInfo ImportPSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
            if (name == null || !Cmdlets.SnapIns.ContainsKey(name))
            {
                throw new ArgumentException(Cmdlets.NotInstalled(name));
            }
            SnapIns.Add(name);
            return new PSSnapInInfo();
        }
    }

    public static class RunspaceFactory
    {
        public static RunspacePool CreateRunspacePool(int minRunspaces, int maxRunspaces, RunspaceConnectionInfo connectionInfo)
        {
            return new RunspacePool(minRunspaces, maxRunspaces, connectionInfo, null);
        }

        public static RunspacePool CreateRunspacePool(InitialSessionState initialSessionState)
        {
            return new RunspacePool(1, 1, null, new HashSet<string>(initialSessionState.SnapIns, StringComparer.OrdinalIgnoreCase));
        }
    }

    /// <summary>Remote (all cmdlets) or local (those of its snap-ins); commands run only while it is open.</summary>
    public sealed class RunspacePool : IDisposable
    {
        private readonly RunspaceConnectionInfo connection;
        private readonly HashSet<string> snapIns;
        private int minRunspaces;
        private int maxRunspaces;
        private bool open;

        internal RunspacePool(int minRunspaces, int maxRunspaces, RunspaceConnectionInfo connection, HashSet<string> snapIns)
        {
            this.minRunspaces = minRunspaces;
            this.maxRunspaces = maxRunspaces;
            this.connection = connection;
            this.snapIns = snapIns;
        }

        /// <summary>A remote pool with a credential opens only for a farm administrator with the right password.</summary>
        public void Open()
        {
            // No network connection is made, so an unreachable computer never fails here as it
            // would for a real pool. With no credential the pool opens unchecked. With one, the
            // user name is split at its first backslash into domain and user, or has a null domain
            // if there is none, and is checked against the farm file.
            WSManConnectionInfo remote = connection as WSManConnectionInfo;
            PSCredential credential = remote == null ? null : remote.Credential;
            if (credential != null)
            {
                Dictionary<string, object> farm = StandInFarm.Load();
                int slash = credential.UserName.IndexOf('\\');
                IntPtr bstr = Marshal.SecureStringToBSTR(credential.Password);
                string password;
                try
                {
                    password = Marshal.PtrToStringBSTR(bstr);
                }
                finally
                {
                    Marshal.ZeroFreeBSTR(bstr);
                }
                Dictionary<string, object> user = StandInFarm.Authenticate(farm, credential.UserName.Substring(slash + 1),
                    slash < 0 ? null : credential.UserName.Substring(0, slash), password);
                if (user == null || !StandInFarm.IsAdministrator(farm, user))
                {
                    throw new PSRemotingTransportException("Connecting to remote server " + remote.ComputerName + " failed: Access is denied.");
                }
            }
            open = true;
        }

        public void Close()
        {
            open = false;
        }

        public void Dispose()
        {
            Close();
        }

        public bool SetMinRunspaces(int minRunspaces)
        {
            if (minRunspaces < 1 || minRunspaces > maxRunspaces)
            {
                return false;
            }
            this.minRunspaces = minRunspaces;
            return true;
        }

        public bool SetMaxRunspaces(int maxRunspaces)
        {
            if (maxRunspaces < minRunspaces)
            {
                return false;
            }
            this.maxRunspaces = maxRunspaces;
            return true;
        }

        /// <summary>The snap-ins for one invocation to add to, or null when every cmdlet is there.</summary>
        internal HashSet<string> SnapInsForInvoke()
        {
            if (!open)
            {
                throw new InvalidOperationException("The runspace pool is not open; call Open before invoking commands on it.");
            }
            return connection != null ? null : new HashSet<string>(snapIns, StringComparer.OrdinalIgnoreCase);
        }
    }
}

namespace System.Management.Automation.Remoting
{
    public class PSRemotingTransportException : Exception
    {
        public PSRemotingTransportException(string message)
            : base(message)
        {
        }
    }
}
