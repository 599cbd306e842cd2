/*
 * Registers Kelpie with Microsoft dependency injection: the controller and its exception filter,
 * the untyped IKelpieService, and per-data-type CRUD contracts that each map to one implementation
 * type. Every contract registration goes through RegisterService, which maps a ServiceLifetime
 * value to AddSingleton, AddScoped or AddTransient. A separate entry point hands assembly scanning
 * to ServiceDiscoverer for types marked with KelpieServiceAttribute.
 */
using Anum.Ioc;
using Kelpie.Abstractions.Attributes;
using Kelpie.Abstractions.Interfaces;
using Kelpie.Abstractions.Models;
using Kelpie.AspNet.ApiControllers;
using Kelpie.AspNet.Attributes;
using Kelpie.AspNet.Implementations;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Kelpie.AspNet.Extents
{
    public static class ServiceCollectionExtent
    {
        /// <summary>
        /// Enregistre les dépendances Kelpie.
        /// </summary>
        public static IServiceCollection RegisterKelpieController(this IServiceCollection services, ServiceLifetime serviceLifetime = ServiceLifetime.Scoped)
        {
            // The exception filter is always scoped, whatever lifetime is passed, and must be
            // registered because KelpieController resolves it through ServiceFilter. Only the
            // controller, registered under the Controller base type, takes the given lifetime.
            return services
                .AddScoped<KelpieExceptionHandlerAttribute>()
                .RegisterService<Controller, KelpieController>(serviceLifetime);
        }

        /// <summary>
        /// Enregistre les dépendances Kelpie.
        /// </summary>
        public static IServiceCollection RegisterKelpieService(this IServiceCollection services, ServiceLifetime serviceLifetime = ServiceLifetime.Transient)
            => services.RegisterService<IKelpieService, KelpieService>(serviceLifetime);

        /// <summary>
        /// Enregistre les services de CRUD sur un type donné.
        /// </summary>
        public static IServiceCollection RegisterKelpieService<T, TImpl>(this IServiceCollection serviceCollection, ServiceLifetime serviceLifetime = ServiceLifetime.Transient)
            where T : IKelpieData
            where TImpl : class, IKelpieService<T>
        {
            // Each contract is a separate registration of TImpl. With Scoped or Singleton, the
            // contracts do not share an instance: asking for IKelpieCreate<T> and IKelpieRead<T>
            // in one scope yields two TImpl objects.
            serviceCollection.RegisterService<IKelpieCreate<T>, TImpl>(serviceLifetime);
            serviceCollection.RegisterService<IKelpieRead<T>, TImpl>(serviceLifetime);
            serviceCollection.RegisterService<IKelpieUpdate<T>, TImpl>(serviceLifetime);
            serviceCollection.RegisterService<IKelpieDelete<T>, TImpl>(serviceLifetime);

            return serviceCollection;
        }

        /// <summary>
        /// Enregistre les services de CRUD sur un type donné.
        /// </summary>
        public static IServiceCollection RegisterKelpieService<T, TImpl, TFilter>(this IServiceCollection serviceCollection, ServiceLifetime serviceLifetime = ServiceLifetime.Transient)
            where T : IKelpieData
            where TImpl : class, IKelpieService<T, TFilter>
            where TFilter : IKelpieFilter
        {
            // Reuses the four single-type registrations and adds the filtered read and delete
            // contracts, so one call produces six registrations of TImpl.
            serviceCollection.RegisterKelpieService<T, TImpl>(serviceLifetime);
            serviceCollection.RegisterService<IKelpieRead<T, TFilter>, TImpl>(serviceLifetime);
            serviceCollection.RegisterService<IKelpieDelete<T, TFilter>, TImpl>(serviceLifetime);

            return serviceCollection;
        }

        /// <summary>
        /// Enregistre un service comme implémentant un contrat donné.
        /// </summary>
        private static IServiceCollection RegisterService<T, TImpl>(this IServiceCollection serviceCollection, ServiceLifetime serviceLifetime = ServiceLifetime.Transient)
            where T : class
            where TImpl : class, T
        {
            // Any value outside the three defined lifetimes, such as an arbitrary integer cast to
            // ServiceLifetime, throws ArgumentOutOfRangeException before anything is added.
            switch (serviceLifetime)
            {
                case ServiceLifetime.Singleton:
                    serviceCollection.AddSingleton<T, TImpl>();
                    break;

                case ServiceLifetime.Scoped:
                    serviceCollection.AddScoped<T, TImpl>();
                    break;

                case ServiceLifetime.Transient:
                    serviceCollection.AddTransient<T, TImpl>();
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(serviceLifetime), serviceLifetime, null);
            }

            return serviceCollection;
        }

        public static void DiscoverKelpieServices(this ServiceDiscoverer serviceDiscoverer)
        {
            // Definitions are taken from the assembly holding IKelpieService, and implementations
            // from the assembly holding PaginationFilterData. Both are added to the context before
            // the scan, which is given ServiceLifetime.Transient.
            serviceDiscoverer.Context.DefinitionsAssemblies.Add(typeof(IKelpieService).Assembly);
            serviceDiscoverer.Context.ImplementationsAssemblies.Add(typeof(PaginationFilterData).Assembly);

            serviceDiscoverer.DiscoveringServices<KelpieServiceAttribute>(ServiceLifetime.Transient);
        }
    }
}
