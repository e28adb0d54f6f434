/*
 * Holds the string, number and character values that the broker's code uses instead of literals:
 * command keys, result and parameter names, setting names, remoting settings, HTTP header, cookie
 * and URL parts, and error message text. Every member is public static readonly on a sealed class,
 * so callers read each value from this one place at run time rather than getting a copy at compile
 * time. The command classes pass keys such as GET_XENDESKTOP_DELIVERYGROUP to
 * CommandLoader.GetCommand, take the cmdlet name from the returned entry under COMMAND_NAME_KEY,
 * and use names such as UID both to read result rows and to fill the next call's parameters.
 * Dictionary indexers in those classes throw KeyNotFoundException when a name is absent, so any
 * change here must still match the keys the data actually carries.
 */
namespace HznXenIntegrationBroker.Common
{
    using System;

    /// <summary>
    ///     Constants shared across the entire IB application.
    /// </summary>
    public sealed class Const
    {
        /// <summary>
        ///     Empty constructor for const.cs
        /// </summary>
        public Const()
        {
        }

        // common xen app keys

        public static readonly string COMMAND_NAME_KEY = "CommandName";
        /// <summary>
        /// Parameter names for the target machine and the admin address; they sit beside
        /// COMMAND_NAME_KEY, which the command classes read from a CommandLoader entry to set the
        /// cmdlet name before LoadCommand runs.
        /// </summary>
        public static readonly string COMPUTER_NAME_PARAMETER_KEY = "ComputerName";
        public static readonly string ADMIN_ADDRESS_PARAMETER_KEY = "AdminAddress";

