/*
 * Produces ICA launch file content for a published application through StoreFront. It
 * authenticates the user to get a XenAppLaunchContext, lists the resources visible to that
 * session, resolves the launch URL for launchContext.appName, and returns the ICA text fetched
 * with that URL. The internal path picks HTTP basic or internal authentication from a web.config
 * setting and takes the server URL from the launch context. The external path always uses external
 * authentication against a caller-supplied base URL.
 */
using System;
using System.Collections.Generic;

using HznXenIntegrationBroker.Common;
using HznXenIntegrationBroker.PSSdk.Impl.Commands;
using System.Configuration;
using System.Web.Configuration;

namespace HznXenIntegrationBroker.XenAppSDK.Storefront
{
    public class StoreFrontXenappSDK
    {

        public string GenerateICAFileSF(LaunchContext launchContext)
        {

            #region "Configuration details"

            Boolean enableHttpBasicAuthentication = LoadEnableHTTPBasicAuthentication();

            #endregion

            #region "StoreFront Server Information"

            // The cast throws InvalidCastException unless sdkLaunchContext holds a
            // StorefrontAPILaunchContext or a derived type.
            StorefrontAPILaunchContext sfLaunchContext = (StorefrontAPILaunchContext)launchContext.sdkLaunchContext;

            #endregion

            #region "Launching an application"
            XenAppLaunchContext context;

            // Both branches pass the same URL and credentials; only the authentication scheme
            // differs.
            if (enableHttpBasicAuthentication)
            {
                context = CitrixHelpers.AuthenticateForHTTPBasic(sfLaunchContext.webServerURL, launchContext.userPrincipal.userName, launchContext.userPrincipal.password, launchContext.userPrincipal.domain);
            }
            else
            {
                context = CitrixHelpers.AuthenticateForInternalAccess(sfLaunchContext.webServerURL, launchContext.userPrincipal.userName, launchContext.userPrincipal.password, launchContext.userPrincipal.domain);
            }
            

            // The resource list and the launch URL both depend on the authenticated context, so
            // authentication must succeed first.
            List<CitrixApplicationInfo> appList = CitrixHelpers.GetResourceList(context);

            String launchURL = CitrixHelpers.GetLaunchURL(launchContext.appName, appList, launchContext);

            return CitrixHelpers.GetIcaString(context, launchURL);

            #endregion
        }

        /// <summary>
        /// Skips the configuration check and the StoreFront launch context entirely; baseUrl alone
        /// decides where to authenticate.
        /// </summary>
        public string GenerateICAFileForExternalAccessSF(string baseUrl, LaunchContext launchContext)
        {

            XenAppLaunchContext context = CitrixHelpers.AuthenticateForExternalAccess(baseUrl, launchContext.userPrincipal.userName, launchContext.userPrincipal.password, launchContext.userPrincipal.domain);
            
            List<CitrixApplicationInfo> appList = CitrixHelpers.GetResourceList(context);

            String launchURL = CitrixHelpers.GetLaunchURL(launchContext.appName, appList, launchContext);
            
            return CitrixHelpers.GetIcaString(context, launchURL);
        }

        /// <summary>
        /// Reads the appSettings of the site's web.config. Only a value equal to the TRUE
        /// constant, ignoring case, enables basic auth; a missing key or any other value gives
        /// false.
        /// </summary>
        private static bool LoadEnableHTTPBasicAuthentication()
        {
            System.Collections.Specialized.NameValueCollection appSettings = WebConfigurationManager.AppSettings;
            string enableHttpBasicAuth = string.Empty;

            if (appSettings.Count > 0)
            {
                foreach (string appSettingKey in appSettings.AllKeys)
                {

                    // Key matching is case-sensitive.
                    if (appSettingKey.Equals(Const.ENABLE_HTTP_BASIC_AUTH))
                    {
                        enableHttpBasicAuth = appSettings[appSettingKey];
                        // A null setting value compares as not equal here, so the loop falls
                        // through to returning false.
                        if (Const.TRUE.Equals(enableHttpBasicAuth, StringComparison.CurrentCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

    }
}
