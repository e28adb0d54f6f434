using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Management.Automation;

namespace HznXenIntegrationBroker.Common
{
    /// <summary>
    /// Turns cmdlet property values into the text the callers read.
    /// </summary>
    public static class TypeConversion
    {
        /// <summary>
        /// A multi-valued property becomes its items joined with the dollar delimiter. An item
        /// that is a principal (it has a UPN) becomes "UPN:User", or "Name:Group" when its UPN is
        /// empty, the form in which the entitlement commands split and sort it.
        /// </summary>
        public static string ConvertToString(PSPropertyInfo property)
        {
            return ConvertToString(property.Value);
        }

        private static string ConvertToString(object value)
        {
            PSObject psObject = value as PSObject;
            if (psObject != null)
            {
                string upn = PropertyText(psObject, "UPN");
                if (upn == null)
                {
                    return psObject.ToString();
                }
                return String.IsNullOrEmpty(upn)
                    ? PropertyText(psObject, "Name") + Const.ENTITLEMENT_GROUP
                    : upn + Const.ENTITLEMENT_USER;
            }
            if (value is IEnumerable && !(value is string))
            {
                return String.Join(Const.DOLLAR_APPENDER, ((IEnumerable)value).Cast<object>().Select(ConvertToString));
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string PropertyText(PSObject psObject, string name)
        {
            PSPropertyInfo property = psObject.Properties.FirstOrDefault(p => p.Name == name);
            return property == null ? null : Convert.ToString(property.Value, CultureInfo.InvariantCulture);
        }
    }
}
