namespace Kelpie.Abstractions.Exceptions
{
    /// <summary>
    /// Utilisateur non authentifié (401).
    /// </summary>
    public class UnauthorizedKelpieException(string message) : Exception(message)
    {
    }
}
