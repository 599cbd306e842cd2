namespace Kelpie.Abstractions.Models
{
    /// <summary>
    /// Corps de requète : le type de la donnée.
    /// </summary>
    public class KelpieBody
    {
        /// <summary>
        /// Nom de l'assembly du type de la donnée.
        /// </summary>
        public string TypeAssemblyName { get; set; }

        /// <summary>
        /// Nom complet du type de la donnée.
        /// </summary>
        public string TypeName { get; set; }
    }
}