        /// <summary>
        /// Command keys of this kind are passed to CommandLoader.GetCommand; for example the icon
        /// command passes GET_XENDESKTOP_DELIVERYGROUP once to list groups, then
        /// XENDESKTOP_DELIVERY_GROUP_ICON once per group.
        /// </summary>
        public static readonly string GET_ALL_APPS_COMMAND = "XenApp";
        public static readonly string GET_ALL_XENDESKTOP_APPS = "XenDesktopAllApplications";
        public static readonly string GET_XENDESKTOP_APPLICATION = "XenDesktopApplication";
        public static readonly string GET_XENDESKTOP_DESKTOP = "XenDesktopDesktop";
        public static readonly string GET_XENDESKTOP_STATIC_DESKTOP = "XenDesktopStaticDesktop";
        public static readonly string GET_XEN_STATIC_DESKTOP = "XenStaticDesktop";
        public static readonly string GET_ALL_ENTITLEMENT_PER_APP = "XenAppEntitlement";
        /// <summary>
        /// Run once per delivery group by the entitlement command, with only DESKTOP_GROUP_UID set
        /// to that group's Uid; every group's users are appended to one list, so a user entitled to
        /// two groups appears twice.
        /// </summary>
        public static readonly string XENDESKTOP_USERS = "XenDesktopUsers";
        public static readonly string XENDESKTOP_APP_ENTITLEMENT = "XenDesktopEntitlementForApp";
        /// <summary>
        /// Has the same text as GET_XENDESKTOP_DESKTOP, so both names reach the same CommandLoader
        /// entry.
        /// </summary>
        public static readonly string XENDESKTOP_DESKTOP_ENTITLEMENT = "XenDesktopDesktop";
        /// <summary>
        /// Run by the delivery group farm command for each group that is neither AppsOnly nor
        /// Private, with a desktopUid parameter; only the first result row's BrowserName is copied
        /// onto the group.
        /// </summary>
        public static readonly string XENDESKTOP_DELIVERY_GROUP_ENTITLEMENT = "XenDesktopEntitlementForDeliveryGroup";
        /// <summary>
        /// Same text as GET_XEN_STATIC_DESKTOP, so both resolve to one entry.
        /// </summary>
        public static readonly string XEN_STATIC_DESKTOP = "XenStaticDesktop";
        public static readonly string GET_ICON_DATA = "AppIcon";
        public static readonly string XENDESKTOP_APP_ICON = "XenDesktopApplicationIcon";
        /// <summary>
        /// Run once per delivery group with UID set to that group's IconUid; a group row without
        /// IconUid makes the indexer throw before the call is made.
        /// </summary>
        public static readonly string XENDESKTOP_DELIVERY_GROUP_ICON = "XenDesktopDeliveryGroupIcon";
        public static readonly string XENDESKTOP_DESKTOP_ICON = "XenDesktopDesktopIcon";
        public static readonly string GET_XENDESKTOP_APPLICATION_GROUP = "XenDesktopApplicationGroup";
        public static readonly string GET_ALL_XENDESKTOP_DESKTOPS = "XenDesktopAllDesktops";
        public static readonly string GET_ALL_XENDESKTOP_STATIC_DESKTOPS = "XenDesktopAllStaticDesktops";
        public static readonly string ASSOCIATED_APPLICATION_GROUP_UID = "AssociatedApplicationGroupUids";
        public static readonly string ASSOCIATED_DESKTOP_GROUP_UID = "AllAssociatedDesktopGroupUids";
        /// <summary>
        /// DESKTOP_GROUP_UID and DELIVERY_GROUP_UID differ only in the case of the first letter;
        /// the entitlement command adds its parameter under the lowercase form, and a
        /// case-sensitive dictionary keeps the two as separate keys.
        /// </summary>
        public static readonly string DESKTOP_GROUP_UID = "desktopGroupUid";
        public static readonly string DELIVERY_GROUP_UID = "DesktopGroupUid";
        /// <summary>
        /// Read from each delivery group row to feed the next call, and also used as the parameter
        /// name for the icon lookup, so it serves as both a result field and an input name.
        /// </summary>
        public static readonly string UID = "Uid";
        public static readonly string DESKTOP_ALLOCATION_TYPE = "AllocationType";
        public static readonly string IS_DESKTOP_ASSIGNED = "IsAssigned";
        public static readonly string DESKTOP_ASSOCIATED_USER_UPN = "AssociatedUserUPN";
        public static readonly string XEN_SERVER_INFO = "XenServerInfo";
        public static readonly string XEN_FARM_INFO = "XenFarmInfo";
        public static readonly string XENDESKTOP_SITE_INFO = "XenDesktopSiteInfo";
        /// <summary>
        /// XENDESKTOP_DELIVERY_GROUPS lists the groups the farm command filters;
        /// GET_XENDESKTOP_DELIVERYGROUP at the end of this block lists the groups the entitlement
        /// and icon commands walk.
        /// </summary>
        public static readonly string XENDESKTOP_DELIVERY_GROUPS = "XenDesktopAllDeliveryGroups";
        public static readonly string XENDESKTOP_DELIVERY_GROUPS_COUNT = "XenDesktopDeliveryGroupCount";
        public static readonly string XENDESKTOP_APPLICATIONS_COUNT = "XenDesktopApplicationCount";
        public static readonly string GET_ALL_XENDESKTOP_DELIVERY_GROUPS = "XenDesktopGetAllDeliveryGroups";
        public static readonly string GET_XENDESKTOP_DELIVERYGROUP = "XenDesktopDeliveryGroup";
        public static readonly string GET_XENDESKTOP_DELIVERYGROUP_WITH_UID = "XenDesktopDeliveryGroupWithUid";
        /// <summary>
        /// JSON content type with an explicit UTF-8 charset; APPLICAION_JSON further down is the
        /// bare type without one.
        /// </summary>
        public static readonly string APPLICATION_CONTENT_TYPE = "application/json; charset=utf-8";
        public static readonly string APP_NAME = "appName";
        public static readonly string NO_ARG = "NO_ARG";
        public static readonly string DELIVERY_GROUP_NAME = "deliveryGroupName";
        public static readonly string CLIENT_TYPE_KEY = "AdminClient";
        public static readonly string USER_DOMAIN_DELIMITER = "\\";
        /// <summary>
        /// The same dollar sign kept as a string for concatenation and as a char for calls such as
        /// Split or IndexOf that take a char.
        /// </summary>
        public static readonly string DOLLAR_APPENDER = "$";
        public static readonly char DOLLAR_DELIMITER = '$';
        public static readonly string MAX_RECORD_COUNT = "MaxRecordCount";

