using System.Security.Claims;

namespace Kelpie.Abstractions.Interfaces
{
    /// <summary>
    /// Service de création d'une donnée.
    /// </summary>
    public interface IKelpieCreate<T> where T : IKelpieData
    {
        /// <summary>
        /// Enregistre une donnée.
        /// </summary>
        /// <returns>Retourne l'Id de la donnée enregistrée.</returns>
        Task<string> Create(T data, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default);
    }
}
