/*
 * Defines a data type that allows only Read, and a service that counts every call to Create,
 * Update and Delete. The authorization tests use the counter to prove that a refused operation
 * never reached the service.
 */
using Kelpie.Abstractions.Attributes;
using Kelpie.Abstractions.Interfaces;
using System.Security.Claims;

namespace Kelpie.Tests
{
    /// <summary>
    /// Donnée de test qui n'autorise que la lecture.
    /// </summary>
    [AllowRead]
    public class Secret : IKelpieData
    {
    }

    /// <summary>
    /// Service de test qui note chaque appel.
    /// </summary>
    [KelpieService]
    public class SecretService : IKelpieService<Secret>
    {
        /// <summary>
        /// Static, so the count covers every instance the container creates.
        /// </summary>
        public static int Calls;

        /// <summary>
        /// Pre-increments, so the first call returns "1"; Create passes this back as the id.
        /// </summary>
        private static Task<string> Count()
            => Task.FromResult((++Calls).ToString());

        public Task<string> Create(Secret data, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default)
            => Count();

        /// <summary>
        /// Read is the allowed operation and is not counted, so it leaves Calls unchanged.
        /// </summary>
        public Task<Secret> Read(string id, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default)
            => Task.FromResult(new Secret());

        public Task Update(Secret data, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default)
            => Count();

        public Task Delete(string id, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default)
            => Count();
    }
}
