using Kelpie.Abstractions.Models;
using System.Security.Claims;

namespace Kelpie.Abstractions.Interfaces
{
    /// <summary>
    /// Service Kelpie : vérifie l'autorisation puis confie l'opération au service du type de donnée.
    /// </summary>
    public interface IKelpieService
    {
        /// <summary>
        /// Enregistre une donnée.
        /// </summary>
        Task<string> Create<T>(T data, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default) where T : IKelpieData;

        /// <summary>
        /// Obtenir une donnée.
        /// </summary>
        Task<T> Read<T>(string id, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default) where T : class, IKelpieData;

        /// <summary>
        /// Obtenir des données selon un filtre.
        /// </summary>
        Task<PaginationContainer<T>> Read<T, TFilter>(TFilter filter, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default) where T : class, IKelpieData where TFilter : IKelpieFilter;

        /// <summary>
        /// Met à jour une donnée.
        /// </summary>
        Task Update<T>(T data, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default) where T : IKelpieData;

        /// <summary>
        /// Supprime une donnée.
        /// </summary>
        Task Delete<T>(string id, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default) where T : IKelpieData;

        /// <summary>
        /// Supprime les données suivant un filtre.
        /// </summary>
        Task Delete<T, TFilter>(TFilter filter, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default) where T : IKelpieData where TFilter : IKelpieFilter;
    }
}
