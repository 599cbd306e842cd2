// Stand-in for the outside package Anum.Ioc, which no registry here serves:
// only what Kelpie.AspNet calls, written from those calls.
using System.Reflection;

namespace Anum.Ioc
{
    /// <summary>
    /// Assemblies parcourues par <see cref="ServiceDiscoverer"/>.
    /// </summary>
    public class ServiceDiscoveryContext
    {
        /// <summary>
        /// Assemblies des contrats sous lesquels les services sont enregistrés.
        /// </summary>
        public List<Assembly> DefinitionsAssemblies { get; } = [];

        /// <summary>
        /// Assemblies où les implémentations sont cherchées.
        /// </summary>
        public List<Assembly> ImplementationsAssemblies { get; } = [];
    }
}
