using System.Security.Claims;

namespace Kelpie.Abstractions.Interfaces
{
    /// <summary>
    /// Service de suppression des données selon un filtre.
    /// </summary>
    public interface IKelpieDelete<T, TFilter> where T : IKelpieData where TFilter : IKelpieFilter
    {
        /// <summary>
        /// Supprime les données qui répondent au filtre.
        /// </summary>
        Task Delete(TFilter filter, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default);
    }
}
