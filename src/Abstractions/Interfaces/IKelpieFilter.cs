namespace Kelpie.Abstractions.Interfaces
{
    /// <summary>
    /// Filtre de recherche des données Kelpie.
    /// </summary>
    public interface IKelpieFilter
    {
    }
}
