using System;
using System.Diagnostics;

namespace HznXenIntegrationBroker
{
    /// <summary>
    /// Named logger over the framework's tracing: every logger writes to the trace source
    /// "HznXenIntegrationBroker", whose level and listeners the site's Web.config sets. It sits in
    /// the root namespace so it wins over the SDK's own Logger in files that import both.
    /// </summary>
    public class Logger
    {
        private static readonly TraceSource source = new TraceSource("HznXenIntegrationBroker");

        private readonly string name;

        private Logger(string name)
        {
            this.name = name;
        }

        public static Logger getLogger(string name)
        {
            return new Logger(name);
        }

        public void Info(string message)
        {
            Write(TraceEventType.Information, message);
        }

        public void Verbose(string message)
        {
            Write(TraceEventType.Verbose, message);
        }

        public void Error(string message)
        {
            Write(TraceEventType.Error, message);
        }

        public void Error(string message, Exception exception)
        {
            Write(TraceEventType.Error, message + Environment.NewLine + exception);
        }

        public void Error(Exception exception)
        {
            Write(TraceEventType.Error, exception.ToString());
        }

        private void Write(TraceEventType eventType, string message)
        {
            source.TraceEvent(eventType, 0, DateTime.Now.ToString("s") + " " + name + ": " + message);
            source.Flush();
        }
    }
}
