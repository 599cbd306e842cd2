using System.Security.Claims;

namespace Kelpie.Abstractions.Interfaces
{
    /// <summary>
    /// Service de lecture d'une donnée par son Id.
    /// </summary>
    public interface IKelpieRead<T> where T : IKelpieData
    {
        /// <summary>
        /// Obtenir une donnée.
        /// </summary>
        Task<T> Read(string id, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default);
    }
}
