// Stand-in for PowerShell (System.Management.Automation): parses scripts and runs the farm cmdlets over stubs/farm.json.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using StandIn;
using Map = System.Collections.Generic.Dictionary<string, object>;
using Source = System.Func<System.Collections.Generic.Dictionary<string, object>, System.Collections.Generic.Dictionary<string, object>,
    System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>>>;

namespace System.Management.Automation
{
    /// <summary>A cmdlet with its parameters (a null parameter name marks a positional argument), or a script.</summary>
    internal sealed class PipelineCommand
    {
        internal string Name;
        internal string Script;
        internal readonly List<KeyValuePair<string, object>> Parameters = new List<KeyValuePair<string, object>>();
    }

    internal static class Cmdlets
    {
        private const string Quote = "[\"\u201C\u201D\u201E]";

        /// <summary>Each snap-in with the prefix of its cmdlets.</summary>
        internal static readonly Dictionary<string, string> SnapIns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Citrix.XenApp.Commands", "Get-XA" },
            { "Citrix.Broker.Admin.V2", "Get-Broker" },
            { "Citrix.Configuration.Admin.V2", null }
        };

        private static readonly Dictionary<string, Source> Sources = new Dictionary<string, Source>(StringComparer.OrdinalIgnoreCase)
        {
            { "Get-XAApplication", Table("applications") },
            { "Get-XAServer", Table("servers") },
            { "Get-XAFarm", Table("farm") },
            { "Get-XAAccount", Accounts },
            { "Get-XAApplicationIcon", ApplicationIcons },
            { "Get-BrokerSite", Table("site") },
            { "Get-BrokerApplication", Table("applications") },
            { "Get-BrokerApplicationGroup", Table("applicationGroups") },
            { "Get-BrokerDesktopGroup", Table("deliveryGroups") },
            { "Get-BrokerIcon", Table("icons") },
            { "Get-BrokerAccessPolicyRule", Table("accessPolicyRules") },
            { "Get-BrokerEntitlementPolicyRule", Table("entitlementPolicyRules") },
            { "Get-BrokerAssignmentPolicyRule", Table("assignmentPolicyRules") },
            { "Get-BrokerDesktop", Table("machines") }
        };

        internal static string NotInstalled(string name)
        {
            return "The Windows PowerShell snap-in '" + name + "' is not installed on this computer.";
        }

        /// <summary>A statement end, or a token: bare text, "quoted" text and `-escaped characters.</summary>
        private static readonly Regex Token = new Regex("(;|\n)|(?:`.|" + Quote + "(?:`.|(?!" + Quote + ")[^`])*" + Quote + "|(?!" + Quote + ")[^\\s;`])+",
            RegexOptions.Singleline);

        /// <summary>Splits a script into statements; in each, -Name then a value is a parameter and -Name then -X or nothing a switch.</summary>
        internal static List<PipelineCommand> Parse(string script)
        {
            if (Token.Replace(script, "").Trim().Length > 0)
            {
                // Real PowerShell reports an unterminated string as a ParseException; this stub
                // throws ArgumentException. Single quotes, pipes and variables are not parsed
                // here, so a ' or | stays part of a token's text.
                throw new ArgumentException("The string is missing the terminator: \".");
            }
            List<PipelineCommand> statements = new List<PipelineCommand>();
            List<Match> tokens = Token.Matches(script).Cast<Match>().ToList();
            Func<int, bool> isName = i => tokens[i].Value.Length > 1 && tokens[i].Value[0] == '-';
            Func<int, string> text = i => Regex.Replace(tokens[i].Value, "`(.)|" + Quote, match => match.Groups[1].Value, RegexOptions.Singleline);
            PipelineCommand command = null;
            for (int i = 0; i < tokens.Count; i++)
            {
                if (tokens[i].Groups[1].Success)
                {
                    command = null;
                }
                else if (command == null)
                {
                    statements.Add(command = new PipelineCommand { Name = text(i) });
                }
                else if (!isName(i))
                {
                    command.Parameters.Add(new KeyValuePair<string, object>(null, text(i)));
                }
                else
                {
                    string name = tokens[i].Value.Substring(1);
                    bool hasValue = i + 1 < tokens.Count && !tokens[i + 1].Groups[1].Success && !isName(i + 1);
                    command.Parameters.Add(new KeyValuePair<string, object>(name, hasValue ? text(++i) : (object)true));
                }
            }
            return statements;
        }

