/*
 * Contract for one runnable command: given a PowerShell runspace pool, connection settings and
 * named arguments as strings or objects, it returns result rows of string pairs.
 */
using HznXenIntegrationBroker.Common;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;

namespace HznXenIntegrationBroker.PSSdk
{
    public interface ICommand
    {
        List<Dictionary<string, string>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, string> parameters);
        List<Dictionary<string, string>> Execute(RunspacePool runspacePool, XenAppConnectionParams xenAppConnectionParams, Dictionary<string, object> parameters);
    }
}
