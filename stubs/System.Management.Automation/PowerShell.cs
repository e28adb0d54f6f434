// Stand-in for PowerShell (System.Management.Automation): runs the farm cmdlets against stubs/farm.json.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Security;

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        private PowerShell()
        {
        }

        public RunspacePool RunspacePool { get; set; }

        public PSCommand Commands { get; } = new PSCommand();

        public PSDataStreams Streams { get; } = new PSDataStreams();

        public static PowerShell Create()
        {
            return new PowerShell();
        }

        public PowerShell AddCommand(string cmdlet)
        {
            Commands.Pipeline.Add(new PipelineCommand { Name = cmdlet });
            return this;
        }

        public PowerShell AddScript(string script)
        {
            Commands.Pipeline.Add(new PipelineCommand { Script = script });
            return this;
        }

        /// <summary>A switch parameter.</summary>
        public PowerShell AddParameter(string parameterName)
        {
            return AddParameter(parameterName, true);
        }

        public PowerShell AddParameter(string parameterName, object value)
        {
            Commands.Pipeline.Last().Parameters.Add(new KeyValuePair<string, object>(parameterName, value));
            return this;
        }

        /// <summary>Runs the command, or each statement of the script; non-terminating errors go to Streams.Error.</summary>
        public Collection<PSObject> Invoke()
        {
            HashSet<string> snapIns = RunspacePool == null
                ? new HashSet<string>(StringComparer.OrdinalIgnoreCase) : RunspacePool.SnapInsForInvoke();
            // Real PowerShell joins several added commands into one pipeline, each feeding the
            // next. This stub accepts exactly one command or script per invocation and throws
            // otherwise.
            if (Commands.Pipeline.Count != 1)
            {
                throw new InvalidOperationException(Commands.Pipeline.Count == 0
                    ? "No commands are specified." : "The stand-in runs one command or script at a time.");
            }
            PipelineCommand command = Commands.Pipeline[0];
            Collection<PSObject> output = new Collection<PSObject>();
            foreach (PipelineCommand statement in command.Script == null ? new List<PipelineCommand> { command } : Cmdlets.Parse(command.Script))
            {
                Cmdlets.Run(statement, snapIns, output, Streams.Error);
            }
            return output;
        }

        public void Dispose()
        {
            // Disposing here only clears the added commands, and the object stays usable. A
            // disposed real PowerShell object throws ObjectDisposedException when it is used
            // again.
            Commands.Clear();
        }
    }

    public sealed class PSCommand
    {
        internal readonly List<PipelineCommand> Pipeline = new List<PipelineCommand>();

        public void Clear()
        {
            Pipeline.Clear();
        }
    }

    public sealed class PSDataStreams
    {
        public Collection<ErrorRecord> Error { get; } = new Collection<ErrorRecord>();
    }

    public sealed class PSObject
    {
        internal PSObject(IEnumerable<PSPropertyInfo> properties)
        {
            Properties = properties.ToList();
        }

        public IEnumerable<PSPropertyInfo> Properties { get; private set; }
    }

    public abstract class PSPropertyInfo
    {
        internal PSPropertyInfo(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }

    public sealed class PSProperty : PSPropertyInfo
    {
        internal PSProperty(string name, object value)
            : base(name, value)
        {
        }
    }

    /// <summary>What a remote pool's objects carry: deserialized, each property is a note.</summary>
    public sealed class PSNoteProperty : PSPropertyInfo
    {
        internal PSNoteProperty(string name, object value)
            : base(name, value)
        {
        }
    }

    public sealed class PSCredential
    {
        public PSCredential(string userName, SecureString password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; private set; }

        public SecureString Password { get; private set; }
    }

    public sealed class ErrorRecord
    {
        private readonly string message;

        internal ErrorRecord(string message)
        {
            this.message = message;
        }

        public override string ToString()
        {
            return message;
        }
    }

    public sealed class PSSnapInInfo
    {
        internal PSSnapInInfo()
        {
        }
    }

    public class PSSnapInException : Exception
    {
    }

    public class CommandNotFoundException : Exception
    {
        public CommandNotFoundException(string message)
            : base(message)
        {
        }
    }

    public class ParameterBindingException : Exception
    {
        public ParameterBindingException(string message)
            : base(message)
        {
        }
    }
}