        //XenApp editions
        public static readonly int XENAPP_REMOTING_PORT_NUMBER = 5986;
        /// <summary>
        /// With port 5986 above, this forms the WS-Management endpoint for PowerShell remoting over
        /// HTTPS; 5986 is the standard WinRM HTTPS port and /wsman its standard path.
        /// </summary>
        public static readonly string XENAPP_REMOTING_APP_NAME = "/wsman";
        /// <summary>
        /// Standard shell URI of the default PowerShell remoting session configuration; the next
        /// value names a separate configuration on the remote server.
        /// </summary>
        public static readonly string POWERSHELL_SHELL_URI = "http://schemas.microsoft.com/powershell/Microsoft.PowerShell";
        public static readonly string XENAPP_SHELL_URI = "http://schemas.microsoft.com/powershell/CitrixXenAppCommands";
        /// <summary>
        /// Upper and lower runspace counts, kept as a pair with the minimum not above the maximum
        /// (1 to 10).
        /// </summary>
        public static readonly int MAX_RUNSPACES = 10;
        public static readonly int MIN_RUNSPACES = 1;
        public static readonly string CITRIX_NAMESPACE = "Citrix.XenApp.Commands";
        /// <summary>
        /// Two namespaces for the 7.x broker and configuration SDKs; readonly fixes only the array
        /// reference, so its elements can still be replaced at run time by any caller.
        /// </summary>
        public static readonly string[] CITRIX_XENAPP_7_NAMESPACE = { "Citrix.Broker.Admin.V2", "Citrix.Configuration.Admin.V2" };

        // http for xen
        public static readonly int MAXIMUM_REDIRECTS = 4;
        /// <summary>
        /// Open, operation and idle timeouts share one value but are separate fields, so changing
        /// one leaves the others as they are; their unit is set by the code that reads them.
        /// </summary>
        public static readonly int OPEN_TIMEOUT = 600000;
        public static readonly int OPERATION_TIMEOUT = 600000;
        public static readonly int IDLE_TIMEOUT = 600000;

        //Exception for Xen
        public static readonly String HEALTH_CHECK_STRING = "All OK";
        /// <summary>
        /// Add-PSSnapin with a wildcard loads every registered snap-in whose name starts with
        /// Citrix into the session that runs it.
        /// </summary>
        public static readonly String CITRIX_SNAPIN_COMMAND = "Add-PSSnapin Citrix*";
        /// <summary>
        /// Messages from here to the forbidden hostname text are short phrases without a closing
        /// period, unlike the full user-facing sentences at the end of the class.
        /// </summary>
        public static readonly String INVALID_SERVER_VERSION_EXCEPTION_MESSAGE = "Invalid Server version specified";
        public static readonly String INVALID_XML_SERVICE_TRANSPORT_EXCEPTION_MESSAGE =
            "Invalid XML Service Transport specified";
        public static readonly String INVALID_CREDENTIALS_EXCEPTION_MESSAGE = "Invalid Credentials provided";
        public static readonly String CITRIX_CMDLET_RUNTIME_EXCEPTION = "Issue occurred during execution of Citrix powershell cmdlet";
        public static readonly String INVALID_RESOURCE_EXCEPTION_MESSAGE = "Invalid Resource Name provided";
        public static readonly String INVALID_RESOURCE_URL_EXCEPTION_MESSAGE = "Invalid StoreFront URL provided";
        public static readonly String INVALID_NETSCALER_URL_EXCEPTION_MESSAGE = "Invalid NetScaler URL provided";
        public static readonly String INVALID_XENFARM_SERVER_EXCEPTION_MESSAGE =
            "Invalid XenFarm server and port provided";
        public static readonly String INVALID_XENFARM_NAME_EXCEPTION_MESSAGE = "Invalid XenFarm Name provided";
        public static readonly String NO_STA_SERVER_FOUND_EXCEPTION_MESSAGE = "No STA Server URL provided";
        /// <summary>
        /// Text for a hostname that is not in the WhiteListHosts setting.
        /// </summary>
        public static readonly String FORBIDDEN_HOSTNAME_EXCEPTION_MESSAGE =
            "Hostname not available in the white listed hosts";

        //IB constants
        public static readonly String DEFAULT_ENCODING = "UTF8";
        public static readonly String COMPONENT_VENDOR_NAME = "EvteTo Inc.";
        public static readonly String COMPONENT_DESCRIPTION = "Horizon Integraion Broker";
        /// <summary>
        /// 443 is the standard HTTPS port.
        /// </summary>
        public static readonly int DEFAULT_SSLRELAY_PORTNUMBER = 443;
        public static readonly String WHITE_LIST_HOSTS_KEY = "WhiteListHosts";
        public static readonly String ENABLE_HTTP_BASIC_AUTH = "EnableHTTPBasicAuthentication";
        /// <summary>
        /// Star wildcard that goes with the WhiteListHosts setting named above.
        /// </summary>
        public static readonly String WILD_CARD_FOR_ALLOW_ALL_HOSTS = "*";
        public static readonly String CTX_STA_URL_SUFFIX_KEY = "CtxSTAURLSuffix";
        public static readonly String USE_SESSION_RELIABILITY_KEY = "UseSessionReliability";
        public static readonly String COMMAND_LIBRARY_SECTION = "CommandLibrary";

