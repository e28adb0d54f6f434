using System;

namespace HznXenIntegrationBroker.XenAppSDK.Storefront
{
    /// <summary>
    /// One resource of the store's resource list. LaunchUrl is absolute, resolved against the
    /// store URL when the list is read.
    /// </summary>
    public class CitrixApplicationInfo
    {
        public string Id;
        public string Name;
        public string Description;
        public string IconUrl;
        public string LaunchUrl;
    }
}
