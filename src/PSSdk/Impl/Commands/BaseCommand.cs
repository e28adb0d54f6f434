/*
 * Shared helpers for PowerShell command classes: one creates a PowerShell instance bound to a
 * caller's runspace pool, another runs its queued pipeline and flattens each output object into a
 * property-name to string dictionary, and an overload pages that flattened result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.PSSdk.Impl.Commands
{
    public abstract class BaseCommand
    {
        private static Logger log = Logger.getLogger(typeof(BaseCommand).FullName);

        /// <summary>
        /// The caller owns the returned instance and must dispose it; the pool is only assigned
        /// here, not opened.
        /// </summary>
        protected PowerShell CreatePowerShell(RunspacePool runspacePool)
        {
            PowerShell powerShell = PowerShell.Create();
            powerShell.RunspacePool = runspacePool;
            return powerShell;
        }

        protected List<Dictionary<string, string>> InvokeCommand(PowerShell powerShell)
        {
            List<Dictionary<string, string>> listObject = new List<Dictionary<string, string>>();
            log.Verbose("Ready to Invoke powerShell command");
            foreach (PSObject psObject in powerShell.Invoke())
            {
                Dictionary<string, string> dictonaryOutput = new Dictionary<string, string>();
                foreach (PSPropertyInfo psProperty in psObject.Properties)
                {
                    string key = psProperty.Name;
                    string value = null;
                    // Null property values become empty strings so every key is present; non-null
                    // ones go through TypeConversion.ConvertToString.
                    if(null != psProperty.Value)
                    {
                        value = TypeConversion.ConvertToString(psProperty);
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    // Dictionary.Add throws if one object exposes the same property name twice.
                    dictonaryOutput.Add(key, value);
                }

                listObject.Add(dictonaryOutput);
            }
            log.Verbose("Sucessfully executed powerShell command");
            return listObject;
        }

        protected List<Dictionary<string, string>> InvokeCommand(PowerShell powerShell, string select, string skip)
        {
            List<Dictionary<string, string>> listObject = InvokeCommand(powerShell);
            // Paging happens after the full Invoke, so every row is fetched first; for example
            // skip "10" and select "5" return rows 10 to 14 counting from zero, and int.Parse
            // throws on non-numeric text.
            return listObject.Skip(int.Parse(skip)).Take(int.Parse(select)).ToList();

        }

    }
}
