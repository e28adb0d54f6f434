using System.Collections.Generic;

using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.PSSdk.Impl
{
    /// <summary>
    /// This interface defines command loading
    /// </summary>
    public interface ICommandLoader
    {
        /// <summary>
        /// This function get the Xenapp command
        /// </summary>
        /// <param name="commandKey">commandKey</param>
        /// <param name="xenAppServerVersion">XenAppServerVersion</param>
        /// <returns>command object</returns>
        ICommand GetXenAppcommand(string commandKey, XenAppServerVersion xenAppServerVersion);
        /// <summary>
        /// Returns the raw command entry for a key as name and value pairs, without picking a
        /// server version.
        /// </summary>
        Dictionary<string, string> GetCommand(string commandKey);
    }
}
