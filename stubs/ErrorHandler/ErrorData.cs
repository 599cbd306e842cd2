// Stand-in for the outside package ErrorHandler.Abstractions, which no registry here serves:
// only what Kelpie.AspNet calls, written from those calls.
namespace ErrorHandler.Abstractions
{
    /// <summary>
    /// Corps de réponse d'une erreur.
    /// </summary>
    /// <param name="Message">Message de l'erreur.</param>
    /// <param name="IsError">Indique une erreur.</param>
    public record ErrorData(string Message, bool IsError);
}
