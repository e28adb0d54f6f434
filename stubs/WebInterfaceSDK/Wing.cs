// Stand-in for the Web Interface SDK over stubs/farm.json: core types, logging and launch errors.
using java.lang;

namespace com.citrix.wing
{
    /// <summary>The text of an ICA launch file.</summary>
    public class ICAFile
    {
        private readonly string text;

        internal ICAFile(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }

    public enum MessageType
    {
        Debug,
        Information,
        Warning,
        Error
    }

    public class Component
    {
        private readonly string name;

        public Component(string name)
        {
            this.name = name;
        }

        public string getName()
        {
            return name;
        }
    }

    public class Message
    {
        private readonly MessageType type;
        private readonly string text;

        public Message(MessageType type, string text)
        {
            this.type = type;
            this.text = text;
        }

        public MessageType getType()
        {
            return type;
        }

        public string getText()
        {
            return text;
        }
    }

    /// <summary>Where the SDK writes its messages; each call returns an identifier of the entry.</summary>
    public interface Logger
    {
        string log(MessageType severity, string msg);
        string log(MessageType severity, util.LocalizableString msg);
        string log(MessageType severity, string msg, Throwable t);
        string log(MessageType severity, util.LocalizableString msg, Throwable t);
        string log(Message msg);
        string log(Component component, MessageType severity, string msg);
        string log(Component component, MessageType severity, util.LocalizableString msg);
        string log(Component component, MessageType severity, string msg, Throwable t);
        string log(Component component, MessageType severity, util.LocalizableString msg, Throwable t);
        string log(Component component, Message msg);
    }

    // Launch errors are siblings, each deriving directly from Throwable.

    public class NoSuchResourceException : Throwable
    {
        public NoSuchResourceException(string message) : base(message)
        {
        }
    }

    public class DesktopUnavailableException : Throwable
    {
        public DesktopUnavailableException(string message) : base(message)
        {
        }
    }

    public class PasswordExpiredException : Throwable
    {
        public PasswordExpiredException(string message) : base(message)
        {
        }
    }

    public class ResourceUnavailableException : Throwable
    {
        public ResourceUnavailableException(string message) : base(message)
        {
        }
    }

    public class SessionLimitExceededException : Throwable
    {
        public SessionLimitExceededException(string message) : base(message)
        {
        }
    }

    public class ResourceUseException : Throwable
    {
        public ResourceUseException(string message) : base(message)
        {
        }
    }

    public class SourceIOException : Throwable
    {
        public SourceIOException(string message) : base(message)
        {
        }
    }
}

namespace com.citrix.wing.util
{
    public class LocalizableString
    {
        private readonly string key;

        public LocalizableString(string key)
        {
            this.key = key;
        }

        public override string ToString()
        {
            return key;
        }
    }
}
