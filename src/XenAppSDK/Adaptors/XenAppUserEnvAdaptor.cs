/*
 * Holds one user context's state in two dictionaries, with nothing shared between instances; reads
 * prefer pending values, and commitState merges pending values into committed ones before emptying
 * the pending map.
 */
using System.Collections.Generic;

namespace HznXenIntegrationBroker.XenAppSDK.Adaptors
{
    /// <summary>
    /// The state the SDK keeps for one user context. Values set are pending until commitState
    /// keeps them; destroy drops all of it.
    /// </summary>
    public class XenAppUserEnvAdaptor : com.citrix.wing.webpn.UserEnvironmentAdaptor
    {
        private readonly Dictionary<string, object> pendingState = new Dictionary<string, object>();
        private readonly Dictionary<string, object> committedState = new Dictionary<string, object>();

        public object getSessionState(string key)
        {
            object value;
            // Pending is searched first, so a value set since the last commit hides the committed
            // one; a key found in neither map gives null.
            if (pendingState.TryGetValue(key, out value) || committedState.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        public void setSessionState(string key, object value)
        {
            pendingState[key] = value;
        }

        public void commitState()
        {
            foreach (KeyValuePair<string, object> entry in pendingState)
            {
                // A committed value under the same key is overwritten, and the pending map is
                // cleared only after the loop, since it must not change while enumerated.
                committedState[entry.Key] = entry.Value;
            }
            pendingState.Clear();
        }

        public void destroy()
        {
            pendingState.Clear();
            committedState.Clear();
        }
    }
}
