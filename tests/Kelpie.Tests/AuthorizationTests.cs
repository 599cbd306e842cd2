/*
 * Checks that a Create on Secret, a type that only allows Read, gets a 403 whose message names the
 * missing attribute, and that the service is never called.
 */
using ErrorHandler.Abstractions;
using Kelpie.AspNet.Extents;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using System.Net;
using System.Net.Http.Json;

namespace Kelpie.Tests
{
    public class AuthorizationTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
    {
        [Fact]
        public async Task OperationThatTheTypeDoesNotAllowIsForbiddenBeforeItsHandler()
        {
            // Adds SecretService to the example app for this client only.
            var client = factory
                .WithWebHostBuilder(builder => builder.ConfigureServices(services => services.RegisterKelpieService<Secret, SecretService>()))
                .CreateClient();

            var response = await client.PutAsJsonAsync("api/Kelpie/Kelpie.Tests/Kelpie.Tests.Secret/Create",
                new { TypeAssemblyName = "Kelpie.Tests", TypeName = "Kelpie.Tests.Secret", Data = new { } });

            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            // The message contains "AllowCreateAttribute" because the authorization service puts
            // the attribute type's Name into the refusal.
            Assert.Contains("AllowCreateAttribute", (await response.Content.ReadFromJsonAsync<ErrorData>())!.Message);
            // A count of 0 shows the refusal happened before SecretService.Create ran.
            Assert.Equal(0, SecretService.Calls);
        }
    }
}