        //XEN APP 6 and 7.x

        public static readonly String USER_FILTER_ENABLED = "UserFilterEnabled";
        public static readonly String INCLUDED_USER_FILTER_ENABLED = "IncludedUserFilterEnabled";
        public static readonly String ASSOCIATED_USER_NAME = "AssociatedUserNames";
        /// <summary>
        /// Plural field names, one per form of a user identity: account name, UPN and full name.
        /// </summary>
        public static readonly String ASSOCIATED_USER_UPN = "AssociatedUserUPNs";
        public static readonly String ASSOCIATED_USER_FULL_NAMES = "AssociatedUserFullNames";
        /// <summary>
        /// Compared case-insensitively with a group's DeliveryType in the delivery group farm
        /// command; a match, such as appsonly, drops that group from the result.
        /// </summary>
        public static readonly String DELIVERYGROUPS_ONLY_APPLICATION = "AppsOnly";
        /// <summary>
        /// Compared case-insensitively with DesktopKind: a Private group gets an empty BrowserName
        /// without any entitlement call, while other kinds, such as Shared, trigger the entitlement
        /// lookup.
        /// </summary>
        public static readonly String STATIC_DELIVERY_GROUP = "Private";
        public static readonly String SHARED_DESKTOP = "Shared";
        public static readonly String INCLUDED_USERS = "IncludedUsers";

        //Xen Apps 6 CmdLets
        public static readonly string XEN_FARM_INFO_POWERSHELL_CMDLET = "FarmInfo";
        /// <summary>
        /// Short keys for XenApp 6 cmdlets; unlike the command keys above, they carry no XenApp or
        /// XenDesktop prefix.
        /// </summary>
        public static readonly string XEN_APPLICATION_POWERSHELL_CMDLET = "Application";
        public static readonly string XEN_SERVER_INFO_POWERSHELL_CMDLET = "Server";
        public static readonly string XEN_APPLICATION_ICON_POWERSHELL_CMDLET = "Icon";
        public static readonly string XEN_APPLICATION_ENTITLEMENT_POWERSHELL_CMDLET = "Entitlement";

        //Xen Application builder
        public static readonly string ENTITLEMENT_GROUP = ":Group";
        /// <summary>
        /// Colon-led markers that tell a group entitlement from a user entitlement.
        /// </summary>
        public static readonly string ENTITLEMENT_USER = ":User";

        //Xen Desktop 7.x
        public static readonly string XEN_DESKTOP_POWERSHELL_CMDLET = "Desktop";
        /// <summary>
        /// XenDesktop 7.x cmdlet keys; XENDESKTOP_DELIVERY_GROUP_POWERSHELL_CMDLET below has the
        /// value XenDeliveryGroup, distinct from the DeliveryGroup value of
        /// XEN_DELIVERY_GROUP_POWERSHELL_CMDLET.
        /// </summary>
        public static readonly string XEN_STATIC_DESKTOP_POWERSHELL_CMDLET = "StaticDesktop";
        public static readonly string XEN_DESKTOP_ICON_POWERSHELL_CMDLET = "DesktopIcon";
        public static readonly string XEN_DESKTOP_ENTITLEMENT_POWERSHELL_CMDLET = "DesktopEntitlement";
        public static readonly string XEN_DELIVERY_GROUP_POWERSHELL_CMDLET = "DeliveryGroup";
        public static readonly string XEN_DELIVERY_GROUP_ICON_POWERSHELL_CMDLET = "DeliveryGroupIcon";
        public static readonly string XEN_DELIVERY_GROUP_ENTITLEMENT_POWERSHELL_CMDLET = "DeliveryGroupEntitlement";
        public static readonly string XENDESKTOP_DELIVERY_GROUP_POWERSHELL_CMDLET = "XenDeliveryGroup";

        #region StoreFront Constants

        /// <summary>
        /// HTTP method names as upper-case text.
        /// </summary>
        public static readonly string METHOD_POST = "POST";
        public static readonly string METHOD_GET = "GET";

