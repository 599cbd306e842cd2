using Kelpie.Abstractions.Models;
using System.Text.Json.Nodes;

namespace Kelpie.AspNet.Dto
{
    /// <summary>
    /// Corps de requète Server pour les données.
    /// </summary>
    public class KelpieDataServerBody : KelpieBody
    {
        /// <summary>
        /// Donnée.
        /// </summary>
        public JsonObject Data { get; set; }
    }
}
