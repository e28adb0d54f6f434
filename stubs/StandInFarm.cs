// Stand-in support (not part of the service): loads stubs/farm.json, the one data file that
// describes the stand-in farm, for the stand-in assemblies that compile this file in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace StandIn
{
    internal static class StandInFarm
    {
        /// <summary>Path of farm.json: the STANDIN_FARM variable, else the file beside this assembly.</summary>
        internal static string DataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("STANDIN_FARM");
                if (!String.IsNullOrEmpty(path))
                {
                    return path;
                }
                string assemblyPath = new Uri(typeof(StandInFarm).Assembly.CodeBase).LocalPath;
                return Path.Combine(Path.GetDirectoryName(assemblyPath), "farm.json");
            }
        }

        /// <summary>The farm, read afresh on each call so an edited file takes effect.</summary>
        internal static Dictionary<string, object> Load()
        {
            return (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(File.ReadAllText(DataPath));
        }

        internal static IEnumerable<Dictionary<string, object>> Table(Dictionary<string, object> farm, string name)
        {
            object rows;
            if (!farm.TryGetValue(name, out rows) || rows == null)
            {
                return Enumerable.Empty<Dictionary<string, object>>();
            }
            return ((IEnumerable)rows).Cast<Dictionary<string, object>>();
        }

        internal static IEnumerable<string> Strings(object value)
        {
            if (value == null)
            {
                return Enumerable.Empty<string>();
            }
            if (value is string)
            {
                return new[] { (string)value };
            }
            return ((IEnumerable)value).Cast<object>().Select(item => Convert.ToString(item));
        }

        /// <summary>The farm user for "DOMAIN\name", "name" with a domain, or a UPN; null if none.</summary>
        internal static Dictionary<string, object> FindUser(Dictionary<string, object> farm, string userName, string domain)
        {
            string qualified = userName.Contains("\\") || userName.Contains("@") || String.IsNullOrEmpty(domain)
                ? userName : domain + "\\" + userName;
            return Table(farm, "users").FirstOrDefault(user =>
                String.Equals((string)user["Name"], qualified, StringComparison.OrdinalIgnoreCase) ||
                String.Equals((string)user["UPN"], qualified, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The user if the password is right, else null.</summary>
        internal static Dictionary<string, object> Authenticate(Dictionary<string, object> farm, string userName, string domain, string password)
        {
            Dictionary<string, object> user = userName == null ? null : FindUser(farm, userName, domain);
            return user != null && (string)user["Password"] == password ? user : null;
        }

        /// <summary>The names a user is known by in entitlements: its own name, its UPN and its groups.</summary>
        internal static HashSet<string> Principals(Dictionary<string, object> user)
        {
            HashSet<string> names = new HashSet<string>(Strings(user["Groups"]), StringComparer.OrdinalIgnoreCase);
            names.Add((string)user["Name"]);
            names.Add((string)user["UPN"]);
            return names;
        }

        internal static bool IsAdministrator(Dictionary<string, object> farm, Dictionary<string, object> user)
        {
            return Strings(farm["administrators"]).Any(admin => Principals(user).Contains(admin));
        }
    }
}
