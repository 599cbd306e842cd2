using Gallatro.Authorization.Services;
using Kelpie.Abstractions.Attributes;
using Kelpie.Abstractions.Exceptions;
using Kelpie.Abstractions.Interfaces;
using Kelpie.Abstractions.Models;
using Microsoft.Extensions.DependencyInjection;
using System.Security.Claims;

namespace Kelpie.AspNet.Implementations
{
    /// <summary>
    /// Provides a service for performing CRUD (Create, Read, Update, Delete) operations on Kelpie data entities, with
    /// support for authorization and dependency injection.
    /// </summary>
    /// <remarks>KelpieService is typically used as the primary data access layer within an ASP.NET Core
    /// application that utilizes the Kelpie data abstraction pattern. It ensures that all data operations are performed
    /// only after verifying the necessary permissions via Gallatro authorization rules. This service is flexible and
    /// supports both entity-based and filter-based queries and modifications. All operations are asynchronous and accept
    /// a cancellation token for cooperative cancellation. This service is suitable for scenarios where fine-grained
    /// authorization and testability are important.</remarks>
    /// <param name="serviceProvider">The service provider used to resolve dependencies required for data operations. This must not be null.</param>
    /// <param name="gallatroAuthorizationService">The authorization service used to verify user permissions before performing any operation. This must not be
    /// null.</param>
    public class KelpieService(IServiceProvider serviceProvider, IGallatroAuthorizationService gallatroAuthorizationService) : IKelpieService
    {
        /// <summary>
        /// Asynchronously creates a new entity of type T using the specified data and optional authorization context.
        /// </summary>
        /// <typeparam name="T">The type of entity to create. Must implement IKelpieData.</typeparam>
        /// <param name="data">The data used to initialize the new entity. Cannot be null.</param>
        /// <param name="claimsPrincipal">The claims principal representing the current user or context. May be null if no user context is available.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the unique identifier of the
        /// newly created entity.</returns>
        public virtual async Task<string> Create<T>(T data, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default) where T : IKelpieData
        {
            await Authorize<T, AllowCreateAttribute>(claimsPrincipal);
            // Each call gets its own async scope, so scoped handlers and their dependencies live
            // only for this operation. The scope is disposed asynchronously after the handler's
            // task completes, which is why the handler is awaited inside the method rather than
            // having its task returned.
            await using var scope = serviceProvider.CreateAsyncScope();
            // A handler registered for this operation alone takes precedence over a full
            // IKelpieService<T>, so a type can override one operation without replacing the
            // others. With neither registered, NotSupportedException is thrown after authorization
            // has already passed.
            var service = scope.ServiceProvider
                .GetService<IKelpieCreate<T>>()
                ?? scope.ServiceProvider
                .GetService<IKelpieService<T>>()
                ?? throw new NotSupportedException($"L'implémentation de {typeof(IKelpieCreate<T>).FullName} n'a pas été trouvée.");

            // The principal is forwarded to the handler as well, so the handler can apply its own
            // per-record checks beyond the type-level one done here.
            return await service.Create(data, claimsPrincipal, cancellationToken);
        }

        /// <summary>
        /// Delete an entity based on the given type of the entity
        /// </summary>
        /// <typeparam name="T">The type of the entity to delete</typeparam>
        /// <param name="id">The unique identifier of the entity</param>
        /// <param name="claimsPrincipal">the user authentification for request</param>
        /// <param name="cancellationToken">Annule le token</param>
        public virtual async Task Delete<T>(string id, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default) where T : IKelpieData
        {
            await Authorize<T, AllowDeleteAttribute>(claimsPrincipal);
            await using var scope = serviceProvider.CreateAsyncScope();
            // Same lookup order as Create: the delete-only handler first, then the full service
            // for T, otherwise NotSupportedException.
            var service = scope.ServiceProvider
                .GetService<IKelpieDelete<T>>()
                ?? scope.ServiceProvider
                .GetService<IKelpieService<T>>()
                ?? throw new NotSupportedException($"L'implémentation de {typeof(IKelpieDelete<T>).FullName} n'a pas été trouvée.");

            await service.Delete(id, claimsPrincipal, cancellationToken);
        }

        /// <summary>
        /// Delete entities based on the given type of the entity and on the given filter object
        /// </summary>
        /// <typeparam name="T">The type of the entity to delete</typeparam>
        /// <typeparam name="TFilter">The type of the filter object</typeparam>
        /// <param name="filter">The filter object</param>
        /// <param name="claimsPrincipal">the user authentification for request</param>
        /// <param name="cancellationToken">Annule le token</param>
        public virtual async Task Delete<T, TFilter>(TFilter filter, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default) where T : IKelpieData where TFilter : IKelpieFilter
        {
            // The same delete permission applies to deletion by id and deletion by filter; nothing
            // here distinguishes single from bulk deletion.
            await Authorize<T, AllowDeleteAttribute>(claimsPrincipal);
            await using var scope = serviceProvider.CreateAsyncScope();
            // Filter-based operations resolve on the pair of T and TFilter, so a handler
            // registered only for T does not serve them. Each filter type needs its own
            // registration.
            var service = scope.ServiceProvider
                .GetService<IKelpieDelete<T, TFilter>>()
                ?? scope.ServiceProvider
                .GetService<IKelpieService<T, TFilter>>()
                ?? throw new NotSupportedException($"L'implémentation de {typeof(IKelpieDelete<T, TFilter>).FullName} n'a pas été trouvée.");

            await service.Delete(filter, claimsPrincipal, cancellationToken);
        }

