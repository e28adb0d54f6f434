/*
 * Exercises launches through the service: plain and gateway ICA files, static-desktop name lookup,
 * and the argument checks made before the farm is asked. Each ICA test checks only the text lines
 * it cares about, so other content of the file can change without breaking them. The last test
 * shows each farm refusal leaving as its own exception type, with the credential failure carrying
 * a fixed message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using HznXenIntegrationBroker.API;
using HznXenIntegrationBroker.ApplicationException;
using HznXenIntegrationBroker.Common;
using Xunit;

namespace HznXenIntegrationBroker.Tests
{
    /// <summary>
    /// Web Interface launches through RestServiceImpl, against the stand-in SDK
    /// over stubs/farm.json.
    /// </summary>
    public class LaunchTests
    {
        private const string Farm = "CorpFarm";
        private const string XmlServer = "ddc01.corp.example";
        /// <summary>
        /// The static-desktop lookup returns this resource name followed by a space and the user's
        /// machine name.
        /// </summary>
        private const string EngineeringDesktop = "Citrix.MPS.Desktop.CorpFarm.Desktop";
        /// <summary>
        /// The ICA file lists the second URL as TicketAuthority2, with /Scripts/CtxSta.dll
        /// appended.
        /// </summary>
        private static readonly List<string> StaServers = new List<string> { "https://sta1.corp.example", "https://sta2.corp.example" };
        private readonly RestServiceImpl service = new RestServiceImpl();

        private static UserPrincipal User(string name, string password)
        {
            // Every test user is in the CORP domain.
            return new UserPrincipal { userName = name, domain = "CORP", password = password };
        }

        private static readonly UserPrincipal Alice = User("alice", "Alice!pass1");
        private static readonly UserPrincipal Bob = User("bob", "Bob!pass2");

        [Fact]
        public void GetSSOICAFileLaunchesOnTheApplicationsServer()
        {
            // With the last four arguments null this is a plain application launch. The ICA file
            // gets a [Notepad] section, the server's address on port 1494 and the program prefixed
            // with '#'.
            string ica = service.getSSOICAFile(Alice, Farm, XmlServer, "80", "Notepad", "HTTP", null, null, null, null);
            Assert.Contains("[Notepad]", ica);
            Assert.Contains("Address=xa01.corp.example:1494", ica);
            Assert.Contains("InitialProgram=#Notepad", ica);
        }

        [Fact]
        public void AStaticDesktopLaunchAsksTheFarmForTheUsersDesktop()
        {
            // SSL_RELAY with relay port 443 and the trailing desktop arguments makes the service
            // ask the farm for bob's machine. Both the initial program and the address then name
            // that machine.
            string ica = service.getSSOICAFile(Bob, Farm, XmlServer, "80", EngineeringDesktop, "SSL_RELAY", "443", XmlServer, "2", "bob@corp.example");
            Assert.Contains("InitialProgram=#" + EngineeringDesktop + " VDI-BOB", ica);
            Assert.Contains("Address=vdi-bob.corp.example:1494", ica);
        }

        [Fact]
        public void GetSSOICAFileForExternalAccessRoutesThroughTheGateway()
        {
            string ica = service.getSSOICAFileForExternalAccess(Alice, Farm, XmlServer, "80", "Paint", "HTTPS", null,
                StaServers, "gw.corp.example", "443", null, null, null);
            // Under the gateway, the address holds a ticket naming STA1 instead of a host, and the
            // client connects through SSLProxyHost.
            Assert.Contains("Address=;40;STA1;", ica);
            Assert.Contains("SSLProxyHost=gw.corp.example:443", ica);
            Assert.Contains("TicketAuthority2=https://sta2.corp.example/Scripts/CtxSta.dll", ica);
            Assert.Contains("CGPAddress=*:2598", ica);
        }

        [Fact]
        public void GetStaticDesktopNameFindsTheUsersDesktopByDisplayName()
        {
            // Alice has no static desktop, which yields an empty string rather than an exception.
            Assert.Equal(EngineeringDesktop + " VDI-BOB", service.GetStaticDesktopName(Bob, Farm, XmlServer, "80", EngineeringDesktop, "HTTP", null));
            Assert.Equal("", service.GetStaticDesktopName(Alice, Farm, XmlServer, "80", EngineeringDesktop, "HTTP", null));
        }

        [Fact]
        public void GetStaticDesktopNameForExternalAccessFindsTheUsersDesktop()
        {
            // The transport is given in lower case here and is still accepted.
            Assert.Equal(EngineeringDesktop + " VDI-BOB", service.GetStaticDesktopNameForExternalAccess(Bob, Farm, XmlServer, "80",
                EngineeringDesktop, "https", null, StaServers, "gw.corp.example", "443"));
        }

        [Fact]
        public void ALaunchContextWithItsSdkPartSerializes()
        {
            // sdkLaunchContext holds the derived WISDKLaunchContext; the cast after reading shows
            // the serializer restores that derived type.
            var context = new LaunchContext { appName = "Notepad", sdkLaunchContext = new WISDKLaunchContext { farmName = Farm, staServerURLs = StaServers } };
            var serializer = new DataContractSerializer(typeof(LaunchContext));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, context);
            // The stream has to be rewound after writing, or ReadObject starts at the end.
            stream.Position = 0;
            Assert.Equal(Farm, ((WISDKLaunchContext)((LaunchContext)serializer.ReadObject(stream)).sdkLaunchContext).farmName);
        }

        [Fact]
        public void BadLaunchArgumentsAreRefusedBeforeTheFarmIsAsked()
        {
            // An unknown transport, a non-numeric relay port, an empty STA list, a null farm name
            // and an empty XML port each throw before any farm call. The port error is a plain
            // Exception identified only by its message.
            Assert.Throws<InvalidXMLServiceTransportException>(() => service.getSSOICAFile(Alice, Farm, XmlServer, "80", "Notepad", "FTP", null, null, null, null));
            Assert.Equal("Invalid SSL relay port number", Assert.Throws<Exception>(() =>
                service.getSSOICAFile(Alice, Farm, XmlServer, "80", "Notepad", "SSL_RELAY", "abc", null, null, null)).Message);
            Assert.Throws<NoSTAServerException>(() => service.getSSOICAFileForExternalAccess(Alice, Farm, XmlServer, "80", "Paint", "HTTP", null,
                new List<string>(), "gw.corp.example", "443", null, null, null));
            Assert.Throws<InvalidXenFarmNameException>(() => service.getSSOICAFileForExternalAccess(Alice, null, XmlServer, "80", "Paint", "HTTP", null,
                StaServers, "gw.corp.example", "443", null, null, null));
            Assert.Throws<InvalidXenFarmServerException>(() => service.getSSOICAFileForExternalAccess(Alice, Farm, XmlServer, "", "Paint", "HTTP", null,
                StaServers, "gw.corp.example", "443", null, null, null));
        }

        [Fact]
        public void FarmRefusalsBecomeTheBrokersExceptions()
        {
            // A rejected password becomes InvalidCredentialsException with the constant message.
            Assert.Equal(Const.INVALID_CREDENTIALS_EXCEPTION_MESSAGE, Assert.Throws<InvalidCredentialsException>(() =>
                service.getSSOICAFile(User("alice", "wrong"), Farm, XmlServer, "80", "Notepad", "HTTP", null, null, null, null)).Message);
            // The remaining refusals cover an unknown application, a disabled one, an unknown XML
            // server, carol's expired password and a desktop that cannot be launched; each keeps
            // its own exception type.
            Assert.Throws<NoSuchResourceException>(() => service.getSSOICAFile(Alice, Farm, XmlServer, "80", "Solitaire", "HTTP", null, null, null, null));
            Assert.Throws<ResourceUnavailableException>(() => service.getSSOICAFile(Alice, Farm, XmlServer, "80", "Legacy Reports", "HTTP", null, null, null, null));
            Assert.Throws<InvalidXenFarmServerException>(() => service.getSSOICAFile(Alice, Farm, "ddc09.corp.example", "80", "Notepad", "HTTP", null, null, null, null));
            Assert.Throws<PasswordExpiredException>(() => service.getSSOICAFile(User("carol", "Carol!pass3"), Farm, XmlServer, "80", "Paint", "HTTP", null, null, null, null));
            Assert.Throws<DesktopUnavailableException>(() => service.getSSOICAFile(Alice, Farm, XmlServer, "80", "Citrix.MPS.Desktop.CorpFarm.Training Desktop", "HTTP", null, null, null, null));
        }
    }
}
