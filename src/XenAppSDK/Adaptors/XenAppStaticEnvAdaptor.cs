namespace HznXenIntegrationBroker.XenAppSDK.Adaptors
{
    /// <summary>
    /// The environment a WebPN is created with: it hands the SDK its logger.
    /// </summary>
    public class XenAppStaticEnvAdaptor : com.citrix.wing.webpn.StaticEnvironmentAdaptor
    {
        private readonly XenAppLogger logger = new XenAppLogger();

        public com.citrix.wing.Logger getLogger()
        {
            return logger;
        }
    }
}
