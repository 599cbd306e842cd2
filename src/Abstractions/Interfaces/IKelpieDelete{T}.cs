using System.Security.Claims;

namespace Kelpie.Abstractions.Interfaces
{
    /// <summary>
    /// Service de suppression d'une donnée par son Id.
    /// </summary>
    public interface IKelpieDelete<T> where T : IKelpieData
    {
        /// <summary>
        /// Supprime une donnée.
        /// </summary>
        Task Delete(string id, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default);
    }
}
