using HznXenIntegrationBroker.Common;
using System.Collections.Generic;

namespace HznXenIntegrationBroker.PSSdk
{
    /// <summary>
    /// This is the interface for the generic PowerShell all classes of xen v6.5
    /// </summary>
    public interface IXenAppClient
    {
        /// <summary>
        /// This function runs the generic PowerShell
        /// </summary>
        /// <param name="commandName">commandName</param>
        /// <param name="commandArgs">Dictionary containing commandArgs</param>
        /// <param name="xenAppConnectionParams">XenAppConnectionParams</param>
        /// <returns>list of dictionary containing result/returnvalue</returns>
        List<Dictionary<string, string>> RunCommand(string commandName, Dictionary<string, string> commandArgs, XenAppConnectionParams xenAppConnectionParams);
        /// <summary>
        /// This function runs the generic PowerShell
        /// </summary>
        /// <param name="commandName">commandName</param>
        /// <param name="commandArgs">Dictionary containing commandArgs</param>
        /// <param name="xenAppConnectionParams">XenAppConnectionParams</param>
        /// <returns>list of dictionary containing result/returnvalue</returns>
        List<Dictionary<string, string>> RunCommand(string commandName, Dictionary<string, object> commandArgs, XenAppConnectionParams xenAppConnectionParams);
    }
}
