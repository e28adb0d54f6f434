/*
 * Transport choices for the XML service: HTTP, HTTPS or SSL relay.
 */
namespace HznXenIntegrationBroker.Common
{
    public enum XMLServiceTransportProtocol
    {
        HTTP = 0,
        HTTPS = 1,
        SSL_RELAY = 2
    };
}