        /// <summary>
        /// Cookie names; ASP.NET_SessionId is the default name of the ASP.NET session cookie.
        /// </summary>
        public static readonly string CITRIX_AUTH_ID = "CtxsAuthId";
        public static readonly string CITRIX_DEVICE_ID = "CtxsDeviceId";
        public static readonly string NSC_AAAC = "NSC_AAAC";
        public static readonly string ASP_NET_SESSION_ID = "ASP.NET_SessionId";
        /// <summary>
        /// Three spellings of a CSRF token name: csrftoken and CsrfToken differ only in case, so a
        /// case-sensitive comparison treats them as distinct, and Csrf-Token has the hyphenated
        /// form of an HTTP header name.
        /// </summary>
        public static readonly string CSRF_TOKEN = "csrftoken";
        public static readonly string XSRF_TOKEN = "CsrfToken";
        public static readonly string CSRF_TOKEN_NAME = "Csrf-Token";
        /// <summary>
        /// Standard HTTP header names, which HTTP matches without regard to case.
        /// </summary>
        public static readonly string CONTENT_TYPE = "Content-Type";
        public static readonly string LOCATION = "Location";
        public static readonly string SET_COOKIE = "Set-Cookie";
        public static readonly string CITRIX_USER_PREFEREED_CLIENT = "CtxsUserPreferredClient";
        public static readonly string CITRIX_CLIENT_DETECTION_DONE = "CtxsClientDetectionDone";
        public static readonly string CITRIX_HAS_UPGRADE_BEEN_SHOWN = "CtxsHasUpgradeBeenShown";
        public static readonly string CITRIX_NATIVE_CLIENT = "Native";
        /// <summary>
        /// X-Requested-With set to XMLHttpRequest is the usual header that marks a request as a
        /// script call rather than a page load.
        /// </summary>
        public static readonly string CITRIX_IS_USING_HTTPS_KEY = "X-Citrix-IsUsingHTTPS";
        public static readonly string CITRIX_X_REQUESTED_WITH = "X-Requested-With";
        public static readonly string CITRIX_XML_HTTP_REQUEST = "XMLHttpRequest";

        public static readonly String BASICAUTH_LOGIN_URL = "/PostCredentialsAuth/Login";
        public static readonly String STOREFRONT_LOGIN_URL = "/ExplicitAuth/LoginAttempt";
        public static readonly String LOGIN_FORM_URL = "/ExplicitAuth/Login";
        /// <summary>
        /// Content type for URL-encoded form bodies, as opposed to the JSON types.
        /// </summary>
        public static readonly String APPLICATION_FORM_ENCODED = "application/x-www-form-urlencoded";
        public static readonly String RESOURCES_LIST_URL = "/Resources/List";
        public static readonly String GET_AUTHMETHODS_URL = "/Authentication/GetAuthMethods";
        public static readonly String NETSCALER_LOGIN_URL = "/GatewayAuth/Login";
        public static readonly String CGI_REDIRECT_LOGIN_URL = "/cgi/login";
        /// <summary>
        /// No leading slash, unlike the other paths here, so joining it to a base URL needs a
        /// separator; FORWARD_PATH_SEPARATOR holds one.
        /// </summary>
        public static readonly String HOME_CONFIGURATION_URL = "Home/Configuration";
        public static readonly String VPN_INDEX_URL = "/vpn/index.html";

        public static readonly String APPLICAION_JSON = "application/json";

        /// <summary>
        /// Char separators, usable with char overloads such as String.Split.
        /// </summary>
        public static readonly char EQUAL_SEPARATOR = '=';
        public static readonly char COMMA_SEPARATOR = ',';
        public static readonly char DOT_SEPARATOR = '.';
        public static readonly char SEMICOLON_SEPARATOR = ';';

        /// <summary>
        /// Group numbers for COOKIE_MATCHER: the lazy groups stop at the first = and the first ;
        /// after it, so CtxsAuthId=abc; gives group 1 CtxsAuthId and group 2 abc, a=b=c; gives a
        /// and b=c, and a pair with no trailing semicolon does not match.
        /// </summary>
        public static readonly int COOKIE_NAME_TOKEN = 1;
        public static readonly int COOKIE_VALUE_TOKEN = 2;
        public static readonly String COOKIE_MATCHER = "(.+?)=(.+?);";

        /// <summary>
        /// Scheme text only, without the colon and slashes.
        /// </summary>
        public static readonly String HTTPS_PROTOCOL = "https";
        /// <summary>
        /// Lower-case field names; RESOURCE_DESCRIPTION is description while DESCRIPTION below is
        /// Description, so the two are not interchangeable in a case-sensitive lookup.
        /// </summary>
        public static readonly String RESOURCES = "resources";
        public static readonly String NAME = "name";
        public static readonly String RESOURCE_DESCRIPTION = "description";
        public static readonly String ICON_URL = "iconurl";
        public static readonly String LAUNCH_URL = "launchurl";
        public static readonly String RESOURCE_ID = "id";
        public static readonly String FORWARD_PATH_SEPARATOR = "/";