        /// <summary>Runs one cmdlet; snapIns is null when every cmdlet is available (a remote pool).</summary>
        internal static void Run(PipelineCommand command, HashSet<string> snapIns, Collection<PSObject> output, Collection<ErrorRecord> errors)
        {
            if (String.Equals(command.Name, "Add-PSSnapin", StringComparison.OrdinalIgnoreCase))
            {
                AddSnapIns(command, snapIns);
                return;
            }
            Source source;
            if (command.Name == null || !Sources.TryGetValue(command.Name, out source) || (snapIns != null &&
                !snapIns.Any(snapIn => SnapIns[snapIn] != null && command.Name.StartsWith(SnapIns[snapIn], StringComparison.OrdinalIgnoreCase))))
            {
                throw new CommandNotFoundException("The term '" + command.Name + "' is not recognized as the name of a cmdlet, function, script file, or operable program.");
            }
            Map arguments = new Map(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, object> parameter in command.Parameters)
            {
                if (parameter.Key == null)
                {
                    // PowerShell binds positional arguments to a cmdlet's positional parameters;
                    // this stub rejects every positional argument.
                    throw new ParameterBindingException("A positional parameter cannot be found that accepts argument '" + parameter.Value + "'.");
                }
                arguments.Add(parameter.Key, parameter.Value);
            }
            List<Map> rows = source(StandInFarm.Load(), arguments).ToList();
            HashSet<string> properties = new HashSet<string>(rows.SelectMany(row => row.Keys), StringComparer.OrdinalIgnoreCase);
            int skip = 0, maxRecordCount = Int32.MaxValue;
            bool returnTotal = false;
            foreach (KeyValuePair<string, object> argument in arguments)
            {
                switch (argument.Key.ToLowerInvariant())
                {
                    // Accepted and ignored: every query reads the same farm file, whatever host is
                    // named.
                    case "computername":
                    case "adminaddress":
                        break;
                    case "skip":
                        skip = Convert.ToInt32(argument.Value, CultureInfo.InvariantCulture);
                        break;
                    case "maxrecordcount":
                        maxRecordCount = Convert.ToInt32(argument.Value, CultureInfo.InvariantCulture);
                        break;
                    case "returntotalrecordcount":
                        returnTotal = Convert.ToBoolean(argument.Value, CultureInfo.InvariantCulture);
                        break;
                    default:
                        // Any property present in the returned rows is accepted as a filter, where
                        // the real cmdlets accept only their declared parameters; when no rows
                        // come back, every filter parameter is rejected.
                        if (!properties.Contains(argument.Key))
                        {
                            throw new ParameterBindingException("A parameter cannot be found that matches parameter name '" + argument.Key + "'.");
                        }
                        if (argument.Value is string && rows.Any(row => Property(row, argument.Key) is bool))
                        {
                            throw new ParameterBindingException("The Boolean parameter '" + argument.Key + "' takes only Boolean values and numbers.");
                        }
                        rows = rows.Where(row => Matches(Property(row, argument.Key), argument.Value)).ToList();
                        break;
                }
            }
            List<Map> page = rows.Skip(skip).Take(maxRecordCount).ToList();
            if (returnTotal)
            {
                errors.Add(new ErrorRecord("Returned " + page.Count + " of " + rows.Count + " items"));
            }
            foreach (Map row in page)
            {
                output.Add((PSObject)ToOutput(row, snapIns == null));
            }
        }

