namespace Kelpie.Abstractions.Models
{
    /// <summary>
    /// Corps de requète : le type de la donnée et celui du filtre.
    /// </summary>
    public class KelpieFilterBody : KelpieBody
    {
        /// <summary>
        /// Nom de l'assembly du type du filtre.
        /// </summary>
        public string FilterAssemblyName { get; set; }

        /// <summary>
        /// Nom complet du type du filtre.
        /// </summary>
        public string FilterTypeName { get; set; }
    }
}
