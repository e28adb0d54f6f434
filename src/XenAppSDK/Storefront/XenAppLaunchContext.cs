using System;
using System.Collections.Generic;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.XenAppSDK.Storefront
{
    /// <summary>
    /// What a signed-in storefront session carries between calls: the store base URL and the
    /// cookies the store and gateway have set, which are sent back on every later request.
    /// </summary>
    public class XenAppLaunchContext
    {
        /// <summary>
        /// Base URL of the store, without a trailing separator; behind a gateway it is the store
        /// path the gateway redirected to.
        /// </summary>
        public string StoreURL;

        /// <summary>
        /// Cookies by name, as last set by the server; starts with the client-side cookies that
        /// tell the store a native client is present.
        /// </summary>
        public Dictionary<string, string> Cookies = new Dictionary<string, string>();

        public XenAppLaunchContext()
        {
            Cookies[Const.CITRIX_USER_PREFEREED_CLIENT] = Const.CITRIX_NATIVE_CLIENT;
            Cookies[Const.CITRIX_CLIENT_DETECTION_DONE] = "true";
            Cookies[Const.CITRIX_HAS_UPGRADE_BEEN_SHOWN] = "true";
        }

        /// <summary>
        /// The CSRF token the store set as a cookie, echoed in the Csrf-Token header; null until
        /// the store configuration has been read.
        /// </summary>
        public string CsrfToken
        {
            get
            {
                string token;
                return Cookies.TryGetValue(Const.XSRF_TOKEN, out token) ? token : null;
            }
        }
    }
}
