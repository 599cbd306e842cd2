using Kelpie.Abstractions.Models;
using System.Text.Json.Nodes;

namespace Kelpie.AspNet.Dto
{
    /// <summary>
    /// Corps de requète Server pour les données.
    /// </summary>
    public class KelpieFilterServerBody : KelpieFilterBody
    {
        /// <summary>
        /// Filtre.
        /// </summary>
        public JsonObject Filter { get; set; }
    }
}
