/*
 * Each test calls the service's farm-query methods against controller ddc01 and parses the JSON
 * they return into rows with Rows and Column. The rows are compared with the known farm contents:
 * applications, paging, entitlements, icons, servers, farm or site info, delivery groups and
 * desktops. The version string chooses which command from the command library runs, and null picks
 * the default. The last tests check the pieces the queries rely on: the non-admin client's
 * credential check, the version-to-command lookup, command-data parsing and the host white-list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Remoting;
using System.Web.Script.Serialization;
using HznXenIntegrationBroker.API;
using HznXenIntegrationBroker.ApplicationException;
using HznXenIntegrationBroker.Common;
using HznXenIntegrationBroker.PSSdk.Impl;
using HznXenIntegrationBroker.PSSdk.Impl.NonAdminClient;
using Xunit;

namespace HznXenIntegrationBroker.Tests
{
    /// <summary>
    /// Farm queries through RestServiceImpl as the service creates it, against the
    /// stand-in farm (stubs/farm.json), with the Web.config command library.
    /// </summary>
    public class FarmQueryTests
    {
        /// <summary>
        /// Passed as the computer name to every query, so it must pass the white-list check shown
        /// in the last test.
        /// </summary>
        private const string Controller = "ddc01.corp.example";
        /// <summary>
        /// xUnit builds a new test-class instance for each test, so every test gets its own service
        /// object.
        /// </summary>
        private readonly RestServiceImpl service = new RestServiceImpl();

        /// <summary>
        /// JavaScriptSerializer turns a JSON array into object[] and each JSON object into
        /// Dictionary&lt;string, object&gt;. The cast throws InvalidCastException if the top level
        /// is not an array.
        /// </summary>
        internal static List<Dictionary<string, object>> Rows(string json)
        {
            return ((object[])new JavaScriptSerializer().DeserializeObject(json)).Cast<Dictionary<string, object>>().ToList();
        }

        /// <summary>
        /// Keeps row order and throws KeyNotFoundException if any row lacks the key.
        /// </summary>
        private static List<object> Column(string json, string key)
        {
            return Rows(json).Select(row => row[key]).ToList();
        }

        [Fact]
        public void GetXenAppFromFarmListsTheApplications()
        {
            // Null paging arguments return the whole list, in farm order.
            string json = service.GetXenAppFromFarm(null, null, null, Controller, "Version65orLater", null, null);
            Assert.Equal(new object[] { "Notepad", "Calculator", "Paint", "Legacy Reports" }, Column(json, "ApplicationName"));
            // Index 3 is Legacy Reports, whose BrowserName differs from its display name; flags
            // come back as strings such as "False", not booleans.
            Assert.Equal("LegacyReports", Rows(json)[3]["BrowserName"]);
            Assert.Equal("False", Rows(json)[3]["Enabled"]);
        }

        [Fact]
        public void GetXenAppFromFarmOnALegacyServerRunsTheScriptForm()
        {
            // The Legacy form returns the same four applications; the entitlement call below also
            // passes the version in lower case.
            string json = service.GetXenAppFromFarm(null, null, null, Controller, "Legacy", null, null);
            Assert.Equal(4, Rows(json).Count);
            string accounts = service.GetXenAppEntitlementsFromFarm(null, null, null, Controller, "Notepad", "legacy");
            Assert.Equal(new object[] { "CORP\\alice", "CORP\\Sales" }, Column(accounts, "AccountName"));
        }

        [Fact]
        public void GetXenAppFromFarmPagesOnBothVersions()
        {
            // The first paging argument is a zero-based start, so "1" skips Notepad and starts at
            // Calculator.
            Assert.Equal(new object[] { "Calculator", "Paint" },
                Column(service.GetXenAppFromFarm(null, null, null, Controller, "Version7x", "1", "2"), "ApplicationName"));
            // A null version still pages; "3" starts at the fourth and last application, and the
            // slice stops at the end of the list although "5" reaches past it.
            Assert.Equal(new object[] { "Legacy Reports" },
                Column(service.GetXenAppFromFarm(null, null, null, Controller, null, "3", "5"), "ApplicationName"));
            // An empty start string turns paging off, so all four rows come back.
            Assert.Equal(4, Rows(service.GetXenAppFromFarm(null, null, null, Controller, "Version7x", "", "2")).Count);
            Assert.Equal(new object[] { "Calculator", "Paint" },
                Column(service.GetXenAppFromFarm(null, null, null, Controller, "Legacy", "1", "2"), "ApplicationName"));
        }

        [Fact]
        public void GetXenAppEntitlementsFromFarmMergesApplicationGroups()
        {
            // Paint: group 1 lists bob and Sales; group 2 has no filter, so delivery group 3
            // (Sales, carol) decides. Users come first, each principal once.
            string json = service.GetXenAppEntitlementsFromFarm(null, null, null, Controller, "Paint", "Version7x");
            // IncludedUsers joins "principal:Type" entries with '$', and the test asserts users
            // listed ahead of the group.
            Assert.Equal("bob@corp.example:User$carol@corp.example:User$CORP\\Sales:Group", Rows(json).Single()["IncludedUsers"]);
        }

        [Fact]
        public void AppEntitlementsComeFromTheUserFilterOrTheDeliveryGroup()
        {
            // Notepad takes alice and Sales, while Calculator takes alice and Engineering.
            Assert.Equal("alice@corp.example:User$CORP\\Sales:Group",
                Rows(service.GetXenAppEntitlementsFromFarm(null, null, null, Controller, "Notepad", "Version7x")).Single()["IncludedUsers"]);
            Assert.Equal("alice@corp.example:User$CORP\\Engineering:Group",
                Rows(service.GetXenAppEntitlementsFromFarm(null, null, null, Controller, "Calculator", "Version7x")).Single()["IncludedUsers"]);
            // With no version each account is its own row with an AccountType, instead of one
            // joined IncludedUsers string.
            Assert.Equal(new object[] { "User", "Group" },
                Column(service.GetXenAppEntitlementsFromFarm(null, null, null, Controller, "Notepad", null), "AccountType"));
        }

        [Fact]
        public void GetAppIconFromFarmReturnsTheApplicationsIcon()
        {
            string icon12 = "AAABAAEAEBAQAAEABAAoAQAAFgAAACgAAAAQAAAAIAAAAAEABAAAAAAAgAAAAAAAAAAAAAAAEAAAAAAAAAD/AAAA";
            // The 7.x command and the default command both return this same icon string for Paint.
            Assert.Equal(icon12, Rows(service.GetAppIconFromFarm(null, null, null, Controller, "Paint", "Version7x")).Single()["EncodedIconData"]);
            Assert.Equal(icon12, Rows(service.GetAppIconFromFarm(null, null, null, Controller, "Paint", null)).Single()["EncodedIconData"]);
        }

        [Fact]
        public void GetXenServerInfoFromFarmListsTheServers()
        {
            // Without a version both servers are listed; the Version7x form has no server-info
            // command, so the lookup throws before the farm is asked.
            Assert.Equal(new object[] { "XA01", "XA02" }, Column(service.GetXenServerInfoFromFarm(null, null, null, Controller, null), "ServerName"));
            Assert.Throws<CommadNotFoundException>(() => service.GetXenServerInfoFromFarm(null, null, null, Controller, "Version7x"));
        }

        [Fact]
        public void GetXenFarmInfoFromServerDescribesTheFarmOrSite()
        {
            // The default command describes the farm under FarmName, whereas the 7.x command
            // describes the site under Name.
            Assert.Equal("CorpFarm", Rows(service.GetXenFarmInfoFromServer(null, null, null, Controller, null)).Single()["FarmName"]);
            Assert.Equal("CorpSite", Rows(service.GetXenFarmInfoFromServer(null, null, null, Controller, "Version7x")).Single()["Name"]);
        }

        [Fact]
        public void GetXenAppDeliveryGroupSkipsAppOnlyGroupsAndPages()
        {
            string json = service.GetXenAppDeliveryGroup(null, null, null, Controller, "Version7x", null, null);
            // Only three groups appear because groups serving only applications are left out.
            Assert.Equal(new object[] { "Office", "Engineering VDI", "Training" }, Column(json, "Name"));
            // A group without a browser name yields an empty string rather than a missing key.
            Assert.Equal(new object[] { "Office Desktop", "", "Training Desktop" }, Column(json, "BrowserName"));
            Assert.Equal(new object[] { "False", "True", "False" }, Column(json, "SecureIcaRequired"));
            // Start "1" with "1" selects just the second group.
            Assert.Equal(new object[] { "Engineering VDI" },
                Column(service.GetXenAppDeliveryGroup(null, null, null, Controller, "Version7x", "1", "1"), "Name"));
        }

        [Fact]
        public void GetXenDesktopListsTheDesktopsOfEachGroup()
        {
            // Unlike the other queries this method takes only the controller, the version and the
            // two paging arguments.
            string json = service.GetXenDesktop(Controller, "Version7x", null, null);
            Assert.Equal(new object[] { "Office Desktop", "Desktop", "Training Desktop" }, Column(json, "PublishedName"));
            // Row 1 is the Engineering VDI desktop, entitled to bob alone.
            Assert.Equal("bob@corp.example:User", Rows(json)[1]["IncludedUsers"]);
        }

        [Fact]
        public void GetXenAppDeliveryGroupIconReturnsTheGroupsIcon()
        {
            // Looks the group up by name; the icon row's Uid is returned as the string "20".
            Assert.Equal("20", Rows(service.GetXenAppDeliveryGroupIcon(null, null, null, Controller, "Office", "Version7x")).Single()["Uid"]);
        }

        [Fact]
        public void GetXenAppDesktopIconReturnsTheIconOfTheGroupByUid()
        {
            // Looks the group up by its Uid "2" and returns that group's icon, whose Uid is 21.
            Assert.Equal("21", Rows(service.GetXenAppDesktopIcon(Controller, "2", "Version7x")).Single()["Uid"]);
        }

        [Fact]
        public void GetXenAppDeliveryGroupUsersReturnsTheAccessRuleUsers()
        {
            string json = service.GetXenAppDeliveryGroupUsers(null, null, null, Controller, "Office", "Version7x");
            // The users come from the Office group's access rule: alice and the Engineering group.
            Assert.Equal("alice@corp.example:User$CORP\\Engineering:Group", Rows(json).Single()["IncludedUsers"]);
        }

        [Fact]
        public void GetXenAppDesktopEntitlementsUsesTheDesktopFilterOrTheGroup()
        {
            // A desktop with its own user filter is entitled only to the users that filter names
            // (bob here).
            Assert.Equal("bob@corp.example:User",
                Rows(service.GetXenAppDesktopEntitlements(Controller, "2", "2", "Version7x")).Single()["IncludedUsers"]);
            // Without a filter the entitlement falls back to the group's access-rule users, the
            // same pair as for Office.
            Assert.Equal("alice@corp.example:User$CORP\\Engineering:Group",
                Rows(service.GetXenAppDesktopEntitlements(Controller, "1", "1", "Version7x")).Single()["IncludedUsers"]);
        }

        [Fact]
        public void TheCallersCredentialsMustBeAFarmAdministratorsWithoutAdminClient()
        {
            XenAppConnectionParams admin = XenAppConnectionParamBuilder.aXenAppConnectionParam()
                .WithUsername("admin").WithPassword("Adm1n!pass").WithDomainName("CORP")
                .WithComputerName(Controller).WithXenAppServerVersion(XenAppServerVersion.Version65orLater).Build();
            // The same parameter object is passed both to the constructor and to RunCommand; an
            // empty argument map runs the farm-info command with no parameters.
            var rows = new XARemotingNonAdminXenAppClient(admin).RunCommand(Const.XEN_FARM_INFO, new Dictionary<string, string>(), admin);
            Assert.Equal("CorpFarm", rows.Single()["FarmName"]);

            // Changing the public password field is enough to make a new client fail; the remoting
            // transport error reaches the caller unwrapped.
            admin.password = "wrong";
            Assert.Throws<PSRemotingTransportException>(() =>
                new XARemotingNonAdminXenAppClient(admin).RunCommand(Const.XEN_FARM_INFO, new Dictionary<string, string>(), admin));
        }

        [Fact]
        public void CommandKeysFollowTheVersion()
        {
            // getCommand resolves a constant key against a version. Version65orLater has no
            // delivery-group command, so that lookup throws.
            Assert.Equal("XenApp", CommmndPropertyKeyLoader.getCommand(Const.XEN_APPLICATION_POWERSHELL_CMDLET, XenAppServerVersion.Legacy));
            Assert.Equal("XenDesktopDesktop", CommmndPropertyKeyLoader.getCommand(Const.XEN_DESKTOP_ENTITLEMENT_POWERSHELL_CMDLET, XenAppServerVersion.Version7x));
            Assert.Throws<CommadNotFoundException>(() => CommmndPropertyKeyLoader.getCommand(Const.XEN_DELIVERY_GROUP_POWERSHELL_CMDLET, XenAppServerVersion.Version65orLater));
        }

        [Fact]
        public void CommandDataMapsRequestKeysToCmdletParameters()
        {
            // Pairs are separated by ';' and whitespace before a key is dropped, so " appName" is
            // stored as "appName". NO_ARG is stored literally as the value.
            var data = Utils.CreateCommandData("CommandName=Get-BrokerApplication; appName=BrowserName;ReturnTotalRecordCount=NO_ARG");
            Assert.Equal("Get-BrokerApplication", data["CommandName"]);
            Assert.Equal("BrowserName", data["appName"]);
            Assert.Equal("NO_ARG", data["ReturnTotalRecordCount"]);
            // Parsing throws when CommandName is missing or when a pair has no '='.
            Assert.Throws<InvalidConfigurationException>(() => Utils.CreateCommandData("appName=BrowserName"));
            Assert.Throws<InvalidConfigurationException>(() => Utils.CreateCommandData("CommandName=Get-X;appName"));
        }

        [Fact]
        public void OnlyWhiteListedHostsAreQueried()
        {
            // The upper-case form passes, so the white-list match ignores case.
            Assert.True(Utils.isHostNameWhiteListed("DDC01.corp.example"));
            Assert.False(Utils.isHostNameWhiteListed("ddc02.corp.example"));
            // The service rejects a host that is not white-listed before it runs any query.
            Assert.Throws<ForbiddenHostNameException>(() => service.GetXenDesktop("ddc02.corp.example", "Version7x", null, null));
        }
    }
}
