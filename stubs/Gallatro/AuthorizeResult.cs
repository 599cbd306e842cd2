// Stand-in for the outside package Gallatro.Authorization, which no registry here serves:
// only what Kelpie.AspNet calls, written from those calls.
namespace Gallatro.Authorization.Services
{
    /// <summary>
    /// Résultat d'une autorisation.
    /// </summary>
    /// <param name="Success">Indique si l'opération est autorisée.</param>
    /// <param name="GetException">Construit l'exception d'un refus.</param>
    public record AuthorizeResult(bool Success, Func<Exception>? GetException = null);
}
