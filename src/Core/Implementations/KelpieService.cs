/*
 * Dispatches generic create, read, update and delete requests to per-type implementations resolved
 * from dependency injection, after a permission check. Each public method first calls Authorize
 * with the attribute matching its operation, then opens a fresh async service scope, resolves
 * IKelpieService<T> (or IKelpieService<T, TFilter> for filter-based calls) from it and forwards
 * the call. The scope lives only for that one operation, so scoped dependencies of the resolved
 * service are not shared between calls.
 */
using System.Security.Claims;
using Kelpie.Abstractions.Attributes;
using Kelpie.Abstractions.Exceptions;
using Kelpie.Abstractions.Interfaces;
using Kelpie.Abstractions.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Kelpie.Core.Implementations;

/// <inheritdoc cref="IKelpieService"/>
public class KelpieService : IKelpieService {
    /// <summary>
    /// Root provider; every call creates its own scope from it and never resolves implementations
    /// here directly.
    /// </summary>
    private readonly IServiceProvider _provider;
    private readonly IKelpieAuthorizationService _authServ;
    public KelpieService(IServiceProvider serviceProvider, IKelpieAuthorizationService kelpieAuthorizationService) {
        _provider = serviceProvider;
        _authServ = kelpieAuthorizationService;
    }

    /// <inheritdoc />
    public virtual async Task<string> Create<T>(T data, ClaimsPrincipal? claimsPrincipal = null) where T : IKelpieData {
        // Authorization runs before any scope is created, so a refused caller never reaches the
        // implementation; a null principal is passed on unchanged for the authorization service to
        // judge.
        await Authorize<T, AllowCreateAttribute>(claimsPrincipal);
        
        // The forwarded call is awaited inside this scope, so its disposal waits until the
        // implementation has finished.
        await using var scope = _provider.CreateAsyncScope();
        
        // GetService returns null for an unregistered type; the ?? turns that into a
        // NotSupportedException naming the closed generic interface.
        return await (scope.ServiceProvider.GetService<IKelpieService<T>>()
                      ?? throw new NotSupportedException("L'implémentation de " + typeof(IKelpieService<T>).FullName + " n'a pas été trouvée."))
            .Create(data);
    }
    
    /// <inheritdoc />
    public virtual async Task<T?> Read<T>(string id, ClaimsPrincipal? claimsPrincipal = null) where T : class, IKelpieData {
        await Authorize<T, AllowReadAttribute>(claimsPrincipal);
        
        await using var scope = _provider.CreateAsyncScope();
        
        // A null result from the implementation is returned as is.
        return await (scope.ServiceProvider.GetService<IKelpieService<T>>()
                      ?? throw new NotSupportedException("L'implémentation de " + typeof(IKelpieService<T>).FullName + " n'a pas été trouvée."))
            .Read(id);
    }
    
    /// <inheritdoc />
    public virtual async Task<PaginationContainer<T>> Read<T, TFilter>(TFilter filter, ClaimsPrincipal? claimsPrincipal = null)
        where T : class, IKelpieData where TFilter : IKelpieFilter
    {
        await Authorize<T, AllowReadAttribute>(claimsPrincipal);
        
        await using var scope = _provider.CreateAsyncScope();
        
        // Filtered reads need their own registration for each pairing of T with TFilter, separate
        // from IKelpieService<T>.
        return await (scope.ServiceProvider.GetService<IKelpieService<T, TFilter>>()
                      ?? throw new NotSupportedException("L'implémentation de " + typeof(IKelpieService<T, TFilter>).FullName + " n'a pas été trouvée."))
            .Read(filter);
    }

    /// <inheritdoc />
    public virtual async Task Update<T>(T data, ClaimsPrincipal? claimsPrincipal = null) where T : IKelpieData {
        await Authorize<T, AllowUpdateAttribute>(claimsPrincipal);
        
        await using var scope = _provider.CreateAsyncScope();
        
        await (scope.ServiceProvider.GetService<IKelpieService<T>>()
               ?? throw new NotSupportedException("L'implémentation de " + typeof(IKelpieService<T>).FullName + " n'a pas été trouvée."))
            .Update(data);
    }
    
    /// <inheritdoc />
    public virtual async Task Delete<T>(string id, ClaimsPrincipal? claimsPrincipal = null) where T : IKelpieData {
        await Authorize<T, AllowDeleteAttribute>(claimsPrincipal);
        
        await using var scope = _provider.CreateAsyncScope();
        
        await (scope.ServiceProvider.GetService<IKelpieService<T>>()
               ?? throw new NotSupportedException("L'implémentation de " + typeof(IKelpieService<T>).FullName + " n'a pas été trouvée."))
            .Delete(id);
    }
    
    /// <inheritdoc />
    public virtual async Task Delete<T, TFilter>(TFilter filter, ClaimsPrincipal? claimsPrincipal = null) where T : IKelpieData where TFilter : IKelpieFilter {
        await Authorize<T, AllowDeleteAttribute>(claimsPrincipal);
        
        await using var scope = _provider.CreateAsyncScope();
        
        // Same resolution as the filtered read, so deleting by filter also needs the two-parameter
        // registration.
        await (scope.ServiceProvider.GetService<IKelpieService<T, TFilter>>() 
               ?? throw new NotSupportedException("L'implémentation de " + typeof(IKelpieService<T, TFilter>).FullName + " n'a pas été trouvée."))
            .Delete(filter);
    }

    /// <summary>
    /// TAllow picks which permission is checked; both Delete overloads pass AllowDeleteAttribute,
    /// both Read overloads AllowReadAttribute.
    /// </summary>
    private async Task Authorize<T, TAllow>(ClaimsPrincipal? claimsPrincipal) where T : IKelpieData where TAllow : Attribute, IAllowAttribute {
        AuthorizeResult result = await _authServ.Authorize<T, TAllow>(claimsPrincipal);
        // Throws the exception built by the result's factory, or a plain Exception when the result
        // carries no factory.
        if (!result.Success)
            throw result.GetException?.Invoke() ?? new Exception("Une exception était attenude mais aucune n'a été renseignée");
    }
}
