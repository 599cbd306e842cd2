namespace Kelpie.Abstractions.Exceptions
{
    /// <summary>
    /// Opération interdite (403).
    /// </summary>
    public class ForbiddenKelpieException(string message) : Exception(message)
    {
    }
}
