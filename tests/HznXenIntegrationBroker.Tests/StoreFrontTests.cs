/*
 * Tests the broker's StoreFront launch paths against a local stub store and gateway. xUnit builds
 * the fixture once for the test class, before its first test. The fixture walks up from the test
 * binaries to the folder holding stubs/storefront, runs the start script and requires a zero exit.
 * The tests then call RestServiceImpl's internal and gateway launches and CitrixHelpers sign-in,
 * checking ICA contents, the user's resource list, and which broker exception each failure
 * becomes.
 */
using System;
using System.Diagnostics;
using System.IO;
using HznXenIntegrationBroker.API;
using HznXenIntegrationBroker.ApplicationException;
using HznXenIntegrationBroker.Common;
using HznXenIntegrationBroker.XenAppSDK.Storefront;
using Xunit;

namespace HznXenIntegrationBroker.Tests
{
    /// <summary>
    /// Starts the stand-in StoreFront store and gateway (stubs/storefront) on test ports; its
    /// start script makes the gateway's certificate trusted on this machine.
    /// </summary>
    public class StoreFrontFixture
    {
        /// <summary>
        /// Port 18085 must match the store port passed to the start script below.
        /// </summary>
        public const string StoreUrl = "http://127.0.0.1:18085/Citrix/StoreWeb";
        /// <summary>
        /// Kept as a string because it is joined into the script arguments and passed straight to
        /// the external-access launch.
        /// </summary>
        public const string GatewayPort = "18443";

        public StoreFrontFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "storefront")))
            {
                // BaseDirectory ends with a separator, so it is trimmed first; otherwise
                // GetDirectoryName would return the same folder and the loop would never climb.
                // Example: "/repo/bin/Debug/" becomes "/repo/bin".
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            ProcessStartInfo start = new ProcessStartInfo("bash", "stubs/storefront/start-storefront.sh 18085 " + GatewayPort)
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process process = Process.Start(start))
            {
                // Output is drained before waiting, since unread redirected output can fill the
                // pipe and stall the script forever.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A failed start fails the fixture, so every test in the class fails at once.
                Assert.Equal(0, process.ExitCode);
            }
        }
    }

    /// <summary>
    /// StoreFront launches through RestServiceImpl, and the sign-in rules of
    /// CitrixHelpers they rest on.
    /// </summary>
    public class StoreFrontTests : IClassFixture<StoreFrontFixture>
    {
        private static readonly UserPrincipal Alice = new UserPrincipal { userName = "alice", domain = "CORP", password = "Alice!pass1" };
        /// <summary>
        /// xUnit makes a new class instance per test, so each test gets its own service while
        /// sharing the fixture.
        /// </summary>
        private readonly RestServiceImpl service = new RestServiceImpl();

        [Fact]
        public void GetSSOICAFileSFSignsInAndLaunchesFromTheStore()
        {
            string ica = service.getSSOICAFileSF(StoreFrontFixture.StoreUrl, Alice, "Notepad", null, null, null);
            Assert.Contains("InitialProgram=#Notepad", ica);
            Assert.Contains("Address=xa01.corp.example:1494", ica);
        }

        [Fact]
        public void GetSSOICAFileForExternalAccessSFGoesThroughTheGateway()
        {
            string ica = service.getSSOICAFileForExternalAccessSF(Alice, "Calculator", "localhost", StoreFrontFixture.GatewayPort, null, null, null);
            Assert.Contains("InitialProgram=#Calculator", ica);
            Assert.Contains("SSLProxyHost=localhost:" + StoreFrontFixture.GatewayPort, ica);
        }

        [Fact]
        public void PostCredentialsSignInListsTheUsersResources()
        {
            XenAppLaunchContext context = CitrixHelpers.AuthenticateForHTTPBasic(StoreFrontFixture.StoreUrl, "alice", "Alice!pass1", "CORP");
            // The list is filtered per user: one resource must appear and another must be absent.
            Assert.Contains(CitrixHelpers.GetResourceList(context), app => app.Name == "Office Desktop");
            Assert.DoesNotContain(CitrixHelpers.GetResourceList(context), app => app.Name == "Legacy Reports");
        }

        [Fact]
        public void SignInAndLaunchFailuresBecomeTheBrokersExceptions()
        {
            UserPrincipal wrongPassword = new UserPrincipal { userName = "alice", domain = "CORP", password = "wrong" };
            Assert.Throws<InvalidCredentialsException>(() => service.getSSOICAFileSF(StoreFrontFixture.StoreUrl, wrongPassword, "Notepad", null, null, null));
            Assert.Throws<InvalidCredentialsException>(() => CitrixHelpers.AuthenticateForHTTPBasic(StoreFrontFixture.StoreUrl, "alice", "wrong", "CORP"));
            Assert.Throws<InvalidCredentialsException>(() => service.getSSOICAFileForExternalAccessSF(wrongPassword, "Notepad", "localhost", StoreFrontFixture.GatewayPort, null, null, null));
            Assert.Throws<InvalidResourceException>(() => service.getSSOICAFileSF(StoreFrontFixture.StoreUrl, Alice, "Solitaire", null, null, null));
            // Port 18099 is one the fixture never starts, so nothing answers there.
            Assert.Throws<InvalidStorefrontURLException>(() => service.getSSOICAFileSF("http://127.0.0.1:18099/Citrix/StoreWeb", Alice, "Notepad", null, null, null));
            Assert.Throws<InvalidNetScalerURLException>(() => service.getSSOICAFileForExternalAccessSF(Alice, "Notepad", "localhost", "18099", null, null, null));
        }
    }
}
