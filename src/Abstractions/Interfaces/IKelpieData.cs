namespace Kelpie.Abstractions.Interfaces
{
    /// <summary>
    /// Donnée gérée par Kelpie.
    /// </summary>
    public interface IKelpieData
    {
    }
}
