/*
 * Checks the service registrations. The generic registration must add NoteService under the six
 * per-operation contracts, in a fixed order and with the given lifetime. Discovery must register
 * classes marked KelpieService from the added assemblies under their Kelpie interfaces, as
 * Transient.
 */
using Anum.Ioc;
using Kelpie.Abstractions.Interfaces;
using Kelpie.AspNet.Extents;
using Microsoft.Extensions.DependencyInjection;

namespace Kelpie.Tests
{
    public class ServiceCollectionExtentTests
    {
        [Fact]
        public void RegisterKelpieServiceRegistersTheSixHandlersWithTheLifetimeGiven()
        {
            // Scoped is passed explicitly so the test can tell it apart from the default lifetime.
            var services = new ServiceCollection().RegisterKelpieService<Note, NoteService, NoteFilter>(ServiceLifetime.Scoped);

            Type[] contracts = [typeof(IKelpieCreate<Note>), typeof(IKelpieRead<Note>), typeof(IKelpieUpdate<Note>), typeof(IKelpieDelete<Note>), typeof(IKelpieRead<Note, NoteFilter>), typeof(IKelpieDelete<Note, NoteFilter>)];
            // Assert.Equal compares sequences, so both the order and the count of six
            // registrations must match.
            Assert.Equal(contracts, services.Select(service => service.ServiceType));
            Assert.All(services, service => Assert.Equal((ServiceLifetime.Scoped, typeof(NoteService)), (service.Lifetime, service.ImplementationType)));
        }

        [Fact]
        public void DiscoverKelpieServicesRegistersTheKelpieServiceClassesOfTheAddedAssemblies()
        {
            var services = new ServiceCollection();
            var discoverer = new ServiceDiscoverer(services);
            // Only the implementations assembly is added; the discovery call has to supply the
            // contract assemblies itself.
            discoverer.Context.ImplementationsAssemblies.Add(typeof(SecretService).Assembly);

            discoverer.DiscoverKelpieServices();

            var descriptor = Assert.Single(services, service => service.ServiceType == typeof(IKelpieService<Secret>));
            // Transient is the lifetime used when none is given.
            Assert.Equal((ServiceLifetime.Transient, typeof(SecretService)), (descriptor.Lifetime, descriptor.ImplementationType));
            // The per-operation contracts are registered too, not only IKelpieService<Secret>.
            Assert.Contains(services, service => service.ServiceType == typeof(IKelpieCreate<Secret>));
        }
    }
}
