using Kelpie.Abstractions.Models;
using System.Security.Claims;

namespace Kelpie.Abstractions.Interfaces
{
    /// <summary>
    /// Service de lecture des données selon un filtre.
    /// </summary>
    public interface IKelpieRead<T, TFilter> where T : IKelpieData where TFilter : IKelpieFilter
    {
        /// <summary>
        /// Obtenir la page des données qui répondent au filtre.
        /// </summary>
        Task<PaginationContainer<T>> Read(TFilter filter, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default);
    }
}
