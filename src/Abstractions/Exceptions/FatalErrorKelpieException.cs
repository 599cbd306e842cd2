namespace Kelpie.Abstractions.Exceptions
{
    /// <summary>
    /// Erreur fatale (500).
    /// </summary>
    public class FatalErrorKelpieException(string message) : Exception(message)
    {
    }
}
