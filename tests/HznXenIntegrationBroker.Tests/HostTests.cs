/*
 * Starts the real WCF host once for all tests in the class, on a fixed loopback address. The tests
 * then call it over HTTP, so the request reaches the service the same way a client's would. The
 * tests check the health endpoint, a launch whose credentials come in a JSON body and whose other
 * arguments come in the query string, and how thrown exceptions turn into responses. xUnit creates
 * HostFixture before the first test and disposes it after the last, so every test shares one open
 * host and one HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using HznXenIntegrationBroker.API;
using HznXenIntegrationBroker.ApplicationException;
using Xunit;

namespace HznXenIntegrationBroker.Tests
{
    /// <summary>
    /// The service as its host builds it: ExceptionFactory makes the host from the app config
    /// (the site's Web.config) and adds WebHttpBehaviorEx to its endpoint.
    /// </summary>
    public class HostFixture : IDisposable
    {
        /// <summary>
        /// Every request URL is built from this address, which is also the host's base address.
        /// </summary>
        public readonly string BaseUrl = "http://127.0.0.1:18080/RestService.svc";
        public readonly HttpClient Client = new HttpClient();
        private readonly ServiceHostBase host;

        public HostFixture()
        {
            // The service type's full name is passed as the constructor string; the host has to be
            // opened before any request can be answered.
            host = new ExceptionFactory().CreateServiceHost(typeof(RestServiceImpl).FullName, new[] { new Uri(BaseUrl) });
            host.Open();
        }

        public void Dispose()
        {
            // Closing the host frees the port before the HttpClient is disposed.
            host.Close();
            Client.Dispose();
        }
    }

    public class HostTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture fixture;

        public HostTests(HostFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public async Task CheckHealthAnswersAllOk()
        {
            HttpResponseMessage response = await fixture.Client.GetAsync(fixture.BaseUrl + "/CheckHealth");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The health reply is a JSON-encoded string, so the body includes the quotes.
            Assert.Equal("\"All OK\"", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ALaunchTakesTheUserFromTheBodyAndLeavesAbsentArgumentsNull()
        {
            // Only the credentials travel in the body; the launch arguments left out of the query
            // string reach the service as null.
            var body = new StringContent("{\"userName\":\"alice\",\"domain\":\"CORP\",\"password\":\"Alice!pass1\"}", System.Text.Encoding.UTF8, "application/json");
            HttpResponseMessage response = await fixture.Client.PostAsync(fixture.BaseUrl +
                "/getSSOICAFile?farmName=CorpFarm&serverName=ddc01.corp.example&serverPort=80&appName=Notepad&xmlServiceTransport=HTTP", body);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The ICA file comes back as a JSON string, so it is decoded before its content is
            // searched.
            string ica = new JavaScriptSerializer().Deserialize<string>(await response.Content.ReadAsStringAsync());
            Assert.Contains("InitialProgram=#Notepad", ica);
        }

        [Theory]
        [InlineData("computerName=evil.example", "ForbiddenHostNameException", "Hostname not available in the white listed hosts")]
        [InlineData("computerName=ddc01.corp.example&xenAppVersion=Version9", "InvalidServerVersionException", "Invalid Server version specified")]
        public async Task AnExceptionBecomesA400WithItsJsonMessage(string query, string exceptionType, string message)
        {
            // The two cases: a host missing from the white-list, and a version string that names
            // no known version.
            HttpResponseMessage response = await fixture.Client.GetAsync(fixture.BaseUrl + "/GetXenAppFromFarm?" + query);
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
            var error = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
            // ExceptionType holds the exception's full type name, and Message holds its message.
            Assert.Equal("HznXenIntegrationBroker.ApplicationException." + exceptionType, error["ExceptionType"]);
            Assert.Equal(message, error["Message"]);
            // The error body must not carry a stack trace.
            Assert.False(error.ContainsKey("StackTrace"));
        }
    }
}
