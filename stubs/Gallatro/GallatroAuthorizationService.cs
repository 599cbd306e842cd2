// Stand-in for the outside package Gallatro.Authorization, which no registry here serves: a plain
// check of the data type's Allow attributes, with no roles and no policies.
using Kelpie.Abstractions.Exceptions;
using Kelpie.Abstractions.Interfaces;
using System.Reflection;
using System.Security.Claims;

namespace Gallatro.Authorization.Services
{
    /// <summary>
    /// Autorise une opération quand le type de donnée porte l'attribut qui l'autorise.
    /// </summary>
    public class GallatroAuthorizationService : IGallatroAuthorizationService
    {
        /// <inheritdoc />
        public Task<AuthorizeResult> Authorize<T, TAllow>(ClaimsPrincipal? claimsPrincipal) where T : IKelpieData where TAllow : Attribute, IAllowAttribute
            => Task.FromResult(typeof(T).GetCustomAttribute<TAllow>() != null
                ? new AuthorizeResult(true)
                : new AuthorizeResult(false, () => new ForbiddenKelpieException($"L'opération {typeof(TAllow).Name} n'est pas autorisée sur {typeof(T).FullName}.")));
    }
}
