// Stand-in for the outside package Gallatro.Authorization, which no registry here serves:
// only what Kelpie.AspNet calls, written from those calls.
using Kelpie.Abstractions.Interfaces;
using System.Security.Claims;

namespace Gallatro.Authorization.Services
{
    /// <summary>
    /// Vérifie qu'une opération est autorisée sur un type de donnée.
    /// </summary>
    public interface IGallatroAuthorizationService
    {
        /// <summary>
        /// Autorise ou refuse l'opération <typeparamref name="TAllow"/> sur <typeparamref name="T"/>.
        /// </summary>
        Task<AuthorizeResult> Authorize<T, TAllow>(ClaimsPrincipal? claimsPrincipal) where T : IKelpieData where TAllow : Attribute, IAllowAttribute;
    }
}
