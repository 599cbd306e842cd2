using Kelpie.Abstractions.Interfaces;
using Kelpie.Abstractions.Models;
using Kelpie.AspNet.Attributes;
using Kelpie.AspNet.Dto;
using Kelpie.AspNet.Extents;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Kelpie.AspNet.ApiControllers
{
    /// <summary>
    /// Every action receives the data type twice, in the route and in the body. The body names are
    /// the ones used to load the type; the route only has to match them through IsTypeValid.
    /// </summary>
    [ApiController]
    [ServiceFilter(typeof(KelpieExceptionHandlerAttribute))]
    [Route("api/[controller]/{assemblyName}/{typeName}")]
    public class KelpieController(IKelpieService kelpieService) : Controller
    {
        private readonly IKelpieService m_KelpieService = kelpieService;

        /// <summary>
        /// Enregistre une donnée.
        /// </summary>
        /// <param name="assemblyName"><see cref="KelpieBody.TypeAssemblyName"/></param>
        /// <param name="typeName"><see cref="KelpieBody.TypeName"/></param>
        /// <param name="body">Corps de requète.</param>
        /// <returns>Retourne l'Id de la donnée enregistrée.</returns>
        [HttpPut("Create"), Authorize, AllowAnonymous]
        public async Task<IActionResult> Create(string assemblyName, string typeName, [FromBody] KelpieDataServerBody body)
        {
            // A mismatch between route and body answers 400 before any type is loaded or the
            // service is called.
            if (!IsTypeValid(assemblyName, typeName, body))
                return BadRequest();

            // RequestAborted lets the service stop its work when the client disconnects.
            var dataId = await m_KelpieService.Create(body, User, HttpContext.RequestAborted);
            return Ok(dataId);
        }

        /// <summary>
        /// Obtenir une donnée.
        /// </summary>
        /// <param name="assemblyName"><see cref="KelpieBody.TypeAssemblyName"/></param>
        /// <param name="typeName"><see cref="KelpieBody.TypeName"/></param>
        /// <param name="id">Id de la donnée.</param>
        /// <param name="body">Corps de requète.</param>
        /// <returns>Retourne la donnée.</returns>
        [HttpPost("Read/{id}"), Authorize, AllowAnonymous]
        public async Task<IActionResult> Read(string assemblyName, string typeName, string id, [FromBody] KelpieBody body)
        {
            // Reading is a POST so that the type names can be sent in the body.
            if (!IsTypeValid(assemblyName, typeName, body))
                return BadRequest();

            var data = await m_KelpieService.Read(body, id, User, HttpContext.RequestAborted);
            return Json(data);
        }

        /// <summary>
        /// Obtenir des données selon un filtre.
        /// </summary>
        /// <param name="assemblyName"><see cref="KelpieBody.TypeAssemblyName"/></param>
        /// <param name="typeName"><see cref="KelpieBody.TypeName"/></param>
        /// <param name="body">Corps de requète.</param>
        /// <returns>Retourne les données.</returns>
        [HttpPost("Read"), Authorize, AllowAnonymous]
        public async Task<IActionResult> Read(string assemblyName, string typeName, [FromBody] KelpieFilterServerBody body)
        {
            if (!IsTypeValid(assemblyName, typeName, body))
                return BadRequest();

            var data = await m_KelpieService.Read(body, User, HttpContext.RequestAborted);
            // data is declared as object, so Json writes its runtime type: a PaginationContainer
            // of the requested type for this filtered read.
            return Json(data);
        }

        /// <summary>
        /// Met à jour une donnée.
        /// </summary>
        /// <param name="assemblyName"><see cref="KelpieBody.TypeAssemblyName"/></param>
        /// <param name="typeName"><see cref="KelpieBody.TypeName"/></param>
        /// <param name="body">Corps de requète.</param>
        [HttpPatch("Update"), Authorize, AllowAnonymous]
        public async Task<IActionResult> Update(string assemblyName, string typeName, [FromBody] KelpieDataServerBody body)
        {
            if (!IsTypeValid(assemblyName, typeName, body))
                return BadRequest();

            await m_KelpieService.Update(body, User, HttpContext.RequestAborted);
            return Ok();
        }

        /// <summary>
        /// Supprime une donnée.
        /// </summary>
        /// <param name="assemblyName"><see cref="KelpieBody.TypeAssemblyName"/></param>
        /// <param name="typeName"><see cref="KelpieBody.TypeName"/></param>
        /// <param name="id">Id de la donnée.</param>
        /// <param name="body">Corps de requète.</param>
        [HttpDelete("Delete/{id}"), Authorize, AllowAnonymous]
        public async Task<IActionResult> Delete(string assemblyName, string typeName, string id, [FromBody] KelpieBody body)
        {
            if (!IsTypeValid(assemblyName, typeName, body))
                return BadRequest();

            // Delete also takes a body, so clients must send the type names with the DELETE
            // request.
            await m_KelpieService.Delete(body, id, User, HttpContext.RequestAborted);
            return Ok();
        }

        /// <summary>
        /// Supprime les données suivant un filtre.
        /// </summary>
        /// <param name="assemblyName"><see cref="KelpieBody.TypeAssemblyName"/></param>
        /// <param name="typeName"><see cref="KelpieBody.TypeName"/></param>
        /// <param name="body">Corps de requète.</param>
        [HttpDelete("Delete"), Authorize, AllowAnonymous]
        public async Task<IActionResult> Delete(string assemblyName, string typeName, [FromBody] KelpieFilterServerBody body)
        {
            if (!IsTypeValid(assemblyName, typeName, body))
                return BadRequest();

            await m_KelpieService.Delete(body, User, HttpContext.RequestAborted);
            return Ok();
        }

        /// <summary>
        /// Contains is a substring test on both names. For example, route values Foo and Bar accept
        /// a body naming assembly Foo.Data and type My.Bar.
        /// </summary>
        private static bool IsTypeValid(string assemblyName, string typeName, KelpieBody body)
            => body.TypeAssemblyName.Contains(assemblyName) && body.TypeName.Contains(typeName);
    }
}
