using HznXenIntegrationBroker.Common;
using com.citrix.wing;

namespace HznXenIntegrationBroker.XenAppSDK
{
    /// <summary>
    /// This is XenAppSDK interface to be used to generate ICAfile for the given application and STA server on the specified FARM and user with ticketing feature.
    /// </summary>
	public interface IXenAppSDKClient
	{
        /// <summary>
        /// Builds a direct-launch ICA file for the user and application in the launch context.
        /// </summary>
        ICAFile GenerateICAFile(LaunchContext launchContext);
	}
}
