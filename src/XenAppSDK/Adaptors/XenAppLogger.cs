/*
 * Supplies a com.citrix.wing.Logger that discards everything: each log overload, with or without a
 * component, throwable or localizable string, ignores its arguments and returns an empty string.
 * The class holds no state, and its constructor does nothing.
 */
namespace HznXenIntegrationBroker.XenAppSDK.Adaptors
{
	public class XenAppLogger : com.citrix.wing.Logger
	{
		/// <summary>
		/// Returns an empty string for any input, null included, since no argument is read.
		/// </summary>
		public string log(com.citrix.wing.MessageType severity, string msg)
		{
			return "";
		}

		public string log(com.citrix.wing.MessageType severity, com.citrix.wing.util.LocalizableString msg)
		{
			return "";
		}

		public string log(com.citrix.wing.MessageType severity, string msg, java.lang.Throwable t)
		{
			return "";
		}

		public string log(com.citrix.wing.MessageType severity, com.citrix.wing.util.LocalizableString msg, java.lang.Throwable t)
		{
			return "";
		}

		public string log(com.citrix.wing.Message msg)
		{
			return "";
		}

		public string log(com.citrix.wing.Component component, com.citrix.wing.MessageType severity, string msg)
		{
			return "";
		}

		public string log(com.citrix.wing.Component component, com.citrix.wing.MessageType severity, com.citrix.wing.util.LocalizableString msg)
		{
			return "";
		}

		public string log(com.citrix.wing.Component component, com.citrix.wing.MessageType severity, string msg, java.lang.Throwable t)
		{
			return "";
		}

		public string log(com.citrix.wing.Component component, com.citrix.wing.MessageType severity, com.citrix.wing.util.LocalizableString msg, java.lang.Throwable t)
		{
			return "";
		}

		public string log(com.citrix.wing.Component component, com.citrix.wing.Message msg)
		{
			return "";
		}

		public XenAppLogger()
		{
		}
	}
}