        /// <summary>
        /// As regular expressions both match their literal character, since neither = nor - is
        /// special outside a character class.
        /// </summary>
        public static readonly String EQUAL_REG_EXP = "=";
        public static readonly String HYPHEN_REG_EXP = "-";

        public static readonly String APPLICATION_NAME = "ApplicationName";
        /// <summary>
        /// The delivery group farm command adds this field to desktop groups: empty for Private
        /// groups or when the first entitlement row lacks it, and not added at all when the
        /// entitlement call returns no rows.
        /// </summary>
        public static readonly String BROWSER_NAME = "BrowserName";
        public static readonly String DESCRIPTION = "Description";
        public static readonly String ENABLE = "Enabled";
        public static readonly String MACHINE_NAME = "MachineName";
        public static readonly String HIDE_WHEN_DISABLED = "HideWhenDisabled";
        public static readonly String CLIENT_FOLDER = "ClientFolder";
        public static readonly String FOLDER_PATH = "FolderPath";
        public static readonly String APPLICATION_UUID = "UUID";
        public static readonly String APPLICATION_TYPE = "ApplicationType";
        public static readonly String APPLICATION_ID = "ApplicationId";
        /// <summary>
        /// Read from each delivery group row by the icon command and passed on as the Uid
        /// parameter.
        /// </summary>
        public static readonly String ICON_UID = "IconUid";
        /// <summary>
        /// Value Name, capitalized, while NAME above is lowercase name.
        /// </summary>
        public static readonly String DELIVERYGROUP_NAME = "Name";
        public static readonly String TOTAL_APPLICATIONS = "TotalApplications";
        public static readonly String TOTAL_DESKTOPS = "TotalDesktops";
        public static readonly String DELIVERY_TYPE = "DeliveryType";
        public static readonly String DESKTOP_KIND = "DesktopKind";
        public static readonly String In_MAINTENANCE_MODE = "InMaintenanceMode";
        public static readonly String SECURE_ICA_REQUIRED = "SecureIcaRequired";
        public static readonly String SESSION_SUPPORT = "SessionSupport";
        public static readonly String TAGS = "Tags";
        public static readonly String PUBLISHED_NAME = "PublishedName";
        public static readonly String DISPLAY_NAME_XENAPP = "DisplayName";
        /// <summary>
        /// Same text as Boolean.TrueString, so it equals true.ToString() and can be compared with
        /// the text form of a boolean property.
        /// </summary>
        public static readonly String TRUE = "True";
        public static readonly String DEFAULT_PUBLISHED_DESKTOP_NAME_PREFIX = "Citrix.MPS.Desktop";

        /// <summary>
        /// Static, distinct from the Private value that STATIC_DELIVERY_GROUP compares against.
        /// </summary>
        public static readonly String STATIC = "Static";

        #endregion StoreFront Constants

        /// <summary>
        /// User-facing sentences, each ending with a period, most telling the user what to do next.
        /// </summary>
        public static readonly String NO_SUCH_RESOURCE_EXCEPTION_MESSAGE =
            "Invalid application or desktop name. Enter the correct application or desktop name.";
        public static readonly String DESKTOP_UNAVAILABLE_EXCEPTION_MESSAGE =
            "No desktop is available to address your request. Try again later.";
        public static readonly String PASSWORD_EXPIRED_EXCEPTION_MESSAGE =
            "The password has expired. Enter a valid password.";
        public static readonly String RESOURCE_UNAVAILABLE_EXCEPTION_MESSAGE =
            "This application is currently unavailable. Try again later.";
        public static readonly String RESOURCE_IN_USE_EXCEPTION_MESSAGE =
            "An active session is already running. Log off the session and try again.";
        public static readonly String SESSION_LIMIT_REACHED_EXCEPTION_MESSAGE =
            "All the allowed session(s) for this resource are being used. Try again later or log off an active session.";
        /// <summary>
        /// Full-sentence message for a bad StoreFront URL, separate from
        /// INVALID_RESOURCE_URL_EXCEPTION_MESSAGE, which has no closing period.
        /// </summary>
        public static readonly String INVALID_STOREFRONT_URL_EXCEPTION = "Invalid Storefront URL is provided.";
    }
}
