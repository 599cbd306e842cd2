using Kelpie.Abstractions.Interfaces;

namespace Kelpie.Abstractions.Models
{
    /// <summary>
    /// Filtre qui porte la page demandée ; base des filtres de données.
    /// </summary>
    public class PaginationFilterData : IKelpieFilter
    {
        /// <summary>
        /// Index de la page, à partir de 0.
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// Nombre de données par page.
        /// </summary>
        public int PageSize { get; set; }
    }
}
