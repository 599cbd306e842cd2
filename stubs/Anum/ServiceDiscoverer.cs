// Stand-in for the outside package Anum.Ioc, which no registry here serves:
// only what Kelpie.AspNet calls, written from those calls.
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;

namespace Anum.Ioc
{
    /// <summary>
    /// Enregistre les services trouvés dans des assemblies.
    /// </summary>
    public class ServiceDiscoverer(IServiceCollection services)
    {
        /// <summary>
        /// Assemblies parcourues.
        /// </summary>
        public ServiceDiscoveryContext Context { get; } = new();

        /// <summary>
        /// Enregistre chaque classe concrète des ImplementationsAssemblies qui porte <typeparamref name="TAttribute"/>,
        /// sous chacune de ses interfaces définies dans les DefinitionsAssemblies.
        /// </summary>
        public void DiscoveringServices<TAttribute>(ServiceLifetime lifetime) where TAttribute : Attribute
        {
            var implementations = Context.ImplementationsAssemblies.Distinct()
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => type.IsClass && !type.IsAbstract && type.GetCustomAttribute<TAttribute>() != null);

            foreach (var implementation in implementations)
                foreach (var contract in implementation.GetInterfaces())
                    if (Context.DefinitionsAssemblies.Contains((contract.IsGenericType ? contract.GetGenericTypeDefinition() : contract).Assembly))
                        services.Add(new ServiceDescriptor(contract, implementation, lifetime));
        }
    }
}
