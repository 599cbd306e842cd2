using System.Security.Claims;

namespace Kelpie.Abstractions.Interfaces
{
    /// <summary>
    /// Service de mise à jour d'une donnée.
    /// </summary>
    public interface IKelpieUpdate<T> where T : IKelpieData
    {
        /// <summary>
        /// Met à jour une donnée.
        /// </summary>
        Task Update(T data, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default);
    }
}
