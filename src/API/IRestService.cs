/*
 * Declares the WCF contract served over HTTP and leaves the binding to WebHttpBehaviorEx. Its
 * converter turns the staServers value into a list, its formatter passes query arguments that the
 * URL leaves out as null, and its error handler turns a thrown exception into an HTTP 400 JSON
 * ExceptionMessage. Each POST names every argument except the UserPrincipal in its UriTemplate, so
 * that principal is the one argument read from the body. All 18 operations return a string, which
 * the JSON response format sends as one JSON string value.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.API
{
    /// <summary>
    /// The REST contract of the broker. Farm queries are GETs with every argument in the query
    /// string; launches are POSTs whose JSON body is the UserPrincipal, with the other arguments
    /// in the query string. An absent argument arrives as null. staServers is one comma-separated
    /// value. Every reply is JSON.
    /// </summary>
    [ServiceContract]
    public interface IRestService
    {
        /// <summary>
        /// Each {name} in a template must equal its parameter's name, because
        /// AbsentQueryValueFormatter matches template names against parameter names to set absent
        /// ones to null; renaming only one side stops that. startIndex and pageSize are bound as
        /// strings, so the binding accepts any text, even "abc".
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetXenAppFromFarm?domainName={domainName}&username={username}&password={password}&computerName={computerName}&xenAppVersion={xenAppVersion}&startIndex={startIndex}&pageSize={pageSize}")]
        string GetXenAppFromFarm(string domainName, string username, string password,
            string computerName, string xenAppVersion, string startIndex, string pageSize);

        /// <summary>
        /// Takes the credential and farm arguments of GetXenAppFromFarm, adds appName and drops the
        /// paging pair; GetAppIconFromFarm below takes the very same arguments.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetXenAppEntitlementsFromFarm?domainName={domainName}&username={username}&password={password}&computerName={computerName}&appName={appName}&xenAppVersion={xenAppVersion}")]
        string GetXenAppEntitlementsFromFarm(string domainName, string username, string password,
            string computerName, string appName, string xenAppVersion);

        /// <summary>
        /// Its arguments match GetXenAppEntitlementsFromFarm exactly, so only the path segment
        /// tells the two operations apart, and the two UriTemplate strings must stay distinct.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetAppIconFromFarm?domainName={domainName}&username={username}&password={password}&computerName={computerName}&appName={appName}&xenAppVersion={xenAppVersion}")]
        string GetAppIconFromFarm(string domainName, string username, string password,
            string computerName, string appName, string xenAppVersion);

        /// <summary>
        /// A request that leaves out password reaches the method with password null, while
        /// "password=" with no value counts as present and is not turned into null by the
        /// formatter.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetXenServerInfoFromFarm?domainName={domainName}&username={username}&password={password}&computerName={computerName}&xenAppVersion={xenAppVersion}")]
        string GetXenServerInfoFromFarm(string domainName, string username, string password,
            string computerName, string xenAppVersion);

        /// <summary>
        /// The JSON body fills the userName, domain and password members of UserPrincipal.
        /// serverPort and sslRelayPort are strings, so no port range is checked by the binding, and
        /// a URL without sslRelayPort still binds with sslRelayPort null.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "getSSOICAFile?farmName={farmName}&serverName={serverName}&serverPort={serverPort}&appName={appName}&xmlServiceTransport={xmlServiceTransport}&sslRelayPort={sslRelayPort}&computerName={computerName}&deliveryGroupUid={deliveryGroupUid}&associatedUserUPN={associatedUserUPN}")]
        string getSSOICAFile(UserPrincipal userPrincipal, string farmName, string serverName, string serverPort, string appName,
            string xmlServiceTransport, string sslRelayPort, string computerName, string deliveryGroupUid, string associatedUserUPN);

        /// <summary>
        /// Unlike getSSOICAFile, webServerURL comes first here, yet the body is still the
        /// UserPrincipal, since it is the only parameter this template leaves unnamed.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "getSSOICAFileSF?webServerURL={webServerURL}&appName={appName}&computerName={computerName}&deliveryGroupUid={deliveryGroupUid}&associatedUserUPN={associatedUserUPN}")]
        string getSSOICAFileSF(string webServerURL, UserPrincipal userPrincipal, string appName,
            string computerName, string deliveryGroupUid, string associatedUserUPN);

        /// <summary>
        /// staServers becomes a List&lt;string&gt; from one comma-separated value:
        /// "staServers=sta1,,sta2" gives two entries because empty ones are dropped, "staServers="
        /// gives an empty list, and no staServers at all gives null.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "getSSOICAFileForExternalAccess?farmName={farmName}&serverName={serverName}&serverPort={serverPort}&appName={appName}&xmlServiceTransport={xmlServiceTransport}&sslRelayPort={sslRelayPort}&staServers={staServers}&externalAccessServerHost={externalAccessServerHost}&externalAccessServerPort={externalAccessServerPort}&computerName={computerName}&deliveryGroupUid={deliveryGroupUid}&associatedUserUPN={associatedUserUPN}")]
        string getSSOICAFileForExternalAccess(UserPrincipal userPrincipal, string farmName, string serverName, string serverPort,
            string appName, string xmlServiceTransport, string sslRelayPort, List<string> staServers, string externalAccessServerHost,
            string externalAccessServerPort, string computerName, string deliveryGroupUid, string associatedUserUPN);

        /// <summary>
        /// Takes no farm, server or staServers arguments, only the external access host and port
        /// beside the launch identifiers; the port is text, so its range is not checked by the
        /// binding.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "getSSOICAFileForExternalAccessSF?appName={appName}&externalAccessServerHost={externalAccessServerHost}&externalAccessServerPort={externalAccessServerPort}&computerName={computerName}&deliveryGroupUid={deliveryGroupUid}&associatedUserUPN={associatedUserUPN}")]
        string getSSOICAFileForExternalAccessSF(UserPrincipal userPrincipal, string appName,
            string externalAccessServerHost, string externalAccessServerPort, string computerName,
            string deliveryGroupUid, string associatedUserUPN);

        /// <summary>
        /// A GET carries no body, so the UserPrincipal argument makes this a POST; it takes the
        /// farm arguments of getSSOICAFile but not computerName, deliveryGroupUid or
        /// associatedUserUPN.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetStaticDesktopName?farmName={farmName}&serverName={serverName}&serverPort={serverPort}&appName={appName}&xmlServiceTransport={xmlServiceTransport}&sslRelayPort={sslRelayPort}")]
        string GetStaticDesktopName(UserPrincipal userPrincipal, string farmName, string serverName, string serverPort,
            string appName, string xmlServiceTransport, string sslRelayPort);

        /// <summary>
        /// Adds staServers and the external access host and port to GetStaticDesktopName's
        /// arguments, bound as in getSSOICAFileForExternalAccess.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetStaticDesktopNameForExternalAccess?farmName={farmName}&serverName={serverName}&serverPort={serverPort}&appName={appName}&xmlServiceTransport={xmlServiceTransport}&sslRelayPort={sslRelayPort}&staServers={staServers}&externalAccessServerHost={externalAccessServerHost}&externalAccessServerPort={externalAccessServerPort}")]
        string GetStaticDesktopNameForExternalAccess(UserPrincipal userPrincipal, string farmName, string serverName, string serverPort,
            string appName, string xmlServiceTransport, string sslRelayPort,
            List<string> staServers, string externalAccessServerHost, string externalAccessServerPort);

        /// <summary>
        /// Takes the same five arguments as GetXenServerInfoFromFarm; xenAppVersion, like every
        /// query value here, reaches the method as text.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetXenFarmInfoFromServer?domainName={domainName}&username={username}&password={password}&computerName={computerName}&xenAppVersion={xenAppVersion}")]
        string GetXenFarmInfoFromServer(string domainName, string username, string password,
            string computerName, string xenAppVersion);

        /// <summary>
        /// Takes the same seven query arguments as GetXenAppFromFarm; a caller that sends
        /// startIndex but not pageSize gets pageSize as null.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetXenAppDeliveryGroup?domainName={domainName}&username={username}&password={password}&computerName={computerName}&xenAppVersion={xenAppVersion}&startIndex={startIndex}&pageSize={pageSize}")]
        string GetXenAppDeliveryGroup(string domainName, string username, string password,
            string computerName, string xenAppVersion, string startIndex, string pageSize);

        /// <summary>
        /// Of the three operations that take startIndex and pageSize, this is the only one without
        /// domainName, username or password in its template.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetXenDesktop?computerName={computerName}&xenAppVersion={xenAppVersion}&startIndex={startIndex}&pageSize={pageSize}")]
        string GetXenDesktop(string computerName, string xenAppVersion, string startIndex, string pageSize);

        /// <summary>
        /// Selects the group by deliveryGroupName, while GetXenAppDesktopIcon below selects it by
        /// deliveryGroupUid and takes no credentials.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetXenAppDeliveryGroupIcon?domainName={domainName}&username={username}&password={password}&computerName={computerName}&deliveryGroupName={deliveryGroupName}&xenAppVersion={xenAppVersion}")]
        string GetXenAppDeliveryGroupIcon(string domainName, string username, string password,
            string computerName, string deliveryGroupName, string xenAppVersion);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetXenAppDesktopIcon?computerName={computerName}&deliveryGroupUid={deliveryGroupUid}&xenAppVersion={xenAppVersion}")]
        string GetXenAppDesktopIcon(string computerName, string deliveryGroupUid, string xenAppVersion);

        /// <summary>
        /// Takes the same arguments as GetXenAppDeliveryGroupIcon and also selects the group by
        /// name.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetXenAppDeliveryGroupUsers?domainName={domainName}&username={username}&password={password}&computerName={computerName}&deliveryGroupName={deliveryGroupName}&xenAppVersion={xenAppVersion}")]
        string GetXenAppDeliveryGroupUsers(string domainName, string username, string password,
            string computerName, string deliveryGroupName, string xenAppVersion);

        /// <summary>
        /// Takes both desktopUid and deliveryGroupUid and, like GetXenAppDesktopIcon, no
        /// domainName, username or password.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetXenAppDesktopEntitlements?computerName={computerName}&desktopUid={desktopUid}&deliveryGroupUid={deliveryGroupUid}&xenAppVersion={xenAppVersion}")]
        string GetXenAppDesktopEntitlements(string computerName, string desktopUid, string deliveryGroupUid, string xenAppVersion);

        /// <summary>
        /// The template has no query part, so AbsentQueryValueFormatter finds no names to fill and
        /// hands the request to the inner formatter as it was sent.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "CheckHealth")]
        string CheckHealth();
    }
}