        /// <summary>
        /// Asynchronously retrieves an entity of type T with the specified identifier from the data source.
        /// </summary>
        /// <typeparam name="T">The type of entity to retrieve. Must be a reference type that implements IKelpieData.</typeparam>
        /// <param name="id">The unique identifier of the entity to retrieve. Cannot be null.</param>
        /// <param name="claimsPrincipal">The security principal used to authorize access to the entity. May be null if authorization is not required.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the entity of type T
        /// returned by the underlying read service.</returns>
        public virtual async Task<T> Read<T>(string id, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default) where T : class, IKelpieData
        {
            await Authorize<T, AllowReadAttribute>(claimsPrincipal);
            await using var scope = serviceProvider.CreateAsyncScope();
            // The delete-by-id and read-by-id lookups follow the same order: the
            // operation-specific handler first, then IKelpieService<T>.
            var service = scope.ServiceProvider
                .GetService<IKelpieRead<T>>()
                ?? scope.ServiceProvider
                .GetService<IKelpieService<T>>()
                ?? throw new NotSupportedException($"L'implémentation de {typeof(IKelpieRead<T>).FullName} n'a pas été trouvée.");

            // The handler's result is returned as is, and this method performs no null check on
            // it.
            return await service.Read(id, claimsPrincipal, cancellationToken);
        }

        /// <summary>
        /// Reads records of type T that match the specified filter asynchronously using the provided claims principal
        /// for authorization.
        /// </summary>
        /// <typeparam name="T">The type of entity to read. Must implement IKelpieData.</typeparam>
        /// <typeparam name="TFilter">The type of filter to apply. Must implement IKelpieFilter.</typeparam>
        /// <param name="filter">The filter criteria used to select entities of type T.</param>
        /// <param name="claimsPrincipal">The claims principal representing the user or application context for authorization. May be null if
        /// authorization is not required.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a PaginationContainer<T> with
        /// the entities that match the specified filter.</returns>
        public virtual async Task<PaginationContainer<T>> Read<T, TFilter>(TFilter filter, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default) where T : class, IKelpieData where TFilter : IKelpieFilter
        {
            // Reading by filter is checked against the same read permission as reading by id.
            await Authorize<T, AllowReadAttribute>(claimsPrincipal);
            await using var scope = serviceProvider.CreateAsyncScope();
            // Only a handler keyed on both T and TFilter is accepted here. A reader registered for
            // T alone is not used.
            var service = scope.ServiceProvider
                .GetService<IKelpieRead<T, TFilter>>()
                ?? scope.ServiceProvider
                .GetService<IKelpieService<T, TFilter>>()
                ?? throw new NotSupportedException($"L'implémentation de {typeof(IKelpieRead<T, TFilter>).FullName} n'a pas été trouvée.");

            // The handler builds the pagination container; this method does not change its
            // contents.
            return await service.Read(filter, claimsPrincipal, cancellationToken);
        }

        /// <summary>
        /// Updates an existing entity of type T with the specified data using the provided claims principal for
        /// authorization.
        /// </summary>
        /// <typeparam name="T">The type of entity to update. Must implement IKelpieData.</typeparam>
        /// <param name="data">The data to apply to the entity being updated. Cannot be null.</param>
        /// <param name="claimsPrincipal">The claims principal representing the current user or context. May be null if no user context is available.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public virtual async Task Update<T>(T data, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default) where T : IKelpieData
        {
            await Authorize<T, AllowUpdateAttribute>(claimsPrincipal);
            await using var scope = serviceProvider.CreateAsyncScope();
            // The update-only handler is preferred over the full service for T. The exception
            // names IKelpieUpdate<T> even when both lookups fail.
            var service = scope.ServiceProvider
                .GetService<IKelpieUpdate<T>>()
                ?? scope.ServiceProvider
                .GetService<IKelpieService<T>>()
                ?? throw new NotSupportedException($"L'implémentation de {typeof(IKelpieUpdate<T>).FullName} n'a pas été trouvée.");

            await service.Update(data, claimsPrincipal, cancellationToken);
        }

        /// <summary>
        /// Authorize an entity based on the given type of the entity
        /// </summary>
        /// <typeparam name="T">The type of the entity to authorize</typeparam>
        /// <param name="claimsPrincipal">the user authentification for request</param>
        private async Task Authorize<T, TAllow>(ClaimsPrincipal? claimsPrincipal) where T : IKelpieData where TAllow : Attribute, IAllowAttribute
        {
            // Authorization runs before any scope is created or handler resolved, so a denied
            // caller never causes handler construction or a data call. A failed result throws; a
            // successful one returns with no value.
            var authorize = await gallatroAuthorizationService.Authorize<T, TAllow>(claimsPrincipal);
            if (!authorize.Success)
            {
                // The authorization result may carry a factory for its own exception. When it does
                // not, a generic exception is thrown anyway, so a failed check can never fall
                // through and let the operation proceed.
                throw authorize.GetException?.Invoke() ?? new Exception("Une exception était attendue mais aucune n'a été renseignée");
            }
        }
    }
}