        /// <summary>Add-PSSnapin pattern: loads the matching snap-ins for the rest of the invocation.</summary>
        private static void AddSnapIns(PipelineCommand command, HashSet<string> snapIns)
        {
            foreach (string pattern in command.Parameters.Select(parameter => Text(parameter.Value)))
            {
                List<string> matching = SnapIns.Keys.Where(name => Matches(name, pattern)).ToList();
                if (matching.Count == 0 && !pattern.Contains("*"))
                {
                    throw new ArgumentException(NotInstalled(pattern));
                }
                if (snapIns != null)
                {
                    snapIns.UnionWith(matching);
                }
            }
        }

        private static Source Table(string name)
        {
            return (farm, arguments) => farm[name] is Map
                ? new[] { (Map)farm[name] } : StandInFarm.Table(farm, name);
        }

        private static IEnumerable<Map> Accounts(Map farm, Map arguments)
        {
            object browserName = Mandatory(arguments, "BrowserName");
            foreach (Map application in StandInFarm.Table(farm, "applications").Where(row => Matches(row["BrowserName"], browserName)))
            {
                string[] names = StandInFarm.Strings(application["AssociatedUserNames"]).ToArray();
                string[] upns = StandInFarm.Strings(application["AssociatedUserUPNs"]).ToArray();
                string[] fullNames = StandInFarm.Strings(application["AssociatedUserFullNames"]).ToArray();
                for (int i = 0; i < names.Length; i++)
                {
                    int slash = names[i].IndexOf('\\');
                    yield return new Map
                    {
                        { "AccountName", names[i] },
                        { "AccountDisplayName", i < fullNames.Length ? fullNames[i] : "" },
                        { "AccountType", i < upns.Length && upns[i].Length > 0 ? "User" : "Group" },
                        { "AccountAuthority", slash < 0 ? "" : names[i].Substring(0, slash) }
                    };
                }
            }
        }

        private static IEnumerable<Map> ApplicationIcons(Map farm, Map arguments)
        {
            object browserName = Mandatory(arguments, "BrowserName");
            return from application in StandInFarm.Table(farm, "applications")
                   where Matches(application["BrowserName"], browserName)
                   from icon in StandInFarm.Table(farm, "icons")
                   where Text(icon["Uid"]) == Text(application["IconUid"])
                   select new Map { { "BrowserName", application["BrowserName"] }, { "EncodedIconData", icon["EncodedIconData"] } };
        }

        private static object Mandatory(Map arguments, string name)
        {
            object value;
            if (!arguments.TryGetValue(name, out value))
            {
                throw new ParameterBindingException("Cannot process command because of one or more missing mandatory parameters: " + name + ".");
            }
            arguments.Remove(name);
            return value;
        }

        private static object Property(Map row, string name)
        {
            return row.FirstOrDefault(property => String.Equals(property.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        /// <summary>Equal as text ignoring case, * matching any text; an array matches when any item does.</summary>
        private static bool Matches(object value, object argument)
        {
            object[] items = value as object[];
            return items != null ? items.Any(item => Matches(item, argument)) : Regex.IsMatch(Text(value),
                "^" + Regex.Escape(Text(argument)).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
        }

        private static string Text(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>JSON objects become PSObjects (with note properties when remote) and arrays object[]; other values keep their type.</summary>
        private static object ToOutput(object value, bool remote)
        {
            Map map = value as Map;
            if (map != null)
            {
                return new PSObject(map.Select(property => remote ? (PSPropertyInfo)new PSNoteProperty(property.Key, ToOutput(property.Value, remote))
                    : new PSProperty(property.Key, ToOutput(property.Value, remote))));
            }
            object[] items = value as object[];
            return items == null ? value : items.Select(item => ToOutput(item, remote)).ToArray();
        }
    }
}
