/*
 * Server versions, numbered from 1: Legacy is 2, Version7x is 3.
 */
namespace HznXenIntegrationBroker.Common
{
    public enum XenAppServerVersion
    {
        Version65orLater = 1,
        Legacy,
        Version7x
    };
}
