/*
 * Bridges the controller's untyped request bodies to IKelpieService's generic operations by
 * loading the data and filter types at run time from the assembly and type names in each body.
 * Each internal entry point resolves the type, builds a closed generic MethodInfo by reflection
 * and invokes it. Create, Update and the filtered Read and Delete go through a private generic
 * overload here, which deserializes a JsonObject with System.Text.Json before calling the typed
 * service. Read and Delete by id call the service's own generic method directly. Async results are
 * read through the task's Result property, because the closed task type is only known at run time.
 */
using Kelpie.Abstractions.Interfaces;
using Kelpie.Abstractions.Models;
using Kelpie.AspNet.Dto;
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Kelpie.AspNet.Extents
{
    public static class KelpieExtent
    {
        #region Helper

        /// <summary>
        /// Obtient le type depuis un nom de type et un assembly.
        /// </summary>
        private static Type GetTypeFromString(string assemblyName, string typeString)
        {
            // Récupère le type de la donnée depuis l'assembly et le nom de la donnée.
            var type = Assembly.Load(assemblyName)?.GetType(typeString);

            // Si le type est introuvable.
            if (type == null)
                // Renvoyer une erreur.
                throw new TypeInitializationException(typeString, null);

            // Sinon retourner le type trouvé.
            return type;
        }

        /// <summary>
        /// Obtenir <see cref="MethodInfo"/> d'une méthode restreinte aux membre static des méthodes
        /// </summary>
        /// <param name="type">Type d'extension</param>
        /// <param name="methodId">Id de la méthode</param>
        /// <param name="types">Type des paramètres</param>
        private static MethodInfo GetGenericMethodInfo(Type type, string methodId, Type[]? types = null, BindingFlags bindingFlags = (BindingFlags.Static | BindingFlags.NonPublic))
        {
            // A null types array becomes an empty one, which makes GetMethod look for a
            // parameterless overload.
            if (types == null)
                types = [];

            // Only KelpieExtent's own methods are searched, static non-public by default. Because
            // an extension method is a plain static method, the types array must list the
            // IKelpieService receiver first. The match is closed over exactly one type argument,
            // so two-parameter generics are built elsewhere.
            return typeof(KelpieExtent).GetMethod(methodId, bindingFlags, null, types, null).MakeGenericMethod(type);
        }
        /// <summary>
        /// Obtenir le résultat d'un appel asynchrone à une méthode.
        /// </summary>
        /// <param name="task">Tache du résultat.</param>
        /// <returns>Résultat de l'appel asynchrone.</returns>
        private static object? GetResultValue(this Task task)
            => task.GetType().GetProperty("Result")?.GetValue(task);

        #endregion

        #region Service

        #region Create

        /// <summary>
        /// The JsonObject parameter type selects the private Create&lt;T&gt;, since the internal
        /// overload takes KelpieDataServerBody. For example, a body naming type X runs
        /// Create&lt;X&gt;, which turns Data into X. Create&lt;T&gt; is not async, so a
        /// deserialization failure is thrown during Invoke and arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        internal static Task<string> Create(this IKelpieService kelpieService, KelpieDataServerBody body, ClaimsPrincipal claimsPrincipal, CancellationToken cancellationToken)
            => (Task<string>)GetGenericMethodInfo(GetTypeFromString(body.TypeAssemblyName, body.TypeName), nameof(Create), [typeof(IKelpieService), typeof(JsonObject), typeof(ClaimsPrincipal), typeof(CancellationToken)])
                .Invoke(null, [kelpieService, body.Data, claimsPrincipal, cancellationToken])!;

        private static Task<string> Create<T>(this IKelpieService kelpieService, JsonObject dataSerialized, ClaimsPrincipal claimsPrincipal, CancellationToken cancellationToken)
            where T : IKelpieData
        {
            // A null deserialization result becomes a SerializationException naming the expected
            // type.
            var data = JsonSerializer.Deserialize<T>(dataSerialized)
                ?? throw new SerializationException("Les données ne sont pas conformes au type " + typeof(T).FullName + ".");

            return kelpieService.Create(data, claimsPrincipal, cancellationToken);
        }

        #endregion

        #region Read

        /// <summary>
        /// No body needs deserializing here. The service's public generic Read(string,
        /// ClaimsPrincipal, CancellationToken) is closed over the data type and invoked on the
        /// instance, and the id is passed unchanged.
        /// </summary>
        internal static async Task<object> Read(this IKelpieService kelpieService, KelpieBody body, string dataId, ClaimsPrincipal claimsPrincipal, CancellationToken cancellationToken)
        {

            var dataType = GetTypeFromString(body.TypeAssemblyName, body.TypeName);

            var methodService = typeof(IKelpieService)
                .GetMethod(nameof(IKelpieService.Read), BindingFlags.Instance | BindingFlags.Public, null, [typeof(string), typeof(ClaimsPrincipal), typeof(CancellationToken)], null)!
                .MakeGenericMethod(dataType);

            // If Invoke returns anything other than a Task, a completed non-generic Task stands
            // in. It has no Result property, so the method then yields null.
            var serviceAsync = methodService.Invoke(kelpieService, [dataId, claimsPrincipal, cancellationToken]) as Task ?? Task.CompletedTask;
            // Awaiting the non-generic Task waits for completion and rethrows a faulted service
            // call; the value is read only after that.
            await serviceAsync;

            return serviceAsync.GetResultValue();
        }

        internal static async Task<object> Read(this IKelpieService kelpieService, KelpieFilterServerBody body, ClaimsPrincipal claimsPrincipal, CancellationToken cancellationToken)
        {
            // The data and filter types each come from their own assembly and type name in the
            // body. They are loaded separately because GetGenericMethodInfo supplies only one type
            // argument.
            var dataType = GetTypeFromString(body.TypeAssemblyName, body.TypeName);
            var filterType = GetTypeFromString(body.FilterAssemblyName, body.FilterTypeName);

            var methodService = typeof(KelpieExtent)
                .GetMethod(nameof(Read), BindingFlags.Static | BindingFlags.NonPublic, null, [typeof(IKelpieService), typeof(JsonObject), typeof(ClaimsPrincipal), typeof(CancellationToken)], null)!
                .MakeGenericMethod(dataType, filterType);

            var serviceAsync = methodService.Invoke(null, [kelpieService, body.Filter, claimsPrincipal, cancellationToken]) as Task ?? Task.CompletedTask;
            await serviceAsync;

            return serviceAsync.GetResultValue();
        }

        private static Task<PaginationContainer<T>> Read<T, TFilter>(this IKelpieService kelpieService, JsonObject filterSerialized, ClaimsPrincipal claimsPrincipal, CancellationToken cancellationToken)
            where T : class, IKelpieData
            where TFilter : IKelpieFilter
        {

            // The filter is rebuilt from JSON as TFilter before the paged typed read. The caller
            // receives the resulting PaginationContainer<T> as object.
            var filter = JsonSerializer.Deserialize<TFilter>(filterSerialized)
                ?? throw new SerializationException("Les données ne sont pas conformes au type " + typeof(TFilter).FullName + ".");

            return kelpieService.Read<T, TFilter>(filter, claimsPrincipal, cancellationToken);
        }

        #endregion

        #region Update

        /// <summary>
        /// Takes the same reflection path as Create, but the result is cast to a plain Task.
        /// Update&lt;T&gt; is async, so a deserialization failure is stored in the returned task
        /// and surfaces when the controller awaits it.
        /// </summary>
        internal static Task Update(this IKelpieService kelpieService, KelpieDataServerBody body, ClaimsPrincipal claimsPrincipal, CancellationToken cancellationToken)
            => (Task)GetGenericMethodInfo(GetTypeFromString(body.TypeAssemblyName, body.TypeName), nameof(Update), [typeof(IKelpieService), typeof(JsonObject), typeof(ClaimsPrincipal), typeof(CancellationToken)])
                                .Invoke(null, [kelpieService, body.Data, claimsPrincipal, cancellationToken])!;

        private static async Task Update<T>(this IKelpieService kelpieService, JsonObject dataSerialized, ClaimsPrincipal claimsPrincipal, CancellationToken cancellationToken)
            where T : IKelpieData
        {
            var data = JsonSerializer.Deserialize<T>(dataSerialized)
                ?? throw new SerializationException("Les données ne sont pas conformes au type " + typeof(T).FullName + ".");

            await kelpieService.Update(data, claimsPrincipal, cancellationToken);
        }

        #endregion

        #region Delete

        /// <summary>
        /// Mirrors Read by id. The service's public generic Delete is closed over the data type and
        /// invoked on the instance, and its task is returned without awaiting here.
        /// </summary>
        internal static Task Delete(this IKelpieService kelpieService, KelpieBody body, string dataId, ClaimsPrincipal claimsPrincipal, CancellationToken cancellationToken)
        {
            var type = GetTypeFromString(body.TypeAssemblyName, body.TypeName);

            var method = typeof(IKelpieService)
                .GetMethod(nameof(IKelpieService.Delete), BindingFlags.Instance | BindingFlags.Public, null, [typeof(string), typeof(ClaimsPrincipal), typeof(CancellationToken)], null)!
                .MakeGenericMethod(type);

            return (Task)method.Invoke(kelpieService, [dataId, claimsPrincipal, cancellationToken])!;
        }

        /// <summary>
        /// Mirrors the filtered Read by closing the private Delete&lt;T, TFilter&gt; over data type
        /// then filter type. There is no result to unwrap, so the task is returned directly.
        /// </summary>
        internal static Task Delete(this IKelpieService kelpieService, KelpieFilterServerBody body, ClaimsPrincipal claimsPrincipal, CancellationToken cancellationToken)
        {
            var dataType = GetTypeFromString(body.TypeAssemblyName, body.TypeName);
            var filterType = GetTypeFromString(body.FilterAssemblyName, body.FilterTypeName);

            var methodService = typeof(KelpieExtent)
                .GetMethod(nameof(Delete), BindingFlags.Static | BindingFlags.NonPublic, null, [typeof(IKelpieService), typeof(JsonObject), typeof(ClaimsPrincipal), typeof(CancellationToken)], null)!
                .MakeGenericMethod(dataType, filterType);

            return (Task)methodService.Invoke(null, [kelpieService, body.Filter, claimsPrincipal, cancellationToken])!;
        }

        private static Task Delete<T, TFilter>(this IKelpieService kelpieService, JsonObject filterSerialized, ClaimsPrincipal claimsPrincipal, CancellationToken cancellationToken)
            where T : IKelpieData
            where TFilter : IKelpieFilter
        {
            // This method is not async, so a null filter raises the SerializationException during
            // Invoke rather than inside the returned task.
            var filter = JsonSerializer.Deserialize<TFilter>(filterSerialized)
                ?? throw new SerializationException("Les données ne sont pas conformes au type " + typeof(TFilter).FullName + ".");

            return kelpieService.Delete<T, TFilter>(filter, claimsPrincipal, cancellationToken);
        }

        #endregion

        #endregion
    }
}
