namespace Kelpie.Abstractions.Exceptions
{
    /// <summary>
    /// Requète invalide (400).
    /// </summary>
    public class BadRequestKelpieException(string message) : Exception(message)
    {
    }
}
