namespace Kelpie.Abstractions.Models
{
    /// <summary>
    /// Page de données retournée par une lecture selon un filtre.
    /// </summary>
    public class PaginationContainer<T>
    {
        /// <summary>
        /// Données de la page.
        /// </summary>
        public List<T> Items { get; set; } = [];

        /// <summary>
        /// Nombre de données qui répondent au filtre, toutes pages confondues.
        /// </summary>
        public int TotalCount { get; set; }
    }
}
